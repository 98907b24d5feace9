// Stand-in for the Unity engine: the driver's input and screen side (touches, mouse, keys, tilt, orientation, screen size) and the media records.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		struct InputEvent { public char kind; public int id; public Vector3 pos; public bool down; }

		/// <summary>Input calls are queued; each Step applies at most one per finger, mouse button or key,
		/// so Touch(p) then Release() gives a Began frame and then an Ended frame.</summary>
		static readonly List<InputEvent> inputQueue = new List<InputEvent>();

		/// <summary>Names of the clips started by AudioSource.Play, in order.</summary>
		public static readonly List<string> Sounds = new List<string>();
		/// <summary>Paths given to Handheld.PlayFullScreenMovie.</summary>
		public static readonly List<string> Movies = new List<string>();

		public static bool InputPending => inputQueue.Count > 0;

		static void Queue(char kind, int id, Vector3 pos, bool down) => inputQueue.Add(new InputEvent { kind = kind, id = id, pos = pos, down = down });

		/// <summary>Finger 0 goes down at a screen point (pixels, origin bottom-left), or moves there if already down.</summary>
		public static void Touch(Vector2 screenPos) => Touch(0, screenPos);
		public static void Touch(int finger, Vector2 screenPos) => Queue('t', finger, screenPos, true);
		public static void Release(int finger = 0) => Queue('t', finger, Vector3.zero, false);
		/// <summary>Touch then release: a Began frame followed by an Ended frame.</summary>
		public static void Tap(Vector2 screenPos) { Touch(screenPos); Release(); }
		/// <summary>Taps the screen point of a world position, seen through Camera.main.</summary>
		public static void Tap(GameObject obj) => Tap(Camera.main.WorldToScreenPoint(obj.transform.position));

		/// <summary>Moves the mouse to a screen point and sets the button state (down/up last one frame).</summary>
		public static void Mouse(Vector3 screenPos, bool down, int button = 0) => Queue('m', button, screenPos, down);
		public static void Click(Vector3 screenPos) { Mouse(screenPos, true); Mouse(screenPos, false); }

		/// <summary>Press (down) or release a key; Key(k) alone presses it for one frame and releases it the next.</summary>
		public static void Key(KeyCode key, bool down) => Queue('k', (int)key, Vector3.zero, down);
		public static void Key(KeyCode key) { Key(key, true); Key(key, false); }

		public static void SetAcceleration(Vector3 acceleration) => Input.acceleration = acceleration;

		/// <summary>Turns the device; the four upright orientations also rotate the screen (width and height swap as needed).</summary>
		public static void SetOrientation(DeviceOrientation orientation)
		{
			Input.deviceOrientation = orientation;
			if (orientation >= DeviceOrientation.Portrait && orientation <= DeviceOrientation.LandscapeRight)
				Screen.Rotate((ScreenOrientation)(int)orientation);
		}

		public static void SetScreen(int width, int height, float dpi = 160)
		{
			Screen.width = width; Screen.height = height; Screen.dpi = dpi;
			Screen.current = width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		}

		static partial void OnReset()
		{
			inputQueue.Clear();
			Input.Clear();
			SetScreen(1024, 768, 160);
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Sounds.Clear();
			Movies.Clear();
			Physics.Clear();
		}

		/// <summary>Ended touches go away, the others become Stationary, one-frame flags clear; then queued input applies.</summary>
		static partial void OnFrameStart()
		{
			List<UnityEngine.Touch> live = Input.live;
			live.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < live.Count; i++)
			{
				UnityEngine.Touch t = live[i];
				t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero;
				live[i] = t;
			}
			for (int i = 0; i < 3; i++) Input.pressed[i] = Input.released[i] = false;
			Input.keysDown.Clear();

			var used = new HashSet<string>();
			int n = 0;
			while (n < inputQueue.Count && used.Add(inputQueue[n].kind + ":" + inputQueue[n].id)) Apply(inputQueue[n++]);
			inputQueue.RemoveRange(0, n);
		}

		static partial void OnFrameEnd() => Physics.Collide();

		static void Apply(InputEvent e)
		{
			if (e.kind == 't')
			{
				List<UnityEngine.Touch> live = Input.live;
				int i = live.FindIndex(t => t.fingerId == e.id);
				if (i < 0)
				{
					if (e.down) live.Add(new UnityEngine.Touch { fingerId = e.id, position = e.pos, phase = TouchPhase.Began });
					return;
				}
				UnityEngine.Touch t = live[i];
				if (!e.down) t.phase = TouchPhase.Ended;
				else
				{
					t.deltaPosition = (Vector2)e.pos - t.position;
					t.position = e.pos;
					t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				}
				live[i] = t;
			}
			else if (e.kind == 'm')
			{
				Input.mousePosition = e.pos;
				if (e.down && !Input.held[e.id]) Input.held[e.id] = Input.pressed[e.id] = true;
				else if (!e.down && Input.held[e.id]) { Input.held[e.id] = false; Input.released[e.id] = true; }
			}
			else
			{
				var key = (KeyCode)e.id;
				if (e.down && Input.keys.Add(key)) Input.keysDown.Add(key);
				else if (!e.down) Input.keys.Remove(key);
			}
		}
	}
}
