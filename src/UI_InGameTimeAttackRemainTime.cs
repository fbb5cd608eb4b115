/*
 * Shows a time-attack countdown as six digit sprites (minutes, seconds, hundredths) and drives its
 * feedback effects. Setup creates one digit prefab under each entry of objNums. Each frame, Update
 * reads the time last passed to SetTime and pulses the digits' scale when a time boundary is
 * crossed. It tints the digits green after AddTime, red after SubTime, or increasingly red as time
 * runs out, and shows red edge sprites in the last five seconds. The display hides while a dialog
 * is open outside co-op, or once the mission ends. Close destroys the digit instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InGameTimeAttackRemainTime : MonoBehaviour
{
	public enum PushedButton
	{
		Close,
		Option,
		Retire,
	}

	/// <summary>
	/// Seconds of remaining time below which the warning tint and edge sprites start.
	/// </summary>
	private const float WarningTime = 5.0f;

	[SerializeField] private GameObject rootObj;
	[SerializeField] public GameObject objNumsRoot;
	[SerializeField] private List<GameObject> objNums;
	[SerializeField] private exSprite spriteNumColon;
	[SerializeField] private exSprite spriteNumPeriod;
	[SerializeField] private exSprite spriteWaveTop;
	[SerializeField] private exSprite spriteWaveLeft;
	[SerializeField] private exSprite spriteWaveRight;
	[SerializeField] private exSprite spriteWaveBottom;

	[HideInInspector] public Action onComplete;

	/// <summary>
	/// Remaining time and its value on the previous tick; the pair is compared to detect boundary
	/// crossings, and only SetTime changes them.
	/// </summary>
	private float m_leastTime;
	private float m_prevRemainingTimeF;

	/// <summary>
	/// The timers count down the length of the green and red flashes; the levels ramp between 0 and
	/// 1 to drive the tint.
	/// </summary>
	private float m_extendTimerAdd;
	private float m_extendTimerSub;
	private float m_extendGreenLevel;
	private float m_extendRedLevel;

	private Vector3 objNumsRoot_pos = Vector3.zero;
	private Color numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Color waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	// タイマー数字
	private List<UI_InGameTimeAttackRemainTimeNum> m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum>();

	public void Open(Action inOnComplete)
	{
		onComplete = inOnComplete;
		Setup();
	}

	public void Setup()
	{
		m_leastTime = 0.0f;
		m_prevRemainingTimeF = 0.0f;
		m_extendTimerAdd = 0.0f;
		m_extendTimerSub = 0.0f;
		m_extendGreenLevel = 0.0f;
		m_extendRedLevel = 0.0f;
		this.numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		this.objNumsRoot_pos = objNumsRoot.transform.localPosition;
		
		m_timeNums.Clear();
		// List order follows objNums, and Update writes digits by index, so the slots must be
		// ordered minutes-tens through hundredths-ones.
		foreach(GameObject obj in objNums)
		{
			GameObject objRes = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
			objRes.transform.parent = obj.transform;
			objRes.transform.localPosition = Vector3.zero;
			objRes.transform.localScale = Vector3.one;
			UI_InGameTimeAttackRemainTimeNum script = objRes.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
			script.Open( ()=>{} );
			m_timeNums.Add(script);
		}
	}

	private void Update()
	{

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if( Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop ) {
			rootObj.gameObject.SetActive(false);
			return;
		}
		if(Singleton<InGameManager>.I.IsMissionFinished()) {
			rootObj.gameObject.SetActive(false);
			return;
		}

		// Pulses only while no add flash is running. Below 3 s it pulses every 0.2 s: prev 2.41
		// gives 12 and now 2.39 gives 11, so they differ. Between 3 and 5 s it pulses every third
		// of a second, and above that on each whole second.
		if( m_extendTimerAdd <= 0.0f )
		{
			if( m_leastTime <= 3.0f )
			{
				float digit_1_1 = m_prevRemainingTimeF * 5.0f;
				float digit_1_2 = m_leastTime * 5.0f;
				if( (int)digit_1_1 != (int)digit_1_2 )
				{
					// Stopping the named tween first lets a new pulse restart from the enlarged
					// scale.
					iTween.StopByName(objNumsRoot, "RemainingScale");
					objNumsRoot.transform.localScale = Vector3.one * 1.1f;
					iTween.ScaleTo(
						objNumsRoot.gameObject,
						iTween.Hash(
							"name",		"RemainingScale",
							"scale",	Vector3.one,
							"time",		0.5f
						)
					);
				}
			}
			else if( m_leastTime <= 5.0f )
			{
				float digit_2_1 = m_prevRemainingTimeF * 3.0f;
				float digit_2_2 = m_leastTime * 3.0f;
				if( (int)digit_2_1 != (int)digit_2_2 )
				{
					iTween.StopByName(objNumsRoot, "RemainingScale");
					objNumsRoot.transform.localScale = Vector3.one * 1.05f;
					iTween.ScaleTo(
						objNumsRoot.gameObject,
						iTween.Hash(
							"name",		"RemainingScale",
							"scale",	Vector3.one,
							"time",		0.5f
						)
					);
				}
			}
			else if( (int)m_prevRemainingTimeF != (int)m_leastTime )
			{
				iTween.StopByName(objNumsRoot, "RemainingScale");
				objNumsRoot.transform.localScale = Vector3.one * 1.05f;
				iTween.ScaleTo(
					objNumsRoot.gameObject,
					iTween.Hash(
						"name",		"RemainingScale",
						"scale",	Vector3.one,
						"time",		0.5f
					)
				);
			}
		}
		
		// Digits are written only when exactly six exist. For 83.5 s: min 1, sec 23, hundredths
		// 8350 % 100 = 50, shown as 01:23.50.
		if (m_timeNums.Count == 6)
		{
			int min = (int) (m_leastTime / 60f);
			int sec = (int) m_leastTime % 60;
			int msec = (int) (m_leastTime * 100f) % 100;
			m_timeNums[0].SetNum(min / 10);
			m_timeNums[1].SetNum(min % 10);
			m_timeNums[2].SetNum(sec / 10);
			m_timeNums[3].SetNum(sec % 10);
			m_timeNums[4].SetNum(msec / 10);
			m_timeNums[5].SetNum(msec % 10);
		}

		// Levels move 4 per second, reaching 1 within 0.25 s; the add flash holds for 1 s and the
		// sub flash for 0.3 s, then each fades over 0.25 s.
		if( m_extendTimerAdd > 0.0f )
		{
			m_extendTimerAdd -= (1.0f * Singleton<TimeManager>.I.DeltaTimeUI);
			m_extendGreenLevel += (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
		}
		else
		{
			m_extendTimerAdd = 0.0f;
			m_extendGreenLevel -= (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
		}
		if( m_extendGreenLevel > 1.0f )
			m_extendGreenLevel = 1.0f;
		if( m_extendGreenLevel < 0.0f )
			m_extendGreenLevel =	0.0f;

		if( m_extendTimerSub > 0.0f )
		{
			m_extendTimerSub -= (1.0f * Singleton<TimeManager>.I.DeltaTimeUI);
			m_extendRedLevel += (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
		}
		else
		{
			m_extendTimerSub = 0.0f;
			m_extendRedLevel -= (4.0f * Singleton<TimeManager>.I.DeltaTimeUI);
		}
		if( m_extendRedLevel > 1.0f )
			m_extendRedLevel = 1.0f;
		if( m_extendRedLevel < 0.0f )
			m_extendRedLevel = 0.0f;

		// -1 means no warning. At zero or below it is 1; otherwise it rises linearly, so 2 s left
		// gives 1 - 2/5 = 0.6.
		float warnLevel = -1.0f;
		if( m_leastTime <= 0.0f )
			warnLevel = 1.0f;
		else if( m_leastTime < WarningTime )
			warnLevel = 1.0f - m_leastTime / WarningTime;

		// Priority is green, then red, then warning: green clears red and blue, while red and
		// warning clear green and blue.
		numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		if( m_extendGreenLevel > 0.0f )
			numColor.r = numColor.b = 1.0f - m_extendGreenLevel;
		else if( m_extendRedLevel > 0.0f )
			numColor.g = numColor.b = 1.0f - m_extendRedLevel;
		else if( warnLevel > 0.0f )
			numColor.b = numColor.g = 1.0f - warnLevel;

		foreach(var e in m_timeNums)
			e.SetColor(numColor);
		
		spriteNumColon.color = numColor;
		spriteNumPeriod.color = numColor;

		rootObj.gameObject.SetActive(true);

		float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
		float panelHeight = Singleton<InGameManager>.I.InGameUI.panelHeight;
		if( warnLevel > 0.0f )
		{
			spriteWaveTop.gameObject.SetActive(true);
			spriteWaveLeft.gameObject.SetActive(true);
			spriteWaveRight.gameObject.SetActive(true);
			spriteWaveBottom.gameObject.SetActive(true);

			waveColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			// Edge opacity follows warnLevel, reaching full at zero time.
			waveColor.a = 1.0f - (m_leastTime / WarningTime);

			if( spriteWaveTop != null )
			{
				spriteWaveTop.height = (int)(panelWidth);
				spriteWaveTop.color = waveColor;
			}
			if( spriteWaveBottom != null )
			{
				spriteWaveBottom.height = (int)(panelWidth);
				// Bottom is placed at minus the panel height, and left and right at minus and plus
				// half the panel width.
				Vector3 pos = spriteWaveBottom.transform.localPosition;
				pos.y = (float)(panelHeight * -1.0f);
				spriteWaveBottom.transform.localPosition = pos;
				spriteWaveBottom.color = waveColor;
			}
			if( spriteWaveLeft != null )
			{
				spriteWaveLeft.height = (int)(panelHeight);
				Vector3 pos = spriteWaveLeft.transform.localPosition;
				pos.x = (int)(panelWidth * -0.5f);
				spriteWaveLeft.transform.localPosition = pos;
				spriteWaveLeft.color = waveColor;
			}
			if( spriteWaveRight != null )
			{
				spriteWaveRight.height = (int)(panelHeight);
				Vector3 pos = spriteWaveRight.transform.localPosition;
				pos.x = (int)(panelWidth * 0.5f);
				spriteWaveRight.transform.localPosition = pos;
				spriteWaveRight.color = waveColor;
			}
		}
		else
		{
			spriteWaveTop.gameObject.SetActive(false);
			spriteWaveLeft.gameObject.SetActive(false);
			spriteWaveRight.gameObject.SetActive(false);
			spriteWaveBottom.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// This class never counts down itself; its owner must call this each frame for the digits and
	/// effects to advance.
	/// </summary>
	public void SetTime(float leastTime, float prevRemainingTime)
	{
		m_leastTime = leastTime;
		m_prevRemainingTimeF = prevRemainingTime;
	}

	/// <summary>
	/// Scale is 1.1 plus 0.1 per added second, capped at 2: 5 s gives 1.6, and 9 s or more gives 2.
	/// All three named tweens are stopped and the position reset, so an interrupted shake cannot
	/// leave the digits offset.
	/// </summary>
	public void AddTime(float addTime)
	{
		m_extendTimerAdd = 1.0f;
		iTween.StopByName(objNumsRoot, "TimeSubShake");
		iTween.StopByName(objNumsRoot, "RemainingScale");
		iTween.StopByName(objNumsRoot, "TimeExtendScale");
		float ft = 1.1f + addTime * 0.1f;
		if( ft > 2.0f )
			ft = 2.0f;
		objNumsRoot.transform.localScale = (Vector3.one * ft);
		objNumsRoot.transform.localPosition = this.objNumsRoot_pos;
			iTween.ScaleTo(
			objNumsRoot.gameObject,
			iTween.Hash(
				"name",		"TimeExtendScale",
				"scale",	Vector3.one,
				"time",		0.3f,
				"easetype",	iTween.EaseType.easeInOutBack
			)
		);
	}
    
	/// <summary>
	/// Shake is 0.05 per second removed, capped at 0.2: 3 s gives 0.15 horizontally and 0.075
	/// vertically; completion restores the saved position.
	/// </summary>
	public void SubTime(float subTime)
	{
		m_extendTimerSub = 0.3f;
		float ft = subTime * 0.05f;
		if( ft > 0.20f )
			ft = 0.20f;
		iTween.StopByName(objNumsRoot, "TimeSubShake");
		iTween.StopByName(objNumsRoot, "RemainingScale");
		iTween.StopByName(objNumsRoot, "TimeExtendScale");
		objNumsRoot.transform.localScale = Vector3.one;
		objNumsRoot.transform.localPosition = this.objNumsRoot_pos;
		iTween.ShakePosition(
			objNumsRoot.gameObject,
			iTween.Hash(
				"name",			"TimeSubShake",
				"x",			ft,
				"y",			ft * 0.5f,
				"time",			0.2f,
				"oncomplete",	(Action)(()=>{
					objNumsRoot.transform.localPosition = this.objNumsRoot_pos;
				})
			)
		);
	}

	// 消す
	public void Close(Action onComplete)
	{
		foreach(var e in m_timeNums)
			GameObject.Destroy(e.gameObject);
		m_timeNums.Clear();

		if(onComplete != null)
			onComplete();
	}
}
