// Stand-in for NGUI (UITweener): the base of the tweens; while enabled it runs from 0 to 1 over
// duration on the engine's frames (unscaled time, as NGUI's tweens ignore the time scale), once or back
// and forth, and applies the value.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;

	private float m_Factor;
	private float m_Direction = 1f;

	public void PlayForward()
	{
		m_Direction = 1f;
		enabled = true;
	}

	void Update()
	{
		m_Factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * m_Direction;
		if (style == Style.PingPong && (m_Factor > 1f || m_Factor < 0f)) {
			m_Factor = m_Factor > 1f ? 2f - m_Factor : -m_Factor;
			m_Direction = -m_Direction;
		}
		m_Factor = Mathf.Clamp01(m_Factor);
		OnUpdate(m_Factor);
		if (style == Style.Once && m_Factor >= 1f) {
			enabled = false;
		}
	}

	protected abstract void OnUpdate(float factor);
}
