using UnityEngine;
using System;

/// <summary>
/// 仲間加入ロゴ: the card that joined the party, with the logo's animation; onComplete when the
/// animation has played (a tap skips it).
/// </summary>
public class LogoPartyJoin : MonoBehaviour
{
	[SerializeField] private Logo m_Logo;
	[SerializeField] private UILabel m_LabelName;

	public CardModel.Param card;
	public Action onComplete;

	void Start()
	{
		m_LabelName.text = card.name;
		Animation anim = m_Logo.targetAnimation;
		if (anim != null && anim.clip != null)
		{
			anim.Play(anim.clip.name);
		}
	}

	void Update()
	{
		Animation anim = m_Logo.targetAnimation;
		if (anim == null || !anim.isPlaying)
		{
			Complete();
		}
	}

	void OnClick()
	{
		Complete();
	}

	private void Complete()
	{
		Action action = onComplete;
		onComplete = null;
		Destroy(gameObject);
		if (action != null)
		{
			action();
		}
	}
}
