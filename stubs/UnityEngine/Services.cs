// Stand-in for the game engine (UnityEngine): time, input, screen, application, logging,
// resources, gizmos, immediate-mode GUI, web reads and player preferences.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static float dpi { get; internal set; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		UpArrow, DownArrow, RightArrow, LeftArrow
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Vector3 _mouse;
		internal static bool[] _buttons = new bool[3], _previousButtons = new bool[3];
		internal static HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _previousKeys = new HashSet<KeyCode>();
		internal static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get { return _mouse; } }
		public static bool GetMouseButton(int button) { return _buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return _buttons[button] && !_previousButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !_buttons[button] && _previousButtons[button]; }
		public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key) && !_previousKeys.Contains(key); }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

		internal static void EndFrame()
		{
			Array.Copy(_buttons, _previousButtons, _buttons.Length);
			_previousKeys = new HashSet<KeyCode>(_keys);
		}
		internal static void Reset()
		{
			_mouse = Vector3.zero; _buttons = new bool[3]; _previousButtons = new bool[3];
			_keys.Clear(); _previousKeys.Clear(); _touches = new Touch[0];
		}
	}

	public static class Application
	{
		/// <summary>
		/// Always true in this stub, unlike Unity, which gives false in the editor outside play
		/// mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "LaneRacer");
		public static void LoadLevel(string name) { Runtime.pendingLevel = name; }
		/// <summary>
		/// Only prints the address to standard output in this stub. Unity opens it in the system
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored in this stub, unlike Unity, which links the console
		/// message to it.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		readonly Color[] _pixels;
		public Texture2D(int width, int height)
		{
			this.width = width; this.height = height;
			_pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { _pixels[y * width + x] = color; }
		/// <summary>
		/// Does nothing in this stub. Unity uploads the pixels set by SetPixel to the graphics
		/// card.
		/// </summary>
		public void Apply() { }
	}

	public static class Resources
	{
		/// <summary>An asset the host registered under the name, else a file of the Resources folder:
		/// a PNG as a Texture2D, any other as a TextAsset.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Reads from a Resources folder beside the running program in this stub, not from assets
		/// built into the player as Unity does.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (Runtime.assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string folder = Path.Combine(dir, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
			{
				Object o;
				if (file.EndsWith(".png"))
				{
					byte[] png = File.ReadAllBytes(file);
					// Only width and height are taken, from the PNG header's fields at bytes 16
					// and 20. Unlike Unity, which decodes the image, the texture's pixels stay
					// blank.
					o = new Texture2D(BigEndian(png, 16), BigEndian(png, 20));
				}
				else o = new TextAsset(File.ReadAllText(file));
				o.name = Path.GetFileName(path);
				if (type.IsInstanceOfType(o)) return o;
			}
			return null;
		}
		static int BigEndian(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
	}

	/// <summary>Keeps what was drawn so that it can be read back.</summary>
	public static class Gizmos
	{
		public struct Shape
		{
			public string kind;
			public Vector3 from, to;
			public float radius;
			public Color color;
		}
		public static Color color = Color.white;
		public static readonly List<Shape> drawn = new List<Shape>();
		/// <summary>
		/// Shapes are only recorded in drawn in this stub. Unity draws them in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { drawn.Add(new Shape { kind = "line", from = from, to = to, color = color }); }
		public static void DrawSphere(Vector3 center, float radius) { drawn.Add(new Shape { kind = "sphere", from = center, to = center, radius = radius, color = color }); }
		/// <summary>
		/// The cube's size is stored in the to field.
		/// </summary>
		public static void DrawWireCube(Vector3 center, Vector3 size) { drawn.Add(new Shape { kind = "cube", from = center, to = size, color = color }); }
		public static void Clear() { drawn.Clear(); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Color textColor; }

	public class GUIStyle
	{
		public bool wordWrap;
		public int fontSize;
		public float fixedWidth;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin
	{
		public GUIStyle button = new GUIStyle(), verticalScrollbar = new GUIStyle(), verticalScrollbarThumb = new GUIStyle(),
			verticalScrollbarDownButton = new GUIStyle(), verticalScrollbarUpButton = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	/// <summary>A button is pressed on the frame where the host pressed its label.</summary>
	public static class GUI
	{
		internal static HashSet<string> _pressed = new HashSet<string>();
		internal static Dictionary<string, string> _typed = new Dictionary<string, string>();
		public static readonly List<string> shown = new List<string>();
		public static GUISkin skin = new GUISkin();

		internal static void BeginFrame() { shown.Clear(); }
		internal static void EndFrame() { _pressed.Clear(); _typed.Clear(); }
		internal static void Reset() { _pressed.Clear(); _typed.Clear(); shown.Clear(); }
		internal static bool Pressed(string label) { shown.Add(label); return _pressed.Contains(label); }

		/// <summary>
		/// True on a frame where the host pressed a button with this label, rather than on a mouse
		/// click as in Unity. The rectangle is ignored.
		/// </summary>
		public static bool Button(Rect position, string text) { return Pressed(text); }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class GUILayout
	{
		public static GUILayoutOption MinWidth(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.shown.Add(text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.shown.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			GUI.shown.Add(text);
			string typed;
			return GUI._typed.TryGetValue(text, out typed) ? typed : text;
		}
	}

	/// <summary>Reads file: and http: addresses at once.</summary>
	public class WWW
	{
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		/// <summary>
		/// The whole read finishes inside the constructor, so isDone is always true, unlike Unity's
		/// WWW, which downloads in the background.
		/// </summary>
		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) text = File.ReadAllText(new Uri(url).LocalPath);
				else using (var client = new System.Net.Http.HttpClient()) text = client.GetStringAsync(url).Result;
			}
			catch (Exception e) { error = e.Message; text = ""; }
		}
	}

	/// <summary>Kept in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) _values[line.Substring(0, tab)] = line.Substring(tab + 1);
						}
				}
				return _values;
			}
		}
		internal static void Reload() { _values = null; }
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v;
			return Values.TryGetValue(key, out v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		}
		/// <summary>
		/// Writes the file at once in this stub, unlike Unity, which holds the change until Save or
		/// quit.
		/// </summary>
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
	}

	public static class LayerMask
	{
		static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "GUI" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(_layers, layerName); }
	}
}
