// Stand-in for UnityEngine.Input and Event (Unity 4): the keyboard, the mouse and gamepads, driven by text lines.
// Lines come from standard input (a background reader) or EngineStandIn.FeedInput; at most one line is
// taken per frame. Empty lines and lines starting with # are skipped. The language:
//   Return / LeftShift D      KeyCode names pressed together for one frame (down, then up the next frame)
//   hold UpArrow [more]       keys go down and stay held;  release UpArrow [more]  lets them up (release alone: all)
//   type 127.0.0.1            Input.inputString holds the text for one frame (Backspace gives "\b", Return "\n")
//   wait 2                    no further line is taken for 2 seconds of game time
//   pad 1 plug [name]         gamepad 1 (of 4) plugged in; Input.GetJoystickNames lists it;  pad 1 unplug
//   pad 1 Button0 [Button1]   its buttons pressed for one frame (KeyCode Joystick1Button0 and JoystickButton0)
//   pad 1 hold Button0        held;  pad 1 release Button0  let go
//   pad 1 axis 2 -1           its axis 2 stays at -1 until set again; Input.GetAxisRaw("Joy1Axis2")
//   mouse 640 360             the pointer moves to pixel (640, 360), 0 0 the bottom left (Input.mousePosition); it starts
//                             at the screen's centre
//   Mouse0 / hold Mouse1      the mouse buttons are the keys Mouse0 (left) and Mouse1 (right): Input.GetMouseButton*
//   wheel -1                  the wheel turns: OnGUI gets Event.current of type ScrollWheel, delta (0, -1); negative is up
// Key names are case-insensitive; an unknown word is reported and skipped.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static partial class Input
	{
		internal static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly List<KeyCode> tapped = new List<KeyCode>();
		static readonly string[] padNames = new string[4];
		static readonly float[,] axes = new float[4, 20];
		static float waitUntil;
		static Vector3? pointer;
		internal static float wheel;
		static Thread reader;

		public static string inputString { get; private set; } = "";
		public static Vector3 mousePosition { get { return pointer ?? new Vector3(Screen.width / 2, Screen.height / 2, 0f); } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// Names of the plugged pads by number (index 0 is pad 1); an unplugged slot below a plugged one is "".
		public static string[] GetJoystickNames()
		{
			int n = 0;
			for (int i = 0; i < padNames.Length; i++) if (padNames[i] != null) n = i + 1;
			string[] names = new string[n];
			for (int i = 0; i < n; i++) names[i] = padNames[i] ?? "";
			return names;
		}

		// "JoyNAxisM": axis M (1-20) of pad N (1-4), -1 to 1; other names are 0.
		public static float GetAxisRaw(string axisName)
		{
			int pad, axis;
			if (axisName.StartsWith("Joy") && axisName.Length > 8 && axisName.Substring(4, 4) == "Axis"
				&& int.TryParse(axisName.Substring(3, 1), out pad) && int.TryParse(axisName.Substring(8), out axis)
				&& pad >= 1 && pad <= 4 && axis >= 1 && axis <= 20)
				return axes[pad - 1, axis - 1];
			return 0f;
		}

		internal static void StartReader()
		{
			if (reader != null) return;
			reader = new Thread(() =>
			{
				string line;
				TextReader stdin = System.Console.In;
				while ((line = stdin.ReadLine()) != null) lines.Enqueue(line);
			});
			reader.IsBackground = true;
			reader.Start();
		}

		internal static void Reset()
		{
			string s;
			while (lines.TryDequeue(out s)) { }
			held.Clear();
			down.Clear();
			up.Clear();
			tapped.Clear();
			Array.Clear(padNames, 0, padNames.Length);
			Array.Clear(axes, 0, axes.Length);
			waitUntil = 0f;
			inputString = "";
			pointer = null;
			wheel = 0f;
		}

		// At the start of a frame: last frame's taps go up, then one line is taken unless a wait runs.
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			inputString = "";
			wheel = 0f;
			foreach (KeyCode k in tapped) Release(k);
			tapped.Clear();
			if (Time.time < waitUntil) return;
			string line;
			while (lines.TryDequeue(out line))
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Apply(line);
				return;
			}
		}

		static void Apply(string line)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string cmd = w[0].ToLowerInvariant();
			if (cmd == "type") inputString = line.Substring(4).TrimStart();
			else if (cmd == "wait") waitUntil = Time.time + ParseFloat(w.Length > 1 ? w[1] : "0");
			else if (cmd == "hold") Keys(w, 1, null, Press);
			else if (cmd == "release" && w.Length == 1) foreach (KeyCode k in new List<KeyCode>(held)) Release(k);
			else if (cmd == "release") Keys(w, 1, null, Release);
			else if (cmd == "pad") Pad(w);
			else if (cmd == "mouse" && w.Length == 3) pointer = new Vector3(ParseFloat(w[1]), ParseFloat(w[2]), 0f);
			else if (cmd == "wheel") wheel = ParseFloat(w.Length > 1 ? w[1] : "0");
			else Keys(w, 0, null, Tap);
		}

		static void Pad(string[] w)
		{
			int pad;
			if (w.Length < 3 || !int.TryParse(w[1], out pad) || pad < 1 || pad > 4)
			{
				Debug.LogWarning("input: pad needs a number 1-4 and a command");
				return;
			}
			string cmd = w[2].ToLowerInvariant();
			if (cmd == "plug") padNames[pad - 1] = w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : "Gamepad " + pad;
			else if (cmd == "unplug") padNames[pad - 1] = null;
			else if (cmd == "axis" && w.Length == 5)
			{
				int axis;
				if (int.TryParse(w[3], out axis) && axis >= 1 && axis <= 20) axes[pad - 1, axis - 1] = Mathf.Clamp(ParseFloat(w[4]), -1f, 1f);
			}
			else if (cmd == "hold") Keys(w, 3, pad, Press);
			else if (cmd == "release") Keys(w, 3, pad, Release);
			else Keys(w, 2, pad, Tap);
		}

		// Key names from word 'from' on; for a pad, "ButtonN" names its button (both KeyCodes of it).
		static void Keys(string[] w, int from, int? pad, Action<KeyCode> act)
		{
			for (int i = from; i < w.Length; i++)
			{
				KeyCode key;
				string name = pad.HasValue ? "Joystick" + pad.Value + w[i] : w[i];
				if (!Enum.TryParse(name, true, out key) || (pad.HasValue && !w[i].StartsWith("Button", StringComparison.OrdinalIgnoreCase)))
				{
					Debug.LogWarning("input: unknown key " + w[i]);
					continue;
				}
				act(key);
				if (pad.HasValue) act((KeyCode)((int)key - 20 * pad.Value));
			}
		}

		static void Press(KeyCode key)
		{
			if (held.Add(key)) down.Add(key);
			if (key == KeyCode.Backspace) inputString += "\b";
			else if (key == KeyCode.Return) inputString += "\n";
		}

		static void Tap(KeyCode key)
		{
			Press(key);
			tapped.Add(key);
		}

		static void Release(KeyCode key)
		{
			if (held.Remove(key)) up.Add(key);
		}

		static float ParseFloat(string s)
		{
			float f;
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
		}
	}

	public partial struct Touch
	{
		public TouchPhase phase { get; set; }
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	// The event OnGUI is called for; EngineStandIn calls it once for a wheel turn, then for Repaint, each frame.
	public sealed partial class Event
	{
		public static Event current { get; internal set; } = new Event(EventType.Repaint, Vector2.zero);
		public EventType type { get; private set; }
		public Vector2 delta { get; private set; }

		internal Event(EventType type, Vector2 delta)
		{
			this.type = type;
			this.delta = delta;
		}
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }
}
