/*
 * Shows an end-of-level scoreboard as an immediate-mode GUI panel: it tallies the level's result
 * in timed stages, then lets the player spend points on three upgrades for the selected car.
 * OnEnable starts the Count_Points coroutine and a tween that drops the panel into view. OnGUI
 * redraws everything each frame from the counters and flags that the coroutine advances. menuMode
 * switches the panel: 0 shows the staged tally and a Next button, 1 shows the upgrade rows with
 * Replay and Select Track. Pressing Next runs Count_Points again, which moves the earned total
 * into the upgrade points; progress, upgrade levels, top scores and the second-car unlock are
 * stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class Scoreboard : MonoBehaviour 
{
	public Texture2D nextButton;
	public Texture2D nextButtonDown;
	public Texture2D scoreboardBackground;
	public Texture2D homeButton;
	public Texture2D homeButtonDown;
	public Texture2D[] numbers;
	public Texture2D colon;
	public Texture2D gear;
	public Texture2D equalSign;
	public Texture2D[] orangeNumbers;
	public Texture2D orangeColon;
	public Texture2D orangeGear;
	public Texture2D orangeEqualSign;
	public Texture2D orangePlusSign;
	public Texture2D car1Tex;
	public Texture2D car2Tex;
	public Texture2D upgradeButton;
	public Texture2D upgradeButtonInactive;
	public Texture2D upgradeButtonDown;
	public Texture2D fullyUpgradedButton;
	public Texture2D replayButton;
	public Texture2D replayButtonDown;
	public Texture2D selectTrackButton;
	public Texture2D selectTrackButtonDown;
	public Texture2D upgradeToken;
	public Texture2D upgradeFrame;
	public Texture2D scoreWindow;
	public Texture2D upgradeWindow;
	/// <summary>
	/// The texture each upgrade row draws when not held, one per row. Upgrade and UpAgain swap
	/// entries, and the per-frame cost loop in OnGUI also reassigns them.
	/// </summary>
	private Texture2D[] upgradeButtons;
	private Texture2D[] upgradeButtonsDown;
	private Texture2D[] fullyUpgradedButtons;
	/// <summary>
	/// The star total being animated up in mode 0. Count_Points raises it by one per tick and stops
	/// at 999, so each of its decimal digits stays within 0..9.
	/// </summary>
	private int earnedStars = 0;
	/// <summary>
	/// While true, Count_Points pauses 1.5 s between stages. Pressing Next sets it false so the
	/// remaining stage pauses are skipped.
	/// </summary>
	private bool onScoreboard = true; 
	private float height;
	private float width;
	private float homeButtonHeight;
	private float homeButtonWidth;
	/// <summary>
	/// Scale factor that turns the hard-coded pixel offsets in OnGUI into screen pixels, taken from
	/// the screen height over 2048.
	/// </summary>
	private float heightAspect; 
	private float carButtonHeight;
	private float carButtonWidth;
	private float upgradeButtonHeight;
	private float upgradeButtonWidth;
	private float replayButtonHeight;
	private float replayButtonWidth;
	private float numberHeight;
	private float numberWidth;
	private float upgradeNumberWidth;
	private float upgradeNumberHeight;
	private float tokenHeight;
	private float tokenWidth;
	//-----------------------------Rects------------------------------
	private Rect scoreboardRect;
	private Rect homeButtonRect;
	private Rect carRect;
	private Rect upgradeButtonRect;
	private Rect replayButtonRect;
	private Rect selectTrackRect;
	private Rect number100Rect;
	private Rect number10Rect;
	private Rect number1Rect;
	private Rect upgradeRect1;
	private Rect upgradeRect2;
	private Rect upgradeRect3;
	private Rect tractionRect1;
	private Rect tractionRect2;
	private Rect tractionRect3;
	private Rect runtimeRect1;
	private Rect runtimeRect2;
	private Rect runtimeRect3;
	private Rect speedRect1;
	private Rect speedRect2;
	private Rect speedRect3;
	private Rect upgradeNumber1s;
	private Rect upgradeNumber10s;
	private Rect upgradeNumber100s;
	private Rect upgradeButton1;
	private Rect upgradeButton2;
	private Rect upgradeButton3;
	private Rect time1;
	private Rect time2;
	private Rect time3;
	private Rect time4;
	private Rect time5;
	private Rect time6;
	private Rect time7;
	private Rect time8;
	private Rect time9;
	private Rect time10;
	private Rect time11;
	private Rect springpower1;
	private Rect springpower2;
	private Rect springpower3;
	private Rect springpower4;
	private Rect springpower5;
	private Rect cogwheels1;
	private Rect cogwheels3;
	private Rect cogwheels4;
	private Rect cogwheels5;
	/// <summary>
	/// Its y position is a pixel offset that OnGUI subtracts from the panel's top. OnEnable tweens
	/// it from Screen.height down to 0, so the panel slides down into place.
	/// </summary>
	private Transform tweener;
	private Transform frameTweener;
	/// <summary>
	/// The upgrade point total shown in mode 1. It starts as a copy of Globals.upgradePoints and is
	/// counted up on screen before being written back.
	/// </summary>
	private int upgradePoints;
	/// <summary>
	/// Set once the earned stars have been moved into upgradePoints, so a second Next press cannot
	/// add them again.
	/// </summary>
	private bool counted = false;
	private Rect upgradeFieldRect;
	private int tractionLevel;
	private int runtimeLevel;
	private int speedLevel;
	/// <summary>
	/// Ratio below 1 applied to the hard-coded offsets when the panel had to be shrunk to fit the
	/// screen width; otherwise it stays 1.
	/// </summary>
	private float extraScaling = 1.0f;
	private int menuMode; //0 = "next" button and score counting, 1 = replay/level select buttons and upgrading.

	/// <summary>
	/// pointTens and pointOnes are not read or written anywhere in this class.
	/// </summary>
	private int pointTens;
	private int pointOnes;

	private int time3Tens;
	private int time3Ones;
	
	private int time2Tens;
	private int time2Ones;
	
	private int time1Tens;
	private int time1Ones;

	private int springPower_Stars;

	/// <summary>
	/// These three flags reveal the orange bonus figures for cogs, spring powers and time, one
	/// stage at a time, as Count_Points reaches them.
	/// </summary>
	private bool calculatedCogs;
	private bool calculatedTime;
	private bool calculatedSpringPowers;

	/// <summary>
	/// Set when the first counting pass has finished. The transfer into upgradePoints only runs
	/// once this is true.
	/// </summary>
	private bool doneCounting = false;

	/// <summary>
	/// Cost of the next level for traction, runtime and speed, in that order. A value of -1 means
	/// that row is fully upgraded.
	/// </summary>
	private int[] upgradeCost = new int[3];

	private int timeConvertedToStars;

	/// <summary>
	/// Lets the first block of Count_Points run only once, even though the coroutine is started
	/// again when Next is pressed.
	/// </summary>
	private bool scoreCounting = true;

	/// <summary>
	/// Multiplies every time threshold in Get_Time_Converted_To_Stars. At 0.5, the thresholds of
	/// 60, 45, 30, 20 and 10 become 30, 22.5, 15, 10 and 5.
	/// </summary>
	public float timeToPointsScale = .5f;
	// Use this for initialization
	void Start () 
	{
		// Sizes come first, so OnGUI has dimensions before its first draw. The three texture
		// arrays are then filled with the inspector textures, one slot for each upgrade row.
		counted = false;
		Calculate_GUI();
		Unlock_Next_Level();
		upgradeButtons = new Texture2D[3];
		upgradeButtons[0] = upgradeButton;
		upgradeButtons[1] = upgradeButton;
		upgradeButtons[2] = upgradeButton;

		upgradeButtonsDown = new Texture2D[3];
		upgradeButtonsDown[0] = upgradeButtonDown;
		upgradeButtonsDown[1] = upgradeButtonDown;
		upgradeButtonsDown[2] = upgradeButtonDown;

		fullyUpgradedButtons = new Texture2D[3];
		fullyUpgradedButtons[0] = fullyUpgradedButton;
		fullyUpgradedButtons[1] = fullyUpgradedButton;
		fullyUpgradedButtons[2] = fullyUpgradedButton;
	}

	//sets the player pref true for the next level.
	private void Unlock_Next_Level()
	{
		// Writes "Level N" = 1 using the current scene index minus one. With loadedLevel 5, it
		// sets "Level 4" if numberOfLevels is greater than 3.
		if(Globals.numberOfLevels > Application.loadedLevel-2)
		{
			PlayerPrefs.SetInt("Level "+(Application.loadedLevel-1).ToString(),1);
		}

		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Fixes the panel size from the screen and derives every button and digit size from it.
	/// Portrait screens use three quarters of the height, landscape screens the full height. The
	/// width follows a fixed width-to-height ratio. On a 1536x2048 portrait screen, height becomes
	/// 1536, width about 1136, and heightAspect 1.
	/// </summary>
	public void Calculate_GUI()
	{
		if(Screen.height > Screen.width)
		{
			height = (float)Screen.height*3/4;
		}
		else
		{
			height = Screen.height;
		}

		width = height * (1172/1584.5f);
		heightAspect = (float)Screen.height/2048;


		//SCALE IPHONE 4 ACCORDING TO SCREEN WIDTH INSTEAD OF HEIGHT OTHERWISE IT GOES PAST THE EDGES
		if(width > Screen.width)
		{
			extraScaling = Screen.width / width;
			width = Screen.width;
			height = width / (1172/1584.5f);
			heightAspect = (float)Screen.width/1536;
		}

		
		homeButtonHeight = height*1.2f/9.86f;
		homeButtonWidth = homeButtonHeight*((float)homeButton.width/(float)homeButton.height);

		replayButtonHeight = height/9.86f;
		replayButtonWidth = replayButtonHeight*((float)replayButton.width/(float)replayButton.height)*1.5352324f;
		replayButtonWidth*=1.1f;
		
		// Sets heightAspect from the screen height again, so the width-based value set just above
		// does not carry past this line.
		heightAspect = (float)Screen.height/2048;
		carButtonHeight = height/3f;
		carButtonWidth = carButtonHeight*((float)car1Tex.width/(float)car2Tex.height);

		tokenHeight = height/14.31f;
		
		upgradeButtonHeight = height/8.782f;
		numberHeight = height/10.557f;
		// Digit width follows the aspect of the first digit texture, so all digits share one box
		// size.
		numberWidth = numberHeight*((float)numbers[0].width/(float)numbers[0].height);

		upgradeNumberWidth = numberWidth * 0.40f * 1.015f;
		upgradeNumberHeight = numberHeight*0.40f*1.43f;
		
		upgradeButtonWidth = upgradeButtonHeight*((float)upgradeButton.width/(float)upgradeButton.height);

		tokenWidth = height/14.31f;


	}

	/// <summary>
	/// Fills upgradeCost from the stored level of each row for the selected car. Car 0 uses keys
	/// prefixed "BlueCarUpgrade", and any other car uses "RedCarUpgrade". Levels 0, 1 and 2 cost
	/// 50, 150 and 300. Any other stored value gives -1, which marks the row as maxed. A missing
	/// key is created as 0. In that case level is not reread, so it keeps the value from the
	/// previous row, or 0 for the first row.
	/// </summary>
	private void Get_Upgrade_Cost()
	{
		int level = 0;
		string levelPlayerPrefString;
		if(Globals.selectedCar == 0)
		{
			levelPlayerPrefString = "BlueCarUpgrade";
		}
		else
		{
			levelPlayerPrefString = "RedCarUpgrade";
		}

		for(int i = 0; i < 3; i++)
		{
			if(i == 0)
			{
				if(PlayerPrefs.HasKey(levelPlayerPrefString+"tractionLevel"))
				{
					level = PlayerPrefs.GetInt(levelPlayerPrefString+"tractionLevel");
				}
				else
				{
					PlayerPrefs.SetInt(levelPlayerPrefString+"tractionLevel", 0);
				}
				
				if(level == 0)
				{
					upgradeCost[i] = 50;
				}
				else if(level == 1)
				{
					upgradeCost[i] = 150;
				}
				else if(level == 2)
				{
					upgradeCost[i] = 300;
				}
				else
				{
					upgradeCost[i] = -1;
				}
			}
			else if(i == 1)
			{
				if(PlayerPrefs.HasKey(levelPlayerPrefString+"runtimeLevel"))
				{
					level = PlayerPrefs.GetInt(levelPlayerPrefString+"runtimeLevel");
				}
				else
				{
					PlayerPrefs.SetInt(levelPlayerPrefString+"runtimeLevel", 0);
				}
				
				if(level == 0)
				{
					upgradeCost[i] = 50;
				}
				else if(level == 1)
				{
					upgradeCost[i] = 150;
				}
				else if(level == 2)
				{
					upgradeCost[i] = 300;
				}
				else
				{
					upgradeCost[i] = -1;
				}
			}
			else
			{
				if(PlayerPrefs.HasKey(levelPlayerPrefString+"speedLevel"))
				{
					level = PlayerPrefs.GetInt(levelPlayerPrefString+"speedLevel");
				}
				else
				{
					PlayerPrefs.SetInt(levelPlayerPrefString+"speedLevel", 0);
				}
				
				if(level == 0)
				{
					upgradeCost[i] = 50;
				}
				else if(level == 1)
				{
					upgradeCost[i] = 150;
				}
				else if(level == 2)
				{
					upgradeCost[i] = 300;
				}
				else
				{
					upgradeCost[i] = -1;
				}
			}
		}
	}

	/// <summary>
	/// Buys one level for row 0 (traction), 1 (runtime) or 2 (speed). The purchase happens only if
	/// it is affordable and not maxed. Example: with 120 points and a cost of 50, 70 points are
	/// left and the stored level goes up by one. Both the global and the on-screen totals are
	/// reduced, the stored levels and costs are reread so the next cost shows at once, and prefs
	/// are saved.
	/// </summary>
	private void Upgrade(int upgrade)
	{
		if(upgradeCost[upgrade] <= Globals.upgradePoints && upgradeCost[upgrade] != -1)
		{

			// Shows the pressed texture and starts UpAgain to put back the normal one half a
			// second later.
			upgradeButtons[upgrade] = upgradeButtonDown;
			StartCoroutine(UpAgain(upgrade));

			Globals.upgradePoints -= upgradeCost[upgrade];
			upgradePoints -= upgradeCost[upgrade];
			
			string levelPlayerPrefString;
			if(Globals.selectedCar == 0)
			{
				levelPlayerPrefString = "BlueCarUpgrade";
			}
			else
			{
				levelPlayerPrefString = "RedCarUpgrade";
			}

			if(upgrade == 0)
			{
				PlayerPrefs.SetInt(levelPlayerPrefString+"tractionLevel", PlayerPrefs.GetInt(levelPlayerPrefString+"tractionLevel")+1);
			}
			else if(upgrade == 1)
			{
				PlayerPrefs.SetInt(levelPlayerPrefString+"runtimeLevel", PlayerPrefs.GetInt(levelPlayerPrefString+"runtimeLevel")+1);
			}
			else
			{
				PlayerPrefs.SetInt(levelPlayerPrefString+"speedLevel", PlayerPrefs.GetInt(levelPlayerPrefString+"speedLevel")+1);
			}
			Get_Upgrades();
			Get_Upgrade_Cost();

			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Puts back the normal texture for one row after a purchase.
	/// </summary>
	private IEnumerator UpAgain(int index)
	{
		yield return new WaitForSeconds(0.5f);
		upgradeButtons[index] = upgradeButton;
	}

	/// <summary>
	/// Tweens frameTweener to the y offset between the first row and row 1 or 2. Any other position
	/// moves it back to 0. Costs are refreshed afterwards.
	/// </summary>
	private void Move_Frame(int position)
	{
		Hashtable hash = new Hashtable();
		float y = 0;

		if(position == 1)
		{
			y = upgradeRect2.y - upgradeRect1.y;
		}
		else if(position == 2)
		{
			y = upgradeRect3.y - upgradeRect1.y;
		}

		hash.Add("y", y);
		hash.Add("time", 0.5f);
		hash.Add("easeType", iTween.EaseType.easeInOutSine);
		iTween.MoveTo(frameTweener.gameObject, hash);

		Get_Upgrade_Cost();
	}

	/// <summary>
	/// Runs each time the panel is enabled. It starts the first counting pass, turns on the main
	/// camera's BlurEffect, and creates both tween holders on first use. The panel starts one
	/// screen height up and bounces down over one second. The frame holder is reset to the origin,
	/// and the current levels and costs are loaded so mode 1 can draw at once.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(Count_Points());
		Camera.main.GetComponent<BlurEffect>().enabled = true;

		if(tweener == null)
		{
			tweener =  new GameObject("ScoreboardTweener").transform;
		}

		tweener.position = new Vector3(0, Screen.height, 0);
		
		Hashtable hash = new Hashtable();
		hash.Add("y", 0);
		hash.Add("time", 1.0f);

		hash.Add("easeType", iTween.EaseType.easeOutBounce);
		iTween.MoveTo(tweener.gameObject, hash);

		if(frameTweener == null)
		{
			frameTweener =  new GameObject("UpgradeFrameTweener").transform;
		}

		frameTweener.position = new Vector3(0,0,0);

		Get_Upgrades();
		Get_Upgrade_Cost();

	}

	/// <summary>
	/// Adds the level's stars to upgradePoints one at a time, 50 ms apart, after a one-second
	/// pause, playing a pickup sound for each.
	/// </summary>
	private IEnumerator Update_Upgrade_Counter()
	{
		yield return new WaitForSeconds(1.0f);
		for(int i = 0; i < IngameUIManager.Instance.number_Of_Stars; i++)
		{
			upgradePoints ++;
			AudioPlayer.Instance.Play("Pickup");
			yield return new WaitForSeconds(.05f);
		}
	}

	/// <summary>
	/// Reads the three stored upgrade levels for the selected car. A missing key leaves the field
	/// at its current value.
	/// </summary>
	private void Get_Upgrades()
	{
		string levelPlayerPrefString;
		if(Globals.selectedCar == 0)
		{
			levelPlayerPrefString = "BlueCarUpgrade";
		}
		else
		{
			levelPlayerPrefString = "RedCarUpgrade";
		}

		if(PlayerPrefs.HasKey(levelPlayerPrefString+"tractionLevel"))
		{
			tractionLevel = PlayerPrefs.GetInt(levelPlayerPrefString+"tractionLevel");
		}
		
		if(PlayerPrefs.HasKey(levelPlayerPrefString+"speedLevel"))
		{
			speedLevel = PlayerPrefs.GetInt(levelPlayerPrefString+"speedLevel");
		}
		
		if(PlayerPrefs.HasKey(levelPlayerPrefString+"runtimeLevel"))
		{
			runtimeLevel = PlayerPrefs.GetInt(levelPlayerPrefString+"runtimeLevel");
		}
	}

	void OnGUI()
	{
		// Lower depth draws on top, so this panel covers other OnGUI content with a higher depth.
		GUI.depth = -20000;

		PlayerPrefs.SetInt("tractionLevel", 1);
		PlayerPrefs.SetInt("speedLevel", 2);

		if(Screen.height > Screen.width)
		{
			// Subtracting the tween offset makes the panel slide down. In portrait, it rests one
			// eighth of the screen height below the top.
			scoreboardRect = new Rect(Screen.width/2f-width/2, Screen.height*0.125f - tweener.position.y, width, height);
		}
		else
		{
			scoreboardRect = new Rect(Screen.width/2f-width/2, 0-tweener.position.y, width, height);
		}

		
		// An empty full-screen box sits behind the panel and dims the screen.
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
		GUI.DrawTexture(scoreboardRect, scoreboardBackground);
		
		//Home Button
		homeButtonRect = new Rect(scoreboardRect.xMin + 0.2f*homeButtonWidth, scoreboardRect.yMin + (42)*heightAspect, homeButtonWidth * 1.4804688f, homeButtonHeight * 0.76171875f);
		// RepeatButton reports true while the button is held, which shows the pressed texture. The
		// action fires on the frame the mouse button is released while still over the button. The
		// same pattern is used for every button below.
		if(GUI.RepeatButton(homeButtonRect, string.Empty, GUIStyle.none))
		{
			GUI.DrawTexture(homeButtonRect, homeButtonDown);

			if(Input.GetMouseButtonUp(0))
			{
				AudioPlayer.Instance.Play("CarSelect");
				onScoreboard = false;
				LevelLoader.Instance.LoadLevel(0);
			}
		}
		else
		{
			GUI.DrawTexture(homeButtonRect, homeButton);
		}
		
		replayButtonRect = new Rect(scoreboardRect.center.x - replayButtonWidth*1.02f, scoreboardRect.yMax - replayButtonHeight*1.17f, replayButtonWidth, replayButtonHeight);
		selectTrackRect = new Rect(scoreboardRect.center.x + replayButtonWidth*0.02f, scoreboardRect.yMax - replayButtonHeight*1.17f, replayButtonWidth, replayButtonHeight);

		// In mode 0 only the right-hand slot is used, as Next. Releasing it switches to mode 1,
		// cuts the remaining stage pauses, and starts Count_Points again to move the stars into
		// upgradePoints.
		if(menuMode == 0)
		{
			if(GUI.RepeatButton(selectTrackRect, string.Empty, GUIStyle.none))
			{
				GUI.DrawTexture(selectTrackRect, nextButtonDown);
				
				if(Input.GetMouseButtonUp(0))
				{
					if(menuMode == 0)
					{
						menuMode = 1;
						onScoreboard = false;
						StartCoroutine(Count_Points());
					}
					else
					{
						LevelLoader.Instance.LoadLevel("LevelSelection");
					}
				}
			}
			else
			{
				GUI.DrawTexture(selectTrackRect, nextButton);
			}
		}
		else if(menuMode == 1)
		{
			// Replay reloads the current scene index.
			if(GUI.RepeatButton(replayButtonRect, string.Empty, GUIStyle.none))
			{
				GUI.DrawTexture(replayButtonRect, replayButtonDown);
				
				if(Input.GetMouseButtonUp(0))
				{
					LevelLoader.Instance.LoadLevel(Application.loadedLevel);
				}
			}
			else
			{
				GUI.DrawTexture(replayButtonRect, replayButton);
			}

			if(GUI.RepeatButton(selectTrackRect, string.Empty, GUIStyle.none))
			{
				GUI.DrawTexture(selectTrackRect, selectTrackButtonDown);
				
				if(Input.GetMouseButtonUp(0))
				{
					if(menuMode == 0)
					{
						menuMode = 1;
						onScoreboard = false;
					}
					else
					{
						LevelLoader.Instance.LoadLevel("LevelSelection");
					}
				}
			}
			else
			{
				GUI.DrawTexture(selectTrackRect, selectTrackButton);
			}
		}
	
		
		// Three-digit counter near the bottom of the panel. Mode 0 shows earnedStars and mode 1
		// shows upgradePoints, split into hundreds, tens and ones.
		number100Rect = new Rect(scoreboardRect.xMin + (numberWidth - 25), scoreboardRect.yMax - (numberHeight)*3.1f, numberWidth, (numberHeight)*1.35f);
		// The cap keeps the hundreds digit within the digit array.
		if(upgradePoints > 999)
		{
			upgradePoints = 999;
		}
		number10Rect = new Rect(number100Rect.xMax, number100Rect.yMin, numberWidth, number100Rect.height);
		number1Rect = new Rect(number10Rect.xMax, number100Rect.yMin, numberWidth, number100Rect.height);

		if(menuMode == 0)
		{
			// Example: earnedStars 347 draws 347/100 = 3, 347%10 = 7, and (347%100)/10 = 4.
			GUI.DrawTexture(number100Rect, numbers[earnedStars/100]);
			GUI.DrawTexture(number1Rect, numbers[earnedStars%10]);
			GUI.DrawTexture(number10Rect, numbers[(earnedStars%100)/10]);
			// This is set true on every mode-0 frame, so the stage pauses in Count_Points keep
			// running while this mode is shown.
			onScoreboard = true;

			float w = scoreboardRect.width*0.947f;
			float h = scoreboardRect.height*0.396f;

			if(Screen.height > Screen.width)
			{
				// Portrait and landscape use different offsets and scales for the score window and
				// for the three row anchors: cogs, spring powers and time. Portrait multiplies
				// most offsets by a further 0.75.
				upgradeFieldRect = new Rect(scoreboardRect.center.x-(w/2), scoreboardRect.yMin + (h) - (206.25f)*heightAspect, w, h);



				cogwheels1 = new Rect(upgradeFieldRect.xMin + (300)*heightAspect*extraScaling*0.75f, upgradeFieldRect.center.y - (247.50f)*heightAspect*extraScaling, (195/2f)*heightAspect*0.67f*extraScaling, (274.5f/2f)*heightAspect*0.67f*extraScaling);
				time1 = new Rect(upgradeFieldRect.xMin + (300)*heightAspect *extraScaling*0.75f, cogwheels1.yMin + (530)*heightAspect*extraScaling*0.75f, (195/2f)*heightAspect*0.67f*extraScaling, (274.5f/2f)*heightAspect*0.67f*extraScaling);
				springpower1 = new Rect(cogwheels1.xMin, cogwheels1.yMin + (265)*heightAspect*extraScaling*0.75f, cogwheels1.width, cogwheels1.height);
				// The column of the orange bonus figures, measured in from the panel's right edge.
				// The plus signs for spring powers and time sit here, and the cogs and bonus
				// digits start just to the right of it.
				time9 =  new Rect(scoreboardRect.xMax - (190 * 2)*heightAspect*0.75f, time1.yMin, time1.width, time1.height);
			}
			else
			{
				upgradeFieldRect = new Rect(scoreboardRect.center.x-(w/2), scoreboardRect.yMin + (h) - (275)*heightAspect, w, h);


				cogwheels1 = new Rect(upgradeFieldRect.xMin + (300)*heightAspect*extraScaling, upgradeFieldRect.center.y - (330)*heightAspect*extraScaling, (195/1.5f)*heightAspect*0.67f*extraScaling, (274.5f/1.5f)*heightAspect*0.67f*extraScaling);
				time1 = new Rect(upgradeFieldRect.xMin + (300)*heightAspect *extraScaling, cogwheels1.yMin + (530)*heightAspect*extraScaling, 195/1.5f*heightAspect*0.67f*extraScaling, (274.5f/1.5f)*heightAspect*0.67f*extraScaling);
				springpower1 = new Rect(cogwheels1.xMin, cogwheels1.yMin + (265)*heightAspect*extraScaling, cogwheels1.width, cogwheels1.height);
				time9 =  new Rect(scoreboardRect.xMax - (190 * 2)*heightAspect, time1.yMin, time1.width, time1.height);
			}
			GUI.DrawTexture(upgradeFieldRect, scoreWindow);
		
			// Car picture in the top-right corner. A selectedCar of 1 shows car1Tex, and any other
			// value shows car2Tex.
			carRect = new Rect(scoreboardRect.xMax - (carButtonWidth*0.9355f - 20*heightAspect*extraScaling)*0.8f, scoreboardRect.yMin+20*heightAspect, carButtonWidth*0.9355f*0.75f, carButtonHeight*1.1484f*0.8f);
			if(Globals.selectedCar == 1)
			{
				GUI.DrawTexture(carRect, car1Tex);
			}
			else
			{
				GUI.DrawTexture(carRect, car2Tex);
			}
			
			// The time row is laid out left to right as digit, digit, narrow colon, digit, digit,
			// narrow colon, digit, digit. Each box starts at the previous box's xMax.
			time2 = new Rect(time1.xMax, time1.yMin, time1.width, time1.height);
			time3 = new Rect(time2.xMax, time1.yMin, 64*heightAspect*0.67f, time2.height);
			time4 = new Rect(time3.xMax, time1.yMin, time1.width, time1.height);
			time5 = new Rect(time4.xMax, time1.yMin, time1.width, time1.height);
			time6 = new Rect(time5.xMax, time1.yMin, time3.width, time3.height);
			time7 = new Rect(time6.xMax, time1.yMin, time1.width, time1.height);
			time8 = new Rect(time7.xMax, time1.yMin, time1.width, time1.height);
			time10 = new Rect(time9.xMax + 15*heightAspect*extraScaling, time1.yMin, time1.width, time1.height);
			time11 = new Rect(time10.xMax, time1.yMin, time1.width, time1.height);
			springpower2 = new Rect(springpower1.xMax, springpower1.yMin, time1.width, time1.height);
			springpower3 = new Rect(time9.xMin, springpower1.yMin, time9.width, time9.height);
			springpower4 = new Rect(springpower3.xMax + 15*heightAspect*extraScaling, springpower1.yMin, time1.width, time1.height);
			springpower5 = new Rect(springpower4.xMax, springpower1.yMin, time1.width, time1.height);
			cogwheels3 = new Rect(time9.xMin, cogwheels1.yMin, time9.width, time9.height);
			cogwheels4 = new Rect(cogwheels3.xMax + 15*heightAspect*extraScaling, cogwheels1.yMin, time1.width, time1.height);
			cogwheels5 = new Rect(cogwheels4.xMax, cogwheels1.yMin, time1.width, time1.height);




			// Clamping the star count to 0..99 keeps both its digits within the digit arrays.
			if(IngameUIManager.Instance.number_Of_Stars < 0)
			{
				Debug.LogError("NOOOO!!!!");
				IngameUIManager.Instance.number_Of_Stars = 0;
			}
			if(IngameUIManager.Instance.number_Of_Stars > 99)
			{
				IngameUIManager.Instance.number_Of_Stars = 99;
			}
			// Shown once the cogs stage is reached. The tens digit is skipped when it is zero, so
			// 7 draws as "7" and 23 as "2" then "3".
			if(calculatedCogs)
			{
				if(IngameUIManager.Instance.number_Of_Stars/10 > 0)
				{
					GUI.DrawTexture(cogwheels4, orangeNumbers[IngameUIManager.Instance.number_Of_Stars/10]);
				}
				GUI.DrawTexture(cogwheels5, orangeNumbers[IngameUIManager.Instance.number_Of_Stars%10]);
			}

			if(springPower_Stars > 99)
			{
				springPower_Stars = 99;
			}
			// The raw spring-power count, drawn as two plain digits. It is always shown, while the
			// orange bonus, worth 5 per spring power, appears only after its stage.
			GUI.DrawTexture (springpower1, numbers[GameGlobals.Instance.car.spring_Powers/10]);
			GUI.DrawTexture(springpower2, numbers[GameGlobals.Instance.car.spring_Powers%10]);
			if(calculatedSpringPowers)
			{
				GUI.DrawTexture(springpower3, orangePlusSign);
				if(springPower_Stars/10 > 0)
				{
					GUI.DrawTexture(springpower4, orangeNumbers[springPower_Stars/10]);
				}
				GUI.DrawTexture(springpower5, orangeNumbers[springPower_Stars%10]);
			}

			// The three parts from Get_Formatted_Time are drawn as two-digit pairs. For example,
			// parts [1, 5, 42] show as 01:05:42.
			GUI.DrawTexture(time1, numbers[time3Tens]);
			GUI.DrawTexture(time2, numbers[time3Ones]);
			GUI.DrawTexture(time3, colon);
			
			GUI.DrawTexture(time4, numbers[time2Tens]);
			GUI.DrawTexture(time5, numbers[time2Ones]);
			GUI.DrawTexture(time6, colon);
			
			GUI.DrawTexture(time7, numbers[time1Tens]);
			GUI.DrawTexture(time8, numbers[time1Ones]);
			
			// The orange time bonus follows the same tens-only-when-nonzero rule as the cogs.
			if(calculatedTime)
			{
				GUI.DrawTexture(time9, orangePlusSign);
				if(timeConvertedToStars/10 > 0)
				{
					GUI.DrawTexture(time10, orangeNumbers[timeConvertedToStars/10]);
				}
				GUI.DrawTexture(time11, orangeNumbers[timeConvertedToStars%10]);
			}
		}
		else
		{
			GUI.DrawTexture(number100Rect, numbers[upgradePoints/100]);
			GUI.DrawTexture(number1Rect, numbers[upgradePoints%10]);
			GUI.DrawTexture(number10Rect, numbers[(upgradePoints%100)/10]);


			float w = scoreboardRect.width*0.947f;
			float h = scoreboardRect.height*0.396f;

			if(Screen.height > Screen.width)
			{
				upgradeFieldRect = new Rect(scoreboardRect.center.x-(w/2), scoreboardRect.yMin + (h) - (206.25f)*heightAspect, w, h);
			}
			else
			{
				upgradeFieldRect = new Rect(scoreboardRect.center.x-(w/2), scoreboardRect.yMin + (h) - (275)*heightAspect, w, h);
			}
			GUI.DrawTexture(upgradeFieldRect, upgradeWindow);
			
			carRect = new Rect(scoreboardRect.xMax - (carButtonWidth*0.9355f - 20*heightAspect*extraScaling)*0.8f, scoreboardRect.yMin+20*heightAspect, carButtonWidth*0.9355f*0.75f, carButtonHeight*1.1484f*0.8f);
			if(Globals.selectedCar == 1)
			{
				GUI.DrawTexture(carRect, car1Tex);
			}
			else
			{
				GUI.DrawTexture(carRect, car2Tex);
			}
			
			//------------- upgrade tokens left hand side
			if(tractionLevel>0)
			{
				// Each filled token marks one bought level. Rows are traction, runtime and speed
				// at 0.5, 2.35 and 4.17 token heights down, with up to three tokens per row.
				tractionRect1 = new Rect(scoreboardRect.center.x + tokenWidth*-3.14f, upgradeFieldRect.yMin + tokenHeight*0.5f, tokenWidth, tokenHeight);
				GUI.DrawTexture(tractionRect1, upgradeToken);
			}
			if(tractionLevel>1)
			{
				tractionRect2 = new Rect(scoreboardRect.center.x + tokenWidth*-1.91f, upgradeFieldRect.yMin + tokenHeight*0.5f, tokenWidth, tokenHeight);
				GUI.DrawTexture(tractionRect2, upgradeToken);
			}
			if(tractionLevel>2)
			{
				tractionRect3 = new Rect(scoreboardRect.center.x + tokenWidth*-0.72f, upgradeFieldRect.yMin + tokenHeight*0.5f, tokenWidth, tokenHeight);
				GUI.DrawTexture(tractionRect3, upgradeToken);
			}
			if(runtimeLevel>0)
			{
				runtimeRect1 = new Rect(scoreboardRect.center.x + tokenWidth*-3.14f, upgradeFieldRect.yMin + tokenHeight*2.35f, tokenWidth, tokenHeight);
				GUI.DrawTexture(runtimeRect1, upgradeToken);
			}
			if(runtimeLevel>1)
			{
				runtimeRect2 = new Rect(scoreboardRect.center.x + tokenWidth*-1.91f, upgradeFieldRect.yMin + tokenHeight*2.35f, tokenWidth, tokenHeight);
				GUI.DrawTexture(runtimeRect2, upgradeToken);
			}
			if(runtimeLevel>2)
			{
				runtimeRect3 = new Rect(scoreboardRect.center.x + tokenWidth*-0.72f, upgradeFieldRect.yMin + tokenHeight*2.35f, tokenWidth, tokenHeight);
				GUI.DrawTexture(runtimeRect3, upgradeToken);
			}
			if(speedLevel>0)
			{
				speedRect1 = new Rect(scoreboardRect.center.x + tokenWidth*-3.14f, upgradeFieldRect.yMin + tokenHeight*4.17f, tokenWidth, tokenHeight);
				GUI.DrawTexture(speedRect1, upgradeToken);
			}
			if(speedLevel>1)
			{
				speedRect2 = new Rect(scoreboardRect.center.x + tokenWidth*-1.91f, upgradeFieldRect.yMin + tokenHeight*4.17f, tokenWidth, tokenHeight);
				GUI.DrawTexture(speedRect2, upgradeToken);
			}
			if(speedLevel>2)
			{
				speedRect3 = new Rect(scoreboardRect.center.x + tokenWidth*-0.72f, upgradeFieldRect.yMin + tokenHeight*4.17f, tokenWidth, tokenHeight);
				GUI.DrawTexture(speedRect3, upgradeToken);
			}

			// Three stacked buttons on the right, each 30% wider than the texture aspect gives,
			// with a tenth of a button height between them.
			upgradeButton1 = new Rect(scoreboardRect.xMax - upgradeButtonWidth*1.1f*1.30f, upgradeFieldRect.yMin + upgradeButtonHeight*0.15f, upgradeButtonWidth*1.30f, upgradeButtonHeight);
			upgradeButton2 = new Rect(upgradeButton1.xMin, upgradeButton1.yMax + 0.1f*upgradeButtonHeight, upgradeButtonWidth*1.30f, upgradeButtonHeight);
			upgradeButton3 = new Rect(upgradeButton1.xMin, upgradeButton2.yMax + 0.1f*upgradeButtonHeight, upgradeButtonWidth*1.30f, upgradeButtonHeight);

			// A maxed row (cost -1) never enters the pressed branch, so it cannot trigger Upgrade.
			if(GUI.RepeatButton(upgradeButton1, string.Empty, GUIStyle.none) && upgradeCost[0] != -1)
			{
				GUI.DrawTexture(upgradeButton1, upgradeButtonsDown[0]);
				if(Input.GetMouseButtonUp(0))
				{
					Upgrade(0);
				}
			}
			else
			{
				GUI.DrawTexture(upgradeButton1, upgradeButtons[0]);
			}

			if(GUI.RepeatButton(upgradeButton2, string.Empty, GUIStyle.none) && upgradeCost[1] != -1)
			{
				GUI.DrawTexture(upgradeButton2, upgradeButtonsDown[1]);
				if(Input.GetMouseButtonUp(0))
				{
					Upgrade(1);
				}
			}
			else
			{
				GUI.DrawTexture(upgradeButton2, upgradeButtons[1]);
			}

			if(GUI.RepeatButton(upgradeButton3, string.Empty, GUIStyle.none) && upgradeCost[2] != -1)
			{
				GUI.DrawTexture(upgradeButton3, upgradeButtonsDown[2]);
				if(Input.GetMouseButtonUp(0))
				{
					Upgrade(2);
				}
			}
			else
			{
				GUI.DrawTexture(upgradeButton3, upgradeButtons[2]);
			}

			for(int i = 0; i < 3; i++)
			{
				float offset = 0;
				if(i == 0)
				{
					offset = (upgradeButton1.center.y - upgradeNumberHeight*0.5f);
				}
				else if(i == 1)
				{
					offset = (upgradeButton2.center.y - upgradeNumberHeight*0.5f);
				}
				else
				{
					offset = (upgradeButton3.center.y - upgradeNumberHeight*0.5f);
				}
				
				// The cost digits for every row share one column, measured from the first button's
				// centre. Only the vertical offset changes per row.
				upgradeNumber1s = new Rect(upgradeButton1.center.x-(upgradeNumberWidth*1.5f), offset, upgradeNumberWidth, upgradeNumberHeight);
				upgradeNumber10s = new Rect(upgradeButton1.center.x-(upgradeNumberWidth*2.4f), offset, upgradeNumberWidth, upgradeNumberHeight);
				upgradeNumber100s = new Rect(upgradeButton1.center.x-(upgradeNumberWidth*3.3f), offset, upgradeNumberWidth, upgradeNumberHeight);
				
				// Chosen every frame from affordability. A row the player cannot afford shows the
				// inactive texture with a red tint, otherwise the normal texture with black
				// digits. GUI.color is not reset after the loop.
				if(Globals.upgradePoints < upgradeCost[i])
				{
					upgradeButtons[i] = upgradeButtonInactive;
					GUI.color = new Color(1f, 0.2f, 0.2f, 1f);
				}
				else
				{
					upgradeButtons[i] = upgradeButton;
					GUI.color = Color.black;
				}

				int hundred, ten, one;

				if(upgradeCost[i] == -1)
				{
					hundred = 0;
					ten = 0;
					one = 0;
				}
				else
				{
					// Example: a cost of 150 gives hundred 1, ten (150-100)/10 = 5, and one
					// 150-100-50 = 0.
					hundred = upgradeCost[i]/100;
					ten = (upgradeCost[i]-hundred*100)/10;
					one = upgradeCost[i] - hundred*100 - ten*10;
				}

				

				// Maxed rows swap to the fully-upgraded texture and draw no cost. The swap shows
				// from the next frame, since the button was already drawn above.
				if(upgradeCost[i] == -1)
				{
					upgradeButtons[i] = fullyUpgradedButton;
				}
				else
				{
					GUI.DrawTexture(upgradeNumber1s, numbers[one]);
					GUI.DrawTexture(upgradeNumber10s, numbers[ten]);
					GUI.DrawTexture(upgradeNumber100s, numbers[hundred]);
				}
			}
		}
	}

	/// <summary>
	/// Started once from OnEnable and again when Next is pressed. The first block runs only on the
	/// first start: it takes the time digits and bonuses, reveals the stages with optional pauses,
	/// saves unlock and top-score data, and then animates earnedStars. The second block runs only
	/// in mode 1 once counting has finished, and moves earnedStars into upgradePoints.
	/// </summary>
	private IEnumerator Count_Points()
	{
		if(scoreCounting)
		{
			scoreCounting = false;

			upgradePoints = Globals.upgradePoints;
			// Each spring power left is worth 5 bonus stars; for example, 3 give 15.
			springPower_Stars = 5*GameGlobals.Instance.car.spring_Powers;
			int earnedThisLevel = 0;
			
			int[] time = IngameUIManager.Instance.Get_Formatted_Time();
			time3Tens = time[0]/10;
			time3Ones = time[0]%10;
			time2Tens = time[1]/10;
			time2Ones = time[1]%10;
			time1Tens = time[2]/10;
			time1Ones = time[2]%10;
			timeConvertedToStars = Get_Time_Converted_To_Stars();

			if(IngameUIManager.Instance.timer < 0)
			{
				IngameUIManager.Instance.timer = 0;
			}
			if(onScoreboard)
			{
				yield return new WaitForSeconds(1.5f);
				AudioPlayer.Instance.Play("Pickup");
			}
			if(onScoreboard)
			{
				yield return new WaitForSeconds(1.5f);
				AudioPlayer.Instance.Play("Pickup");
			}
			calculatedCogs = true;
			if(onScoreboard)
			{
				yield return new WaitForSeconds(1.5f);
				AudioPlayer.Instance.Play("Pickup");
			}

			// The total gets cog stars plus spring-power stars, and the time bonus only when it is
			// above zero.
			earnedThisLevel += IngameUIManager.Instance.number_Of_Stars;		
			calculatedSpringPowers = true;
			if(onScoreboard)
			{
				yield return new WaitForSeconds(1.5f);
				AudioPlayer.Instance.Play("Pickup");
			}

			earnedThisLevel += springPower_Stars;
			calculatedTime = true;
			if(timeConvertedToStars > 0)
			{
				if(onScoreboard)
				{
					yield return new WaitForSeconds(1.5f);
				}
				AudioPlayer.Instance.Play("Pickup");
				earnedThisLevel += timeConvertedToStars;
			}

			//if qualified, unlock the second car.
			Check_If_Should_Unlock_Red_Car();
			//update top score
			Update_Top_Score(earnedThisLevel);
			
			// Counts up one star per 20 ms with a sound each step, stopping once earnedStars
			// reaches 999.
			for(int i = earnedThisLevel; i > 0; i--)
			{
				earnedStars ++;
				if(earnedStars >= 999)
				{
					break;
				}
				AudioPlayer.Instance.Play("Pickup");
				yield return new WaitForSeconds(.02f);
			}
			
			doneCounting = true;
		}
		
		if(menuMode == 1 && !counted && doneCounting)
		{
			counted = true;
			onScoreboard = false;
			yield return new WaitForSeconds(1.0f);
			
			// Adds earnedStars on top of the starting total. For example, 40 existing points and
			// 25 earned stars count up to 65, which is then stored in Globals.
			for(int i = earnedStars; i > 0; i--)
			{
				upgradePoints ++;
				if(upgradePoints >= 999)
				{
					break;
				}
				AudioPlayer.Instance.Play("Pickup");
				yield return new WaitForSeconds(.02f);
			}
			
			// Writes the animated total back only after the loop; Upgrade() takes its cost off
			// both totals, so a buy during the count is kept.
			Globals.upgradePoints = upgradePoints;
			if(Globals.upgradePoints > 999)
			{
				Globals.upgradePoints = 999;
			}
		}
	}

	/// <summary>
	/// Keeps the best score per level under "Score " plus the scene index minus two. The value is
	/// capped at 99, and it is written only when there is no earlier score or the new one is
	/// higher.
	/// </summary>
	private void Update_Top_Score(int earnedThisLevel)
	{
		if(earnedThisLevel > 99)
		{
			earnedThisLevel = 99;
		}
		
		//Should it be saved as a top score?
		string topScorePlayerPrefString = "Score "+(Application.loadedLevel-2).ToString();
		if(PlayerPrefs.HasKey(topScorePlayerPrefString))
		{
			if(earnedThisLevel > PlayerPrefs.GetInt(topScorePlayerPrefString))
			{
				PlayerPrefs.SetInt(topScorePlayerPrefString, earnedThisLevel);
			}
		}
		else
		{
			PlayerPrefs.SetInt(topScorePlayerPrefString, earnedThisLevel);
		}
	}

	/// <summary>
	/// Adds this level's cogs to a stored running total and sets "Car2Unlocked" once the total
	/// reaches 100. For example, 90 plus 12 gives 102, which unlocks it. After the unlock, the
	/// early return stops the total from growing.
	/// </summary>
	private void Check_If_Should_Unlock_Red_Car()
	{
		if(PlayerPrefs.GetInt("Car2Unlocked") == 1)
		{
			return;
		}

		if(!PlayerPrefs.HasKey("Cogs_Towards_Unlock"))
		{
			PlayerPrefs.SetInt("Cogs_Towards_Unlock", 0);
		}

		int cogsTowardsUnlock = PlayerPrefs.GetInt("Cogs_Towards_Unlock");
		int newCogs = cogsTowardsUnlock + IngameUIManager.Instance.number_Of_Stars;
		if(newCogs >= 100)
		{
			PlayerPrefs.SetInt("Car2Unlocked", 1);
		}

		PlayerPrefs.SetInt("Cogs_Towards_Unlock", newCogs);
	}

	/// <summary>
	/// Faster times earn more. With a scale of 0.5, a timer of 12 fails the 30, 22.5 and 15 checks
	/// and passes the 10 check, so it gives 15. A timer of 5 or less gives 30, and anything over 30
	/// gives 0.
	/// </summary>
	private int Get_Time_Converted_To_Stars()
	{
		float time = IngameUIManager.Instance.timer;
		if(time > 60*timeToPointsScale)
			return 0;
		else if(time > 45*timeToPointsScale)
			return 5;
		else if(time > 30*timeToPointsScale)
			return 10;
		else if(time > 20 *timeToPointsScale)
			return 15;
		else if(time > 10*timeToPointsScale)
			return 20;
		else
			return 30;
	}

	private Texture2D Number_To_Texture(int number)
	{
		return numbers[number];
	}
}
