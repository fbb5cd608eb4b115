// Stand-in for the InputTouches plugin (Gesture): the gesture events the game listens to. Nothing
// detects gestures here; whoever drives the input (the host, a test) raises them.
using System;
using UnityEngine;

public static class Gesture
{
	public static event Action<Vector2> onShortTapE;
	public static event Action<DragInfo> onDraggingStartE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<DragInfo> onDraggingEndE;
	public static event Action<PinchInfo> onPinchE;

	public static void ShortTap(Vector2 pos)
	{
		if (onShortTapE != null) onShortTapE(pos);
	}

	public static void DraggingStart(DragInfo info)
	{
		if (onDraggingStartE != null) onDraggingStartE(info);
	}

	public static void Dragging(DragInfo info)
	{
		if (onDraggingE != null) onDraggingE(info);
	}

	public static void DraggingEnd(DragInfo info)
	{
		if (onDraggingEndE != null) onDraggingEndE(info);
	}

	public static void Pinch(PinchInfo info)
	{
		if (onPinchE != null) onPinchE(info);
	}
}
