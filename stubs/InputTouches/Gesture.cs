// Stand-in for the InputTouches plugin (Gesture): the gesture events the game listens to, raised once a frame
// (EngineLoop, before Update) from the engine's input as the plugin raises them from the touch screen. Mouse
// button 0 is one finger: a press let go soon without moving is a short tap, a press that moves is a drag (start,
// each move, end). Two touches (Input.GetTouch) pinch: the change of their distance since the last frame.
using System;
using UnityEngine;

public static class Gesture
{
	public static event Action<Vector2> onShortTapE;
	public static event Action<DragInfo> onDraggingStartE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<DragInfo> onDraggingEndE;
	public static event Action<PinchInfo> onPinchE;

	const float kShortTapTime = 0.3f;		//!< 秒: a longer press is no tap
	const float kDragDistance = 10.0f;		//!< px: a press that moves further is a drag

	static Vector2 s_PressPos;
	static Vector2 s_LastPos;
	static float s_PressTime;
	static bool s_Dragging;
	static float s_PinchDistance = -1.0f;

	static Gesture() { EngineLoop.s_GestureStep = Step; }

	static void Step()
	{
		if (Input.touchCount >= 2)
		{
			float distance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
			if (s_PinchDistance >= 0.0f && distance != s_PinchDistance)
			{
				Raise(onPinchE, new PinchInfo { magnitude = distance - s_PinchDistance });
			}
			s_PinchDistance = distance;
			return;
		}
		s_PinchDistance = -1.0f;

		Vector2 pos = Input.mousePosition;
		bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0);
		if (down)
		{
			s_PressPos = s_LastPos = pos;
			s_PressTime = Time.time;
			s_Dragging = false;
		}
		if (!down && !up && !Input.GetMouseButton(0))
		{
			return;
		}
		if (!s_Dragging && (pos - s_PressPos).magnitude > kDragDistance)
		{
			s_Dragging = true;
			Raise(onDraggingStartE, new DragInfo { pos = s_PressPos });
		}
		if (s_Dragging && pos != s_LastPos)
		{
			Raise(onDraggingE, new DragInfo { pos = pos });
		}
		s_LastPos = pos;
		if (up)
		{
			if (s_Dragging) Raise(onDraggingEndE, new DragInfo { pos = pos });
			else if (Time.time - s_PressTime <= kShortTapTime) Raise(onShortTapE, pos);
			s_Dragging = false;
		}
	}

	// Listeners whose object is gone without OnDisable (EngineLoop.Reset drops a whole world) hear nothing;
	// a listener's exception is logged and the others still hear, as the frame goes on.
	static void Raise<T>(Action<T> listeners, T arg)
	{
		if (listeners == null) return;
		foreach (Action<T> listener in listeners.GetInvocationList())
		{
			UnityEngine.Object owner = listener.Target as UnityEngine.Object;
			if (!ReferenceEquals(owner, null) && owner == null) continue;
			try
			{
				listener(arg);
			}
			catch (Exception e)
			{
				EngineLoop.Report(e);
			}
		}
	}
}
