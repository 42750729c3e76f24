using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is static: every test starts from no saved prefs on a 1024x768 screen.
public class ScoreboardTests
{
	public ScoreboardTests()
	{
		PlayerPrefs.DeleteAll();
		Globals.selectedCar = 0;
		Application.loadedLevelName = null;
		Screen.SetResolution(1024, 768, false);
	}

	/// <summary>
	/// Runs Settle_Seconds of frames so the board's drop and count finish before the screen is
	/// read.
	/// </summary>
	private static List<string> Race(int cogs, float seconds, int springs)
	{
		Example.Make_Scene(cogs, seconds, springs);
		Engine.Run(Example.Settle_Seconds);
		return Example.Screen_Lines();
	}

	/// <summary>
	/// Value throws if Find returns null, so a button missing from the screen fails the test.
	/// </summary>
	private static List<string> Click(string button)
	{
		Engine.Click(Example.Find(button).Value.center);
		Engine.Run(Example.Settle_Seconds);
		return Example.Screen_Lines();
	}

	/// <summary>
	/// Read from the last frame; if nothing is drawn, List.Find returns a default tuple with an
	/// all-zero rect.
	/// </summary>
	private static Rect Board()
	{
		return Engine.drawn.Find(item => item.texture.name == "scoreboardBackground").rect;
	}

	[Fact]
	public void Race_End_Drops_The_Board_In_From_Above_With_The_Blur_On()
	{
		Example.Make_Scene(45, 12.25f, 3);
		Engine.Run(Engine.Step);
		Assert.True(Camera.main.GetComponent<BlurEffect>().enabled);
		// After a single frame the board is still nearly a whole 768-pixel screen above the top.
		Assert.True(Board().y < -760);
		Engine.Run(1f);
		Assert.Equal(0, Board().y);
	}

	[Fact]
	public void Finishing_A_Level_Unlocks_The_Next()
	{
		Race(45, 12.25f, 3);
		Assert.Equal(1, PlayerPrefs.GetInt("Level 1"));
	}

	[Fact]
	public void Score_Is_Counted_And_Shown()
	{
		List<string> screen = Race(45, 12.25f, 3);
		Assert.Contains("orange4 orange5", screen);
		// The asserted lines show 45 cogs, 3 springs as +15 and a time of 00:12:25 as +15, which
		// add up to the 75 total.
		Assert.Contains("0 3 orangePlusSign orange1 orange5", screen);
		Assert.Contains("0 0 colon 1 2 colon 2 5 orangePlusSign orange1 orange5", screen);
		Assert.Contains("0 7 5", screen);
		Assert.Equal(5 + 75, Engine.sounds.FindAll(sound => sound == "Pickup").Count);
	}

	[Fact]
	public void Top_Score_Is_Saved()
	{
		Race(45, 12.25f, 3);
		Assert.Equal(75, PlayerPrefs.GetInt("Score 0"));
	}

	[Fact]
	public void Top_Score_Is_Raised_Only_By_A_Better_Score_And_Capped_At_99()
	{
		PlayerPrefs.SetInt("Score 0", 80);
		Race(45, 12.25f, 3);
		Assert.Equal(80, PlayerPrefs.GetInt("Score 0"));
		// Forty-five cogs, a 5 s bonus of 30 and nine springs would pass 99, so the saved score is
		// held at the cap.
		Race(45, 5f, 9);
		Assert.Equal(99, PlayerPrefs.GetInt("Score 0"));
	}

	[Fact]
	public void Cogs_Add_Up_Across_Races_And_Unlock_The_Red_Car_At_100()
	{
		Race(45, 12.25f, 3);
		Assert.Equal(0, PlayerPrefs.GetInt("Car2Unlocked"));
		// Forty-five cogs and then 55 reach exactly 100.
		Race(55, 12.25f, 3);
		Assert.Equal(100, PlayerPrefs.GetInt("Cogs_Towards_Unlock"));
		Assert.Equal(1, PlayerPrefs.GetInt("Car2Unlocked"));
	}

	[Fact]
	public void Cogs_Are_Clamped_To_0_To_99_On_The_Board()
	{
		Assert.Contains("orange9 orange9", Race(150, 12.25f, 0));
		Assert.Contains("orange0", Race(-5, 12.25f, 0));
	}

	[Fact]
	public void Next_Adds_The_Race_Points_To_The_Saved_Upgrade_Points()
	{
		PlayerPrefs.SetInt("UpgradePoints", 100);
		Race(45, 12.25f, 3);
		Engine.sounds.Clear();
		List<string> screen = Click("nextButton");
		Assert.Contains("upgradeWindow", screen);
		Assert.Contains("1 7 5", screen);
		Assert.Equal(175, PlayerPrefs.GetInt("UpgradePoints"));
		Assert.Equal(75, Engine.sounds.Count);
	}

	[Fact]
	public void Upgrade_Spends_Points_And_Shows_A_Token_But_Buys_Nothing_Unpaid()
	{
		Globals.upgradePoints = 160;
		// No cogs, 40 s and no springs earn nothing, so the first upgrade of 50 comes from the 160
		// saved points.
		Race(0, 40f, 0);
		Click("nextButton");
		List<string> screen = Click("upgradeButton:1");
		// After one buy the next upgrade costs 150, which is more than the 110 left, so its button
		// is inactive.
		Assert.Contains("upgradeToken 1 5 0 upgradeButtonInactive", screen);
		Assert.Equal(110, Globals.upgradePoints);
		Assert.Equal(1, PlayerPrefs.GetInt("BlueCarUpgradetractionLevel"));
		Click("upgradeButtonInactive:1");
		Assert.Equal(110, Globals.upgradePoints);
		Assert.Equal(1, PlayerPrefs.GetInt("BlueCarUpgradetractionLevel"));

		// A buy while this race's points are still counted over keeps the points counted so far.
		Race(45, 12.25f, 3);
		Engine.Click(Example.Find("nextButton").Value.center);
		// A 1.5 s wait stops short of Settle_Seconds, so the points are still being counted when
		// the upgrade is bought.
		Engine.Run(1.5f);
		Click("upgradeButton:2");
		Assert.Equal(110 + 75 - 50, Globals.upgradePoints);
	}

	[Fact]
	public void Upgrades_Cost_50_150_300_Then_Stop_And_Are_Kept_Per_Car()
	{
		Globals.upgradePoints = 990;
		Race(45, 12.25f, 3);
		Click("nextButton");
		// The saved 990 plus this race's 75 would be 1065, but the points stop at 999.
		Assert.Equal(999, Globals.upgradePoints);
		Click("upgradeButton:3");
		Click("upgradeButton:3");
		List<string> screen = Click("upgradeButton:3");
		Assert.Contains("upgradeToken upgradeToken upgradeToken fullyUpgradedButton", screen);
		// Buying for 50, 150 and 300 takes 500 from 999, leaving 499.
		Assert.Equal(499, Globals.upgradePoints);
		Click("fullyUpgradedButton");
		Assert.Equal(499, Globals.upgradePoints);
		Assert.Equal(3, PlayerPrefs.GetInt("BlueCarUpgradespeedLevel"));

		Globals.selectedCar = 1;
		Race(0, 40f, 0);
		// All three rows for the red car show a cost of 050, so the blue car's upgrades do not
		// carry over to it.
		Assert.Equal(3, Click("nextButton").FindAll(line => line == "0 5 0 upgradeButton").Count);
	}

	[Fact]
	public void Home_Goes_Back_To_The_Main_Menu()
	{
		Race(45, 12.25f, 3);
		Engine.sounds.Clear();
		Click("homeButton");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(new List<string> { "CarSelect" }, Engine.sounds);
	}

	[Fact]
	public void Replay_Loads_The_Same_Level_Again()
	{
		Race(45, 12.25f, 3);
		Click("nextButton");
		// Loading clears the scene, so the frames that follow draw nothing.
		Assert.Empty(Click("replayButton"));
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void Select_Track_Loads_The_Level_Selection()
	{
		Race(45, 12.25f, 3);
		Click("nextButton");
		Click("selectTrackButton");
		Assert.Equal("LevelSelection", Application.loadedLevelName);
	}

	[Theory]
	[InlineData(30.5f, 0)]
	[InlineData(30f, 5)]
	[InlineData(22.5f, 10)]
	[InlineData(15f, 15)]
	[InlineData(10f, 20)]
	[InlineData(5f, 30)]
	public void Time_Bonus_Follows_The_Thresholds(float seconds, int bonus)
	{
		// With no cogs or springs, the saved top score is the time bonus alone.
		Race(0, seconds, 0);
		Assert.Equal(bonus, PlayerPrefs.GetInt("Score 0"));
	}

	[Theory]
	[InlineData(1024, 768, 227.96f, 0, 568.07f, 768)]
	[InlineData(768, 1024, 99.96f, 128, 568.07f, 768)]
	[InlineData(400, 1024, 0, 128, 400, 540.79f)]
	public void Board_Is_Fitted_To_The_Screen(int screenWidth, int screenHeight, float x, float y, float width, float height)
	{
		Screen.SetResolution(screenWidth, screenHeight, false);
		Race(45, 12.25f, 3);
		// In these cases x centres the board across the width: (1024 − 568.07) / 2 = 227.96 and
		// (768 − 568.07) / 2 = 99.96.
		Assert.Equal(x, Board().x, 1);
		Assert.Equal(y, Board().y, 1);
		Assert.Equal(width, Board().width, 1);
		Assert.Equal(height, Board().height, 1);
	}
}
