/*
 * Fills a weapon evolution result panel with the evolved weapon's stats and relays OnButton calls
 * to a caller-supplied action. Assigning m_WeaponAfter stores the weapon and at once rewrites the
 * labels and sprites through ViewParam.UpdateView, so the view fields must be wired before the
 * property is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_WeaponEvolutionResult : MonoBehaviour
{
	[Serializable]
	public class ViewParam
	{
		public UILabel m_LabelName;
		public UILabel m_LabelLevel;
		public UILabel m_LabelAtk;
		public UILabel m_LabelDef;
		public UILabel m_LabelHit;
		public UILabel m_LabelAgi;
		public UILabel m_LabelElmName;
		public UILabel m_LabelElm;
		public UISprite m_SpriteElm;
		public UISprite m_SpriteBad;
		public UILabel m_LabelBadName;
		public UILabel m_LabelBad;
		public List<UISprite> m_SpritesRarity;

		public void UpdateView(WeaponModel.Param weapon)
		{
			m_LabelName.text = weapon.name;
			// The label is the level message, a space, then current over maximum level: level 12
			// of 50 gives the message followed by " 12/50".
			m_LabelLevel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + " " + weapon.level.ToString() + "/" + weapon.levelMax.ToString();
			m_LabelAtk.text = weapon.atk.ToString();
			m_LabelDef.text = weapon.def.ToString();
			m_LabelHit.text = weapon.hit.ToString();
			m_LabelAgi.text = weapon.agi.ToString();
			m_LabelElm.text = weapon.elem.ToString();
			m_LabelBad.text = weapon.stat.ToString();
			// Both branches below overwrite the values written to m_LabelElm and m_LabelBad above,
			// so only the branch results are shown.
			if (weapon.HasElementDamage())
			{
				m_LabelElm.text = weapon.elemAtk.ToString("#,0");
				m_LabelElmName.text = weapon.GetElementName();
				m_SpriteElm.gameObject.SetActive(value: true);
			}
			else
			{
				m_LabelElm.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
				m_LabelElmName.text = string.Empty;
				m_LabelElmName.gameObject.SetActive(value: false);
				m_SpriteElm.gameObject.SetActive(value: false);
			}
			if (weapon.HasBadStatus())
			{
				m_LabelBad.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weapon.statLv.ToString();
				m_LabelBadName.text = weapon.GetBadStatusName();
				m_LabelBadName.gameObject.SetActive(value: true);
				m_SpriteBad.gameObject.SetActive(value: true);
			}
			else
			{
				m_LabelBad.text = weapon.GetBadStatusName();
				m_LabelBadName.text = string.Empty;
				m_LabelBadName.gameObject.SetActive(value: false);
				m_SpriteBad.gameObject.SetActive(value: false);
			}
			for (int i = 0; i < m_SpritesRarity.Count; i++)
			{
				// Every star gets the same sprite name, and rarity only decides how many are
				// visible: rarity 3 with five sprites shows indices 0 to 2 and hides 3 and 4.
				m_SpritesRarity[i].spriteName = weapon.GetRarityStarSpriteName(false);
				m_SpritesRarity[i].gameObject.SetActive(i < weapon.rarity);
			}
		}
	}

	[SerializeField]
	private ViewParam m_ViewParam;

	private WeaponModel.Param _m_WeaponAfter;

	public Action m_OnButton;

	public WeaponModel.Param m_WeaponAfter
	{
		get
		{
			return _m_WeaponAfter;
		}
		set
		{
			// Setting the property is what refreshes the view, so assigning the backing field
			// alone would leave the labels unchanged.
			_m_WeaponAfter = value;
			m_ViewParam.UpdateView(_m_WeaponAfter);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton();
		}
	}
}
