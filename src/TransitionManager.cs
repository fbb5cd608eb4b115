using UnityEngine;
using System.Collections;

/// <summary>
/// 画面遷移管理.
/// Fades the screen cover in and out over frames (FadeIn/FadeOut), fades to and from the scene
/// change colour with its hint (ColorIn/ColorOut), and cross fades from a captured frame.
/// Alpha 1 is a covered screen, 0 a clear one. A new fade takes over from a running one.
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
	/// <summary>
	/// 遷移情報.
	/// </summary>
	public class TransitionInfo
	{
		//!< 遷移時間(秒).
		public float time = 0f;
		//!< ヒントを表示するか.
		public bool isShowHint = false;
		//!< 完了時コールバック.
		public System.Action onComplete = null;
	}

	//!< 画面を覆うフェードの不透明度.
	float m_FadeAlpha = 0f;
	//!< 遷移色の不透明度.
	float m_ColorAlpha = 0f;
	//!< ヒント表示中か.
	bool m_IsShowHint = false;
	//!< クロスフェード用に画面を取り込んだか.
	bool m_IsCrossFadeCaptured = false;
	//!< クロスフェード板の不透明度と流れる向き.
	float m_CrossFadeAlpha = 0f;
	Vector3 m_CrossFadeDirection = Vector3.zero;

	//!< 実行中の遷移の世代. A running fade stops when a newer one starts.
	int m_FadeGeneration = 0;
	int m_ColorGeneration = 0;

	/// <summary>
	/// フェードイン(画面が見えるようになる).
	/// </summary>
	public void FadeIn(float delay, float time, System.Action onStart = null, System.Action onComplete = null)
	{
		StartCoroutine(Fade(++m_FadeGeneration, 0f, delay, time, onStart, onComplete));
	}

	/// <summary>
	/// フェードアウト(画面を覆う).
	/// </summary>
	public void FadeOut(float delay, float time, System.Action onStart = null, System.Action onComplete = null)
	{
		StartCoroutine(Fade(++m_FadeGeneration, 1f, delay, time, onStart, onComplete));
	}

	/// <summary>
	/// 遷移色から画面を見せる. The hint goes away with the colour.
	/// </summary>
	public void ColorIn(TransitionInfo info)
	{
		StartCoroutine(ColorFade(++m_ColorGeneration, 0f, info));
	}

	/// <summary>
	/// 遷移色で画面を覆う. The hint shows while covered when the info asks for it.
	/// </summary>
	public void ColorOut(TransitionInfo info)
	{
		StartCoroutine(ColorFade(++m_ColorGeneration, 1f, info));
	}

	/// <summary>
	/// クロスフェード用に今の画面を取り込む.
	/// </summary>
	public void CaptureCrossFade()
	{
		m_IsCrossFadeCaptured = true;
	}

	/// <summary>
	/// 取り込んだ画面を板に貼って表示し、指定方向へ流しながら消していく.
	/// </summary>
	public void EnableCrossFadePlane(Vector3 direction)
	{
		if (!m_IsCrossFadeCaptured)
		{
			return;
		}
		m_IsCrossFadeCaptured = false;
		m_CrossFadeDirection = direction;
		StartCoroutine(CrossFade());
	}

	IEnumerator Fade(int generation, float target, float delay, float time, System.Action onStart, System.Action onComplete)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (generation != m_FadeGeneration)
		{
			yield break;
		}
		if (onStart != null)
		{
			onStart();
		}
		float from = m_FadeAlpha;
		float elapsed = 0f;
		while (elapsed < time)
		{
			m_FadeAlpha = Mathf.Lerp(from, target, elapsed / time);
			yield return null;
			if (generation != m_FadeGeneration)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
		}
		m_FadeAlpha = target;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	IEnumerator ColorFade(int generation, float target, TransitionInfo info)
	{
		if (target > 0f)
		{
			m_IsShowHint = info.isShowHint;
		}
		float from = m_ColorAlpha;
		float elapsed = 0f;
		while (elapsed < info.time)
		{
			m_ColorAlpha = Mathf.Lerp(from, target, elapsed / info.time);
			yield return null;
			if (generation != m_ColorGeneration)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
		}
		m_ColorAlpha = target;
		if (target <= 0f)
		{
			m_IsShowHint = false;
		}
		if (info.onComplete != null)
		{
			info.onComplete();
		}
	}

	IEnumerator CrossFade()
	{
		// The captured frame starts fully shown and fades out over half a second.
		const float time = 0.5f;
		float elapsed = 0f;
		while (elapsed < time)
		{
			m_CrossFadeAlpha = 1f - elapsed / time;
			yield return null;
			elapsed += Time.deltaTime;
		}
		m_CrossFadeAlpha = 0f;
	}
}
