/*
 * Extends the flexible text field with a row of buttons below the label. The background grows to
 * fit the label, top and bottom margins and button height.
 */
using UnityEngine;

public class UI_FlexibleButtonTextField : UI_FlexibleTextField {
	
	[SerializeField] protected GameObject buttons;
	[SerializeField] protected UISprite m_Button;
	float m_initHeight;
	
	void Awake() {
		m_initHeight = m_Background.height;
	
		if (m_Background.transform.parent != m_Label.transform.parent) {
			Debug.LogError("[UI_FlexibleTextField] m_Background and m_Label must be children of the same gameobject.");
		}
		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;
		Transform parent = m_Background.transform.parent;
		m_MarginHeight = Mathf.RoundToInt(parent.InverseTransformPoint(m_Background.worldCorners[1]).y - parent.InverseTransformPoint(m_Label.worldCorners[1]).y);
	}

	public string text {
		get { return m_Label.text; }
		set {
			m_Label.text = value;
			Resize();
		}
	}
	public int height {
		get { return m_MarginHeight * 2 + (int)m_Label.localSize.y + (int)m_Button.height; }
	}
	
	void Resize() {
		m_Background.height = height;
		// The buttons drop by the growth over the starting height. With margin 10, label 60 and
		// button 40, height is 120; from an initial 100, the buttons move to y = -20.
		buttons.transform.localPosition = new Vector3(0f,-(height - m_initHeight),0f);
	}
	
}
