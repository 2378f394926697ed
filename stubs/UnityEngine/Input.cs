// Stand-in for the Unity engine: input, time, screen, settings, paths and the log (written for this
// project, not Unity's code). The host feeds the input and advances the time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Comma, Period, Slash, Minus, Equals, Semicolon, Quote, LeftBracket, RightBracket, Backslash, BackQuote,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly List<KeyCode> pressed = new List<KeyCode>();
		internal static Vector3 pointer;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return pointer; } }

		public static float GetAxisRaw(string axis)
		{
			if (axis == "Horizontal") return Axis(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow);
			if (axis == "Vertical") return Axis(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow);
			throw new ArgumentException("Input Axis " + axis + " is not setup.");
		}

		static float Axis(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
		{
			float v = 0;
			if (GetKey(neg1) || GetKey(neg2)) v -= 1;
			if (GetKey(pos1) || GetKey(pos2)) v += 1;
			return v;
		}
	}

	public enum EventType { KeyDown, KeyUp, Layout, Repaint }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}

	public static class Time
	{
		internal static bool inFixedStep;
		internal const float frameTime = 1f / 60f;
		public static float timeScale = 1f;
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 with no setter in this stub, whereas Unity lets scripts assign
		/// Time.fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float unscaledDeltaTime { get { return frameTime; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameTime * timeScale; } }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		/// <summary>
		/// Always these three modes here, whereas Unity reports the modes the display supports.
		/// </summary>
		static readonly Resolution[] modes =
		{
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};
		public static int width { get; private set; } = 1600;
		public static int height { get; private set; } = 900;
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

		/// <summary>
		/// Takes effect at once in this stub, whereas Unity applies a resolution change only after
		/// the current frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static string[] names { get { return new[] { "Low", "Medium", "High" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static class Application
	{
		/// <summary>
		/// A settable field under the user's home folder here, whereas Unity's persistentDataPath
		/// is a read-only property whose location depends on the platform.
		/// </summary>
		public static string persistentDataPath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "DungeonShooter");
	}

	public static class Debug
	{
		// Set by the host to silence or capture the log; by default each message is one line on
		// standard output.
		public static Action<string> output = Console.WriteLine;

		public static void Log(object message)
		{
			string text = message is Object o && o == null ? "Null" : message?.ToString() ?? "Null";
			output?.Invoke(text.Replace("\r\n", " ").Replace('\n', ' '));
		}
	}
}
