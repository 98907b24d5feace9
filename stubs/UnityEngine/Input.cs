// Stand-in for the Unity engine: Input (touches, mouse, keys, accelerometer), Touch, TouchPhase, KeyCode, DeviceOrientation; fed by Host's input calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Home = 278, End = 279, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>State of the current frame; Host's input calls change it at the start of the next Host.Step.</summary>
	public static class Input
	{
		internal static readonly List<Touch> live = new List<Touch>();
		internal static readonly bool[] held = new bool[3], pressed = new bool[3], released = new bool[3];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

		public static Touch[] touches => live.ToArray();
		public static int touchCount => live.Count;
		public static Touch GetTouch(int index) => live[index];

		public static Vector3 mousePosition { get; internal set; }
		public static bool GetMouseButton(int button) => held[button];
		public static bool GetMouseButtonDown(int button) => pressed[button];
		public static bool GetMouseButtonUp(int button) => released[button];

		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		public static Vector3 acceleration { get; internal set; }
		public static DeviceOrientation deviceOrientation { get; internal set; }

		internal static void Clear()
		{
			live.Clear(); keys.Clear(); keysDown.Clear();
			for (int i = 0; i < 3; i++) held[i] = pressed[i] = released[i] = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
		}
	}
}
