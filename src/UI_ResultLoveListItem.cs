using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One of the result's four friendship (love) slots: a card's picture, name and friendship level
/// before and after the quest, or an empty slot. Open shows the level change for a moment and
/// then calls back; Skip ends that at once.
/// </summary>
public class UI_ResultLoveListItem : MonoBehaviour
{
	[SerializeField] private GameObject m_CardRoot;
	[SerializeField] private GameObject m_Nobody;
	[SerializeField] private UITexture m_TextureChara;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelLoveLevel;
	[SerializeField] private UISlider m_SliderLove;
	[SerializeField] private GameObject m_LevelUp;

	//!< Seconds the level change is shown.
	private const float ShowTime = 1.0f;

	public CardModel.Param m_Card;
	public QuestCompleteModel.UserCard m_UserCard;

	private Action m_OnComplete;

	public void SetupCard(CardModel.Param card, QuestCompleteModel.UserCard userCard, Texture2D image)
	{
		m_Card = card;
		m_UserCard = userCard;
		m_CardRoot.SetActive(true);
		m_Nobody.SetActive(false);
		m_LevelUp.SetActive(false);
		m_TextureChara.mainTexture = image;
		m_LabelName.text = card.name;
		ShowLove(userCard.before);
	}

	public void SetupNobody()
	{
		m_Card = null;
		m_UserCard = null;
		m_CardRoot.SetActive(false);
		m_Nobody.SetActive(true);
	}

	public bool IsSetCard()
	{
		return m_UserCard != null;
	}

	public void Open(Action onComplete)
	{
		m_OnComplete = onComplete;
		StartCoroutine(Show());
	}

	private IEnumerator Show()
	{
		ShowLove(m_UserCard.after);
		m_LevelUp.SetActive(m_UserCard.after.loveLevel > m_UserCard.before.loveLevel);
		yield return new WaitForSeconds(ShowTime);
		Complete();
	}

	public void Skip()
	{
		if (m_OnComplete != null)
		{
			StopAllCoroutines();
			ShowLove(m_UserCard.after);
			Complete();
		}
	}

	private void Complete()
	{
		Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void ShowLove(QuestCompleteModel.UserCard.Info info)
	{
		m_LabelLoveLevel.text = info.loveLevel.ToString();
		// The gauge runs from the love needed for this level to that of the next.
		int range = info.loveNext - info.lovePrev;
		m_SliderLove.value = range > 0 ? Mathf.Clamp01((float)(info.love - info.lovePrev) / range) : 1f;
	}
}
