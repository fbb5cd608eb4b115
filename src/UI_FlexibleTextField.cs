using UnityEngine;

/// <summary>
/// The background resizes to fit the label's height plus equal top and bottom margins.
/// </summary>
public class UI_FlexibleTextField : MonoBehaviour {
	
	[SerializeField] protected UIWidget m_Background;
	[SerializeField] protected UILabel m_Label;
	
	protected int m_MarginHeight;
	
	void Awake() {
		// The margin is measured in the shared parent's space, so both widgets need the same parent for the
		// values to match local sizes.
		if (m_Background.transform.parent != m_Label.transform.parent) {
			Debug.LogError("[UI_FlexibleTextField] m_Background and m_Label must be children of the same gameobject.");
		}
		m_Label.overflowMethod = UILabel.Overflow.ResizeHeight;
		Transform space = m_Background.transform.parent;
		m_MarginHeight = Mathf.RoundToInt(space.InverseTransformPoint(m_Background.worldCorners[1]).y - space.InverseTransformPoint(m_Label.worldCorners[1]).y);
	}

	public string text {
		get { return m_Label.text; }
		set {
			m_Label.text = value;
			Resize();
		}
	}
	public int height {
		// For example, a margin of 10 with a 40-high label gives a height of 60.
		get { return m_MarginHeight * 2 + (int)m_Label.localSize.y; }
	}
	
	void Resize() {
		m_Background.height = height;
	}
	
}
