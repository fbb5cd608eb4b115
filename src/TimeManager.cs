using UnityEngine;

/// <summary>
/// 時間管理.
/// The 3D world runs on a time scale that can be stopped (pause, dialogs): the engine's
/// Time.timeScale, so everything moved by Time.deltaTime stops with it; the UI always runs on the
/// frame time.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	float m_TimeScale = 1f;
	//!< StopTimeScale で止める前のスケール.
	float m_TimeScaleBeforeStop = 1f;
	bool m_IsStopped = false;

	//!< 3D の時間スケール.
	public float TimeScale
	{
		get { return m_TimeScale; }
	}

	//!< 3D 用の経過時間 (時間スケール込み).
	public float DeltaTime3D
	{
		get { return Time.deltaTime; }
	}

	//!< UI 用の経過時間 (時間スケールの影響を受けない).
	public float DeltaTimeUI
	{
		get { return Time.unscaledDeltaTime; }
	}

	public void SetTimeScale(float scale)
	{
		m_TimeScale = scale;
		Time.timeScale = scale;
	}

	/// <summary>
	/// 時間停止. The scale in force is kept for ResetTimeScaleFromStop; stopping twice keeps
	/// the first one.
	/// </summary>
	public void StopTimeScale()
	{
		if (!m_IsStopped)
		{
			m_TimeScaleBeforeStop = m_TimeScale;
			m_IsStopped = true;
		}
		m_TimeScale = 0f;
		Time.timeScale = 0f;
	}

	/// <summary>
	/// 時間停止から復帰.
	/// </summary>
	public void ResetTimeScaleFromStop()
	{
		if (!m_IsStopped)
		{
			return;
		}
		m_IsStopped = false;
		m_TimeScale = m_TimeScaleBeforeStop;
		Time.timeScale = m_TimeScale;
	}
}
