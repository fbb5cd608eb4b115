/*
 * Shows a single area icon on the world map and routes taps on it back to the world screen.
 * UI_World calls OpenImmediate to bind the area data, the textures and the two click callbacks.
 * UpdateView then sets the button state, the New, Cleared or Complete badge and the crown
 * percentages from the area status, and it runs again whenever the object is re-enabled.
 */
using System;
using UnityEngine;
using App.Network;

public class UI_WorldArea : MonoBehaviour
{
	[SerializeField]
	private UITexture m_TextureArea;
	[SerializeField]
	private UITexture m_TextureName;
	[SerializeField]
	private UISprite m_SpriteNew;
	[SerializeField]
	private GameObject m_ObjClearStatus;
	[SerializeField]
	private UISprite m_spriteNormalCrown;
	[SerializeField]
	private UISprite m_spriteNormalCrownShine;
	[SerializeField]
	private UILabel m_labelNormalClear;
	[SerializeField]
	private UISprite m_spriteHardCrown;
	[SerializeField]
	private UISprite m_spriteHardCrownShine;
	[SerializeField]
	private UILabel m_labelHardClear;

	public AreaModel.Param m_Area;
	private Action<UI_WorldArea> m_OnClick;
	private Action<UI_WorldArea> m_OnClickReward;

	/// <summary>
	/// Clearing the references and then unloading unused assets lets the textures this icon held be
	/// freed.
	/// </summary>
	private void OnDestroy()
	{
		CleanUpAssets();
		Resources.UnloadUnusedAssets();
	}

	public void CleanUpAssets()
	{
		// The badge animation is stopped before references are dropped, so the looping tween does
		// not keep running.
		iTween.Stop(m_SpriteNew.gameObject);
		m_Area = null;
		m_OnClick = null;
		m_OnClickReward = null;
		m_TextureArea.mainTexture = null;
		m_TextureName.mainTexture = null;
	}

	/// <summary>
	/// Running UpdateView again here refreshes the badge and restarts the New animation when an
	/// icon hidden by the spawn sequence is shown again.
	/// </summary>
	private void OnEnable()
	{
		UpdateView();
	}

	public void OpenImmediate(AreaModel.Param area, Texture textureArea, Texture textureName, Action<UI_WorldArea> onClick, Action<UI_WorldArea> onClickReward)
	{
		m_Area = area;
		m_OnClick = onClick;
		m_OnClickReward = onClickReward;
		m_TextureArea.mainTexture = textureArea;
		m_TextureName.mainTexture = textureName;
		UpdateView();
	}

	private void UpdateView()
	{
		bool on = (m_Area.AreaStatus != AreaModel.Param.Status.Lock);
		bool bNew = (m_Area.AreaStatus == AreaModel.Param.Status.New);
		bool bClear = (m_Area.AreaStatus == AreaModel.Param.Status.Cleared);
		// Complete requires Cleared together with both percentages at 100 or more. For example,
		// normal 100 and hard 80 gives the txt_cleared badge, and 100 and 100 gives txt_complete.
		bool bComplete = (bClear && (100 <= m_Area.normalPercent && 100 <= m_Area.hardPercent));

		{
			UIButton btn = m_TextureArea.GetComponent<UIButton>();
			// The collider is switched along with the button, so a locked area ignores taps
			// entirely.
			btn.collider.enabled = btn.isEnabled = on;
		}
		m_TextureName.gameObject.SetActive(on);
		m_SpriteNew.gameObject.SetActive(bNew || bClear);
		m_SpriteNew.spriteName = !bNew ? (!bComplete ? @"txt_cleared" : @"txt_complete") : @"txt_new";
		m_SpriteNew.MakePixelPerfect();
		if (bNew)
		{
			NewAnimation(m_SpriteNew.gameObject, 1f);
		}

		if (bClear)
		{
			m_ObjClearStatus.SetActive(true);
			m_spriteNormalCrownShine.gameObject.SetActive(100 <= m_Area.normalPercent);
			m_labelNormalClear.text = m_Area.normalPercent + "%";
			m_spriteHardCrownShine.gameObject.SetActive(100 <= m_Area.hardPercent);
			m_labelHardClear.text = m_Area.hardPercent + "%";
		}
		else
		{
			m_ObjClearStatus.SetActive(false);
		}
	}
	
	/// <summary>
	/// Snaps the object to a squashed scale after delay, springs it back to normal scale over 0.75
	/// s, then calls itself with a 1.75 s delay, looping until stopped. Naming the tweens lets
	/// StopByName cancel a running loop before a new one starts.
	/// </summary>
	public void NewAnimation(GameObject obj, float delay)
	{
		iTween.StopByName(obj, "NewAnimation");

		Vector3 startScale = new Vector3(1.25f, 0.5f, 1f);
		Action complete = () => 
		{
			Action complete2 = () => 
			{
				NewAnimation(obj, 1.75f);
			};
			obj.transform.localScale = startScale;
			iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", Vector3.one, "islocal", true, "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", complete2));
		};
		iTween.ScaleTo(obj, iTween.Hash("name", "NewAnimation", "scale", startScale, "islocal", true, "time", 0.01f, "delay", delay, "oncomplete", complete));
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		// Taps on the clear status object open rewards; a tap on any other object counts as an
		// area tap.
		case "ClearStatus":
			if (m_OnClickReward != null)
			{
				m_OnClickReward(this);
			}
			break;

		default:
			if (m_OnClick != null)
			{
				m_OnClick(this);
			}
			break;
		}
	}

	/// <summary>
	/// Unlike UpdateView, this changes only the button's enabled state and leaves its collider as
	/// it is.
	/// </summary>
	public void ChangeButtonState(bool state)
	{
		UIButton btn = m_TextureArea.GetComponent<UIButton>();
		if (btn != null)
		{
			btn.isEnabled = state;
		}
	}
}
