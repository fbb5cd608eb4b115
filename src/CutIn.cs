using System;
using UnityEngine;

/// <summary>
/// スキルのカットイン: the player's face and the skill's name are shown for ShowTime, then
/// onComplete is called.
/// </summary>
public class CutIn : MonoBehaviour
{
	private const float ShowTime = 1.0f;

	public UILabel skillNameLabel;		//!< スキル名

	private float timer;
	private Action onComplete;
	private bool isPlaying;

	public void Play(Player player, string skillName, Action onComplete)
	{
		this.onComplete = onComplete;
		timer = 0.0f;
		isPlaying = true;
		if (skillNameLabel != null)
		{
			skillNameLabel.text = skillName;
		}
		gameObject.SetActive(true);
	}

	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer < ShowTime)
		{
			return;
		}
		isPlaying = false;
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
