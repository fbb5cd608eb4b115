/*
 * Updates a skill button's icon and overlays from skill data. Awake fetches UIButton and UISprite
 * from the same object. Setup looks up the skill's category in ActionSkillTable and touches the
 * sprite or the SP icon only when the value differs from the cached one.
 */
using UnityEngine;
using System;
using Battle;

[Serializable]
public class UI_SkillButton : MonoBehaviour
{
	private UIButton button;
	private UISprite sprite;
	[SerializeField] private GameObject notEnoughSpIcon;
	[SerializeField] private GameObject notAvailableSkill;

	/// <summary>
	/// Because of these initial values, a first Setup with a NonAlert skill leaves the sprite as
	/// is, and the SP icon is not touched until hasSp is false.
	/// </summary>
	private Refer.ActionSkillCategory m_Category = Refer.ActionSkillCategory.NonAlert;
	private int m_SlotNo = -1;
	private bool m_hasSp = true;

	public GameObject NotEnoughSpIcon {
		get { return notEnoughSpIcon; }
	}

	public GameObject NotAvailableSkill {
		get { return notAvailableSkill; }
	}

	private void Awake()
	{
		button = GetComponent<UIButton>();
		sprite = GetComponent<UISprite>();
	}

	public void SetUnlockSkill(bool isUnlock) {
		notAvailableSkill.SetActive(!isUnlock);
	}
	
	public void Setup(int skId, int slotNo, bool hasSp)
	{
		// skId must be a valid key in ActionSkillTable.Datas; the slot number is only stored.
		var category = ActionSkillTable.Datas[skId].category;
		if (category != m_Category)
		{
			this.SetupSkillCategoryIcon(category);
			m_Category = category;
		}
		if (slotNo != m_SlotNo)
		{
			m_SlotNo = slotNo;
		}
		if (hasSp != m_hasSp)
		{
			notEnoughSpIcon.SetActive(!hasSp);
			m_hasSp = hasSp;
		}
	}
	
	/// <summary>
	/// Categories not listed, including NonAlert, keep the current sprite name.
	/// </summary>
	private void SetupSkillCategoryIcon(Refer.ActionSkillCategory category)
	{
		switch (category)
		{
			case Refer.ActionSkillCategory.NearAttack:
				sprite.spriteName = "btn_skill_nearattack"; break;
			case Refer.ActionSkillCategory.FarAttack:
				sprite.spriteName = "btn_skill_farattack"; break;
			case Refer.ActionSkillCategory.Reinforcement:
				sprite.spriteName = "btn_skill_reinforcement"; break;
			case Refer.ActionSkillCategory.Heal:
				sprite.spriteName = "btn_skill_heal"; break;
		}
	}
}
