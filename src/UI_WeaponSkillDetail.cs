/*
 * Shows a weapon's four skill slots in a column of detail items, spaced evenly within a fixed
 * height. Open stores the weapon, the optional unit, the no-detail flag and the close callback,
 * then Setup runs three steps in order. It resets all items, builds the skill list from the
 * weapon's slots, and then fills and lays out the items. Close and ForceClose only invoke the
 * stored callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponSkillDetail : MonoBehaviour
{
	public class Skill
	{
		public int Type;

		public int Id;

		public string Name;

		public string Desc;

		public int Sp;

		public bool IsSpReduction;
	}

	[SerializeField]
	private UISprite m_SpriteBG;

	private List<Skill> m_Skills = new List<Skill>();

	[SerializeField]
	private List<UI_WeaponSkillDetailItem> m_SKillDetailItems = new List<UI_WeaponSkillDetailItem>();

	private WeaponModel.Param m_Weapon;

	private UnitModel.Param m_Unit;

	private System.Action m_OnClose;

	private bool m_ForceNoDetailFlag;

	public void Open(WeaponModel.Param weapon, UnitModel.Param unit = null, bool forceNoDetail = false, System.Action onComplete = null)
	{
		m_Unit = unit;
		m_Weapon = weapon;
		m_OnClose = onComplete;
		m_ForceNoDetailFlag = forceNoDetail;
		Setup();
	}

	private void Setup()
	{
		InitSkillDetailItems();
		SetupSkills();
		SetupSkillDetailItems();
	}

	private void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	public void ForceClose()
	{
		Close();
	}

	/// <summary>
	/// Clears and hides every item, so slots the current weapon doesn't fill stay hidden; null
	/// entries are skipped.
	/// </summary>
	private void InitSkillDetailItems()
	{
		using (List<UI_WeaponSkillDetailItem>.Enumerator enumerator = m_SKillDetailItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_WeaponSkillDetailItem current = enumerator.Current;
				if (current != null)
				{
					current.Setup(null, false);
					current.gameObject.SetActive(value: false);
				}
			}
		}
	}

	private void SetupSkillDetailItems()
	{
		foreach (tk<Skill, int> item in m_Skills.Select((Skill v, int i) => new tk<Skill, int>(v, i)))
		{
			// Skills beyond the number of detail items are dropped.
			if (m_SKillDetailItems.Count <= item.i)
			{
				continue;
			}
			UI_WeaponSkillDetailItem detailItem = m_SKillDetailItems[item.i];
			if (detailItem != null)
			{
				detailItem.gameObject.SetActive(value: true);
				detailItem.Setup(item.v, m_ForceNoDetailFlag);
			}
		}
		// Leftover height is split equally between the active items. For example, four items 60
		// high use 240, so the gap is (270 - 240) / 4 = 7 with integer division, placing the items
		// at 0, 67, 134 and 201 downward.
		int totalHeight = 270;
		int itemSpace = 0;
		int itemCount = 0;
		m_SKillDetailItems.ForEach(delegate(UI_WeaponSkillDetailItem x)
		{
			if (x != null && x.gameObject.activeSelf)
			{
				itemSpace += x.ItemHeight;
				itemCount++;
			}
		});
		int itemGap = (totalHeight - itemSpace) / itemCount;
		int posY = 0;
		using (List<UI_WeaponSkillDetailItem>.Enumerator enumerator = m_SKillDetailItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_WeaponSkillDetailItem current = enumerator.Current;
				if (current != null && current.gameObject.activeSelf)
				{
					current.transform.localPosition = Vector3.down * posY;
					posY += current.ItemHeight + itemGap;
				}
			}
		}
	}

	/// <summary>
	/// When a unit was given, each skill's SP cost goes through the unit's passive-skill
	/// adjustment; otherwise the weapon's raw SP is used. Without a unit the reduction flag is
	/// false.
	/// </summary>
	private void SetupSkills()
	{
		if (m_Skills == null)
		{
			m_Skills = new List<Skill>();
		}
		m_Skills.Clear();
		Skill skill1 = new Skill
		{
			IsSpReduction = ((m_Unit != null) ? m_Unit.SkillIsSpCostResuction : false),
			Type = m_Weapon.wsType1,
			Id = m_Weapon.wsId1,
			Name = m_Weapon.wsName1,
			Desc = m_Weapon.wsDesc1,
			Sp = ((m_Unit != null) ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp1) : m_Weapon.wsSp1)
		};
		m_Skills.Add(skill1);
		Skill skill2 = new Skill
		{
			IsSpReduction = ((m_Unit != null) ? m_Unit.SkillIsSpCostResuction : false),
			Type = m_Weapon.wsType2,
			Id = m_Weapon.wsId2,
			Name = m_Weapon.wsName2,
			Desc = m_Weapon.wsDesc2,
			Sp = ((m_Unit != null) ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp2) : m_Weapon.wsSp2)
		};
		m_Skills.Add(skill2);
		Skill skill3 = new Skill
		{
			IsSpReduction = ((m_Unit != null) ? m_Unit.SkillIsSpCostResuction : false),
			Type = m_Weapon.wsType3,
			Id = (int)m_Weapon.wsId3,
			Name = m_Weapon.wsName3,
			Desc = m_Weapon.wsDesc3,
			Sp = ((m_Unit != null) ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp3) : m_Weapon.wsSp3)
		};
		m_Skills.Add(skill3);
		Skill skill4 = new Skill
		{
			IsSpReduction = ((m_Unit != null) ? m_Unit.SkillIsSpCostResuction : false),
			Type = m_Weapon.wsType4,
			Id = (int)m_Weapon.wsId4,
			Name = m_Weapon.wsName4,
			Desc = m_Weapon.wsDesc4,
			Sp = ((m_Unit != null) ? m_Unit.GetSPCostWithPassiveSkill(m_Weapon.wsSp4) : m_Weapon.wsSp4)
		};
		m_Skills.Add(skill4);
	}

	/// <summary>
	/// Any button routed here closes the detail through the stored callback.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		Close();
	}
}
