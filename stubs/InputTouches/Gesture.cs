// Stand-in for the InputTouches plugin (Gesture): the gesture events the game listens to. Nothing
// detects or raises gestures here.
using System;
using UnityEngine;

public static class Gesture
{
#pragma warning disable CS0067 // never raised
	public static event Action<Vector2> onShortTapE;
	public static event Action<DragInfo> onDraggingStartE;
	public static event Action<DragInfo> onDraggingE;
	public static event Action<DragInfo> onDraggingEndE;
	public static event Action<PinchInfo> onPinchE;
}
