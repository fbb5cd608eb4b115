using UnityEngine;
using System.Collections;

/// <summary>
/// A boss's life gauge: the life is split over UsingGaugeNum stacked gauges; the front gauge shows
/// the part of the current gauge left, the back gauge shows that another gauge follows, and the
/// count shows how many gauges are left. StartAnimetion fills it up from empty.
/// </summary>
public class UI_BossLife : MonoBehaviour
{
	[SerializeField] private UISprite m_GaugeFront;
	[SerializeField] private UISprite m_GaugeBack;
	[SerializeField] private UILabel m_LabelGaugeNum;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelLevel;

	//!< Seconds the fill-up of StartAnimetion takes.
	private const float FillTime = 1.0f;

	public StageObject parent;
	public int UsingGaugeNum = 1;

	public void init()
	{
		gameObject.SetActive(true);
		ResetBarWidth();
	}

	public void SetupBossStatus(bool isShow, int level, string name)
	{
		m_LabelName.gameObject.SetActive(isShow);
		m_LabelLevel.gameObject.SetActive(isShow);
		m_LabelName.text = name;
		m_LabelLevel.text = level.ToString();
	}

	/// <summary>
	/// Shows the gauge and fills it from empty up to hp.
	/// </summary>
	public void StartAnimetion(int hp, int maxHp)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(FillUp(hp, maxHp));
	}

	private IEnumerator FillUp(int hp, int maxHp)
	{
		float t = 0f;
		while (t < FillTime)
		{
			SetHp(maxHp, (int)(hp * t / FillTime));
			yield return null;
			t += Singleton<TimeManager>.I.DeltaTimeUI;
		}
		SetHp(maxHp, hp);
	}

	public void HpDecrease(int maxHp, int hp)
	{
		StopAllCoroutines();
		SetHp(maxHp, hp);
	}

	public void ResetBarWidth()
	{
		m_GaugeFront.fillAmount = 1f;
		m_GaugeBack.gameObject.SetActive(UsingGaugeNum > 1);
		m_LabelGaugeNum.text = UsingGaugeNum.ToString();
	}

	public void DispOff()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}

	private void SetHp(int maxHp, int hp)
	{
		int gaugeNum = Mathf.Max(1, UsingGaugeNum);
		float perGauge = Mathf.Max(1f, (float)maxHp / gaugeNum);
		hp = Mathf.Clamp(hp, 0, maxHp);
		// 残りゲージ数: 1200 of 1500 over 3 gauges leaves 3, the front one at 40%.
		int left = Mathf.CeilToInt(hp / perGauge);
		m_GaugeFront.fillAmount = left > 0 ? (hp - (left - 1) * perGauge) / perGauge : 0f;
		m_GaugeBack.gameObject.SetActive(left > 1);
		m_LabelGaugeNum.text = left.ToString();
	}
}
