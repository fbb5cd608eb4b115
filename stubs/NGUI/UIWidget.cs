// Stand-in for NGUI (UIWidget): keeps the colour, size, depth and pivot the game sets and reads; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		Center,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	/// <summary>Set by the game when every widget should update at once; kept only.</summary>
	public static bool ForceUpdate;

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	/// <summary>Bottom-left, top-left, top-right, bottom-right, in world space.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float left = pivot == Pivot.TopLeft || pivot == Pivot.BottomLeft ? 0f : pivot == Pivot.Center ? -width * 0.5f : -width;
			float bottom = pivot == Pivot.BottomLeft || pivot == Pivot.BottomRight ? 0f : pivot == Pivot.Center ? -height * 0.5f : -height;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(left, bottom, 0f)),
				t.TransformPoint(new Vector3(left, bottom + height, 0f)),
				t.TransformPoint(new Vector3(left + width, bottom + height, 0f)),
				t.TransformPoint(new Vector3(left + width, bottom, 0f)),
			};
		}
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>Nothing is drawn, so a widget never has a draw call.</summary>
	public UIDrawCall drawCall
	{
		get { return null; }
	}

	/// <summary>Sizes the widget to its art; there is no art, so the size stays.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}
