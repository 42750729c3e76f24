// Stand-in for the Unity engine (UnityEngine), which is a whole engine and is not rebuilt here.
// It holds only what the game's scripts call, written from those calls, and lets them run:
// components get Awake and OnEnable when added and Start before their first frame; a frame advances
// game time by a fixed step and runs Start, Update, due coroutines and OnGUI; GUI.DrawTexture keeps
// what is drawn; PlayerPrefs are kept in a file in the working folder. The class Engine at the end is
// the stand-in's own driver, not a Unity API: it runs frames, clicks and reads the screen.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
		public static Color black = new Color(0, 0, 0, 1);

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 center { get { return new Vector2(x + width / 2, y + height / 2); } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
	}

	public class Texture2D
	{
		public string name;
		public int width;
		public int height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class AudioClip
	{
		public string name;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		/// <summary>
		/// Runs the new component's Awake and then its OnEnable, as the engine does.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Engine.Send(component, "Awake");
			Engine.Send(component, "OnEnable");
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component component in components)
			{
				if(component is T)
				{
					return (T)component;
				}
			}
			return null;
		}
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine at once up to its first yield; the frames go on with it after that.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(new Engine.Coroutine { owner = this, routine = routine });
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach(GameObject gameObject in Engine.scene)
				{
					Camera camera = gameObject.GetComponent<Camera>();
					if(camera != null)
					{
						return camera;
					}
				}
				return null;
			}
		}
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip)
		{
			Engine.sounds.Add(clip.name);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = Engine.Step;
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Input
	{
		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && Engine.released;
		}
	}

	public class GUIStyle
	{
		public static GUIStyle none = new GUIStyle();
	}

	public static class GUI
	{
		public static int depth;
		public static Color color;

		public static void Box(Rect position, string text)
		{
		}

		public static void DrawTexture(Rect position, Texture2D image)
		{
			Engine.drawn.Add((image, position));
		}

		/// <summary>
		/// True while the mouse is held over the button and on the frame it is released there.
		/// </summary>
		public static bool RepeatButton(Rect position, string text, GUIStyle style)
		{
			return (Engine.held || Engine.released) && position.Contains(Engine.mouse);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			System.Console.Error.WriteLine(message);
		}
	}

	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.txt";
		private static Dictionary<string, int> values;

		private static Dictionary<string, int> Values
		{
			get
			{
				if(values == null)
				{
					values = new Dictionary<string, int>();
					if(System.IO.File.Exists(FileName))
					{
						foreach(string line in System.IO.File.ReadAllLines(FileName))
						{
							string[] parts = line.Split('\t');
							values[parts[0]] = int.Parse(parts[1]);
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			int value;
			Values.TryGetValue(key, out value);
			return value;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, int> pair in Values)
			{
				lines.Add(pair.Key + "\t" + pair.Value);
			}
			System.IO.File.WriteAllLines(FileName, lines);
		}
	}

	public static class Application
	{
		public static int loadedLevel;
		public static string loadedLevelName;

		public static void LoadLevel(int index)
		{
			Unload_Scene(index.ToString());
			loadedLevel = index;
		}

		public static void LoadLevel(string name)
		{
			Unload_Scene(name);
			loadedLevelName = name;
		}

		private static void Unload_Scene(string level)
		{
			Debug.Log("Loading scene " + level);
			Engine.scene.Clear();
		}

		/// <summary>
		/// Saves the prefs, as the engine does when the game quits.
		/// </summary>
		public static void Quit()
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// The stand-in's own driver, not a Unity API: runs frames, clicks, and keeps what the last frame
	/// drew and the sounds played.
	/// </summary>
	public static class Engine
	{
		public const float Step = 0.02f;
		public static List<(Texture2D texture, Rect rect)> drawn = new List<(Texture2D texture, Rect rect)>();
		public static List<string> sounds = new List<string>();
		internal static List<GameObject> scene = new List<GameObject>();
		internal static Vector2 mouse;
		internal static bool held;
		internal static bool released;
		private static List<Coroutine> coroutines = new List<Coroutine>();
		private static int frames;

		internal class Coroutine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public float resumeAt;
		}

		internal static void Send(Component component, string message)
		{
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(method != null)
			{
				method.Invoke(component, null);
			}
		}

		internal static void Resume(Coroutine coroutine)
		{
			coroutines.Remove(coroutine);
			if(coroutine.routine.MoveNext())
			{
				WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
				coroutine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
				coroutines.Add(coroutine);
			}
		}

		private static List<Behaviour> Enabled_Behaviours()
		{
			List<Behaviour> behaviours = new List<Behaviour>();
			foreach(GameObject gameObject in scene)
			{
				foreach(Component component in gameObject.components)
				{
					if(component is Behaviour && ((Behaviour)component).enabled)
					{
						behaviours.Add((Behaviour)component);
					}
				}
			}
			return behaviours;
		}

		private static void Frame()
		{
			frames++;
			Time.time = frames * Step;
			foreach(Behaviour behaviour in Enabled_Behaviours())
			{
				if(!behaviour.started)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			foreach(Behaviour behaviour in Enabled_Behaviours())
			{
				Send(behaviour, "Update");
			}
			foreach(Coroutine coroutine in coroutines.ToArray())
			{
				if(!scene.Contains(coroutine.owner.gameObject))
				{
					coroutines.Remove(coroutine);
				}
				else if(Time.time + 0.0001f >= coroutine.resumeAt)
				{
					Resume(coroutine);
				}
			}
			drawn.Clear();
			foreach(Behaviour behaviour in Enabled_Behaviours())
			{
				Send(behaviour, "OnGUI");
			}
		}

		/// <summary>
		/// Runs frames for that many seconds of game time.
		/// </summary>
		public static void Run(float seconds)
		{
			for(int i = 0; i < seconds / Step; i++)
			{
				Frame();
			}
		}

		/// <summary>
		/// One frame with the mouse held at the point, then one frame released there.
		/// </summary>
		public static void Click(Vector2 point)
		{
			mouse = point;
			held = true;
			Frame();
			held = false;
			released = true;
			Frame();
			released = false;
		}
	}
}
