/*
 * Shows the daily login bonus. Open writes the title, one line per login reward, and the campaign
 * comment followed by each campaign bonus name, then shows the panel. The OK button hands control
 * once to the callback stored by Open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 日替わりログインボーナス: today's login bonus rewards and campaign bonuses, one line each,
/// until the OK button; the callback given to Open then.
/// </summary>
public class UI_DailyBonus : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelTitle;
	[SerializeField] private UILabel m_LabelBonus;
	[SerializeField] private UILabel m_LabelCampaign;

	private Action m_OnComplete;

	public void Open(DailyBonusModel.Param bonus, Action onComplete)
	{
		m_OnComplete = onComplete;
		m_LabelTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DAILY_BONUS);
		List<string> lines = new List<string>();
		if (bonus.loginBonus != null)
		{
			foreach (LoginStampModel.LoginStampInfo info in bonus.loginBonus)
			{
				lines.Add(info.BonusType + " x" + info.Num);
			}
		}
		m_LabelBonus.text = string.Join("\n", lines.ToArray());
		// The same list is reused for the campaign label, so clearing it keeps the reward lines
		// out of that label.
		lines.Clear();
		if (bonus.campaignBonus != null)
		{
			lines.Add(bonus.campaignBonus.campaignComment);
			bonus.campaignBonus.getCampaignBonus.ForEach(b => lines.Add(b.name));
		}
		m_LabelCampaign.text = string.Join("\n", lines.ToArray());
		gameObject.SetActive(true);
	}

	void OnButtonOK()
	{
		// The callback is cleared before it runs, so a second OK press does nothing, and a
		// callback that calls Open again keeps its new callback.
		Action onComplete = m_OnComplete;
		m_OnComplete = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
