// Stand-in for NGUI (UISlider): keeps the value (0 to 1) the game sets and reads; a change runs the
// onChange delegates (the handlers a prefab wires, e.g. UI_Option.OnChangeSliderBGM).
using System.Collections.Generic;
using UnityEngine;

public class UISlider : UIProgressBar
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_Value) {
				return;
			}
			m_Value = v;
			foreach (var del in onChange.ToArray()) {
				del.Execute();
			}
		}
	}
}
