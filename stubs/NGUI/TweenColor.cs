// Stand-in for NGUI (TweenColor): tweens the colour of the widget on its object from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public void SetStartToCurrentValue()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			from = widget.color;
		}
	}

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.color = Color.Lerp(from, to, factor);
		}
	}
}
