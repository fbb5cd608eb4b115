// Stand-in for the Unity engine (UnityEngine.Input): input state that a host or test sets; nothing is read from devices.
// A press or release set between frames shows in GetMouseButtonDown/Up for the next frame only, as Unity samples input
// when a frame starts.
namespace UnityEngine
{
	public static class Input
	{
		static readonly bool[] held = new bool[3];
		static readonly int[] downFrame = { -1, -1, -1 };
		static readonly int[] upFrame = { -1, -1, -1 };
		static Vector2[] touches = new Vector2[0];

		public static int touchCount { get; set; }
		public static Vector3 mousePosition { get; set; }

		// For the host or a test: presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle).
		public static void SetMouseButton(int button, bool pressed)
		{
			if (held[button] == pressed) return;
			held[button] = pressed;
			if (pressed) downFrame[button] = Time.frameCount + 1;
			else upFrame[button] = Time.frameCount + 1;
		}

		// For the host or a test: the fingers on the screen by position (touchCount follows; none: the mouse only).
		public static void SetTouches(params Vector2[] positions)
		{
			touches = positions;
			touchCount = positions.Length;
		}

		// EngineLoop.Reset: nothing held or pressed (frames count from zero again).
		internal static void Reset()
		{
			for (int i = 0; i < held.Length; i++) { held[i] = false; downFrame[i] = -1; upFrame[i] = -1; }
			touchCount = 0;
			touches = new Vector2[0];
			mousePosition = Vector3.zero;
		}

		public static bool GetMouseButtonDown(int button) { return downFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return upFrame[button] == Time.frameCount; }
		public static bool GetMouseButton(int button) { return held[button]; }
		public static Touch GetTouch(int index) { return new Touch { position = index < touches.Length ? touches[index] : Vector2.zero }; }
	}
}
