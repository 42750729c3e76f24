// The host's part: makes the scene of a race's end, as the game's level scene does, runs the engine
// stand-in, clicks the buttons asked for and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Example
{
	// Long enough for the slowest count on the board: 999 points at 0.02 s each, after the reveal.
	public const float Settle_Seconds = 30f;

	static int Main(string[] args)
	{
		if(args.Length < 3)
		{
			Console.WriteLine("usage: COGS SECONDS SPRINGS [BUTTON ...]");
			return 1;
		}
		Screen.SetResolution(1024, 768, false);
		Make_Scene(int.Parse(args[0]), float.Parse(args[1], CultureInfo.InvariantCulture), int.Parse(args[2]));
		Engine.Run(Settle_Seconds);
		Print_Screen();
		for(int i = 3; i < args.Length; i++)
		{
			Console.WriteLine();
			Rect? button = Find(args[i]);
			if(button == null)
			{
				Console.WriteLine(args[i] + " is not on the screen");
				continue;
			}
			Console.WriteLine("click " + args[i]);
			Engine.Click(button.Value.center);
			Engine.Run(Settle_Seconds);
			Print_Screen();
		}
		Application.Quit();
		return 0;
	}

	/// <summary>
	/// Loads level scene 2 and makes its race's end: the camera with its blur off, the race's
	/// managers, the audio player, the level loader, then the scoreboard with blank textures named
	/// after its fields.
	/// </summary>
	public static Scoreboard Make_Scene(int cogs, float seconds, int springs)
	{
		Application.LoadLevel(2);
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<BlurEffect>().enabled = false;

		GameObject race = new GameObject("Race");
		IngameUIManager ui = race.AddComponent<IngameUIManager>();
		ui.number_Of_Stars = cogs;
		ui.timer = seconds;
		race.AddComponent<GameGlobals>().car = new GameObject("Car").AddComponent<Car>();
		GameGlobals.Instance.car.spring_Powers = springs;

		GameObject audio = new GameObject("Audio");
		audio.AddComponent<AudioSource>();
		audio.AddComponent<AudioPlayer>().clips = new AudioClip[] { AudioClip.Create("Pickup", 4410, 1, 44100, false), AudioClip.Create("CarSelect", 4410, 1, 44100, false) };
		new GameObject("LevelLoader").AddComponent<LevelLoader>();
		Engine.sounds.Clear();

		Scoreboard board = new GameObject("Scoreboard").AddComponent<Scoreboard>();
		foreach(FieldInfo field in typeof(Scoreboard).GetFields())
		{
			if(field.FieldType == typeof(Texture2D))
			{
				field.SetValue(board, Blank(field.Name));
			}
		}
		board.numbers = new Texture2D[10];
		board.orangeNumbers = new Texture2D[10];
		for(int i = 0; i < 10; i++)
		{
			board.numbers[i] = Blank(i.ToString());
			board.orangeNumbers[i] = Blank("orange" + i);
		}
		return board;
	}

	private static Texture2D Blank(string name)
	{
		Texture2D texture = new Texture2D(64, 64);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// What the last frame drew, one row a line from the top, each row left to right.
	/// </summary>
	public static List<List<(Texture2D texture, Rect rect)>> Screen_Rows()
	{
		List<(Texture2D texture, Rect rect)> drawn = new List<(Texture2D texture, Rect rect)>(Engine.drawn);
		drawn.Sort((a, b) => Row_Key(a.rect).CompareTo(Row_Key(b.rect)));
		List<List<(Texture2D texture, Rect rect)>> rows = new List<List<(Texture2D texture, Rect rect)>>();
		foreach((Texture2D texture, Rect rect) item in drawn)
		{
			Rect first = rows.Count == 0 ? item.rect : rows[rows.Count - 1][0].rect;
			if(rows.Count == 0 || Is_Window(item.rect) || Is_Window(first) || Row_Key(item.rect) - Row_Key(first) > 8)
			{
				rows.Add(new List<(Texture2D texture, Rect rect)>());
			}
			rows[rows.Count - 1].Add(item);
		}
		foreach(List<(Texture2D texture, Rect rect)> row in rows)
		{
			row.Sort((a, b) => a.rect.center.x.CompareTo(b.rect.center.x));
		}
		return rows;
	}

	// A window or background, as tall as a third of the screen or more, is a line of its own at its top.
	private static bool Is_Window(Rect rect)
	{
		return rect.height >= Screen.height/3f;
	}

	private static float Row_Key(Rect rect)
	{
		return Is_Window(rect) ? rect.yMin : rect.center.y;
	}

	public static List<string> Screen_Lines()
	{
		return Screen_Rows().ConvertAll(row => string.Join(" ", row.ConvertAll(item => item.texture.name)));
	}

	public static void Print_Screen()
	{
		Screen_Lines().ForEach(Console.WriteLine);
		string sounds = "sounds:";
		for(int i = 0, count = 1; i < Engine.sounds.Count; i++, count++)
		{
			if(i + 1 == Engine.sounds.Count || Engine.sounds[i + 1] != Engine.sounds[i])
			{
				sounds += " " + Engine.sounds[i] + " x" + count;
				count = 0;
			}
		}
		Console.WriteLine(sounds);
		Engine.sounds.Clear();
	}

	/// <summary>
	/// Where the texture of that name is drawn; "name:N" is the Nth of that name from the top.
	/// Null when it is not on the screen.
	/// </summary>
	public static Rect? Find(string button)
	{
		string[] parts = button.Split(':');
		int wanted = parts.Length > 1 ? int.Parse(parts[1]) : 1;
		foreach(List<(Texture2D texture, Rect rect)> row in Screen_Rows())
		{
			foreach((Texture2D texture, Rect rect) item in row)
			{
				if(item.texture.name == parts[0] && --wanted == 0)
				{
					return item.rect;
				}
			}
		}
		return null;
	}
}
