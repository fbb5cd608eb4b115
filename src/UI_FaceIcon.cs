/*
 * Fills in a character icon from card data: the portrait texture, a masked frame, wing visibility,
 * a pulsing glow for high rarity, an elite frame sprite and a background chosen by weapon type.
 * Setup must run before the frame mask is used, because the first call gives the frame its own
 * copy of frameMaterial. The other setters can be called independently.
 */
using UnityEngine;

public class UI_FaceIcon : MonoBehaviour
	{
	public UISprite bg;
	public UITexture kiraBG;
	public UITexture frame;
	public UISprite eliteFrame;
	public UITexture chara;
	public UISprite wingObj;
	public Material frameMaterial;
	[HideInInspector]
	public Texture2D charaTex;
	[HideInInspector]
	public Texture2D maskTex;

	/// <summary>
	/// Cleared by the first Setup whether or not a material was cloned, so the cloning is attempted
	/// once per icon.
	/// </summary>
	private bool isFirstSetup = true;


	public void Setup(Texture2D chara, Texture2D mask, int cardId = 1)
		{
		
		charaTex = chara;
		maskTex = mask;

		if (isFirstSetup)
			{

			if (frameMaterial != null)
				{
				// The frame gets its own copy of the shared material, so setting this icon's mask
				// texture leaves other icons using frameMaterial unaffected.
				frame.material = Instantiate(frameMaterial) as Material;
				}
			isFirstSetup = false;

			}


		// The parameter named chara hides the field, so this.chara is needed to reach the
		// UITexture.
		this.chara.mainTexture = chara;
		frame.material.SetTexture("_MaskTex", mask);


		}
	

	public void SetEvol(int evolNum)
	{
		if (wingObj != null) {
			wingObj.gameObject.SetActive(evolNum > 0);
		}
	}

	public void SetRare(int rare)
	{

		// Rarity 5 and above turns the glow on. The TweenAlpha is added once and reused,
		// ping-ponging alpha between 0 and 0.5 every 0.5 s.
		bool rareFlag = (rare >= 5);
		if (kiraBG != null) {
			kiraBG.gameObject.SetActive(rareFlag);
			if (rareFlag) {
				TweenAlpha tweenAlpha = kiraBG.GetComponent<TweenAlpha>();
				if (tweenAlpha == null) {
					tweenAlpha = kiraBG.gameObject.AddComponent<TweenAlpha>();
				}
				tweenAlpha.from = 0;
				tweenAlpha.to = 0.5f;
				tweenAlpha.duration = 0.5f;
				tweenAlpha.style = UITweener.Style.PingPong;
			
			}
		}
	}

	public void SetElite(int rank)
	{
		if (eliteFrame != null) {
			eliteFrame.enabled = true;

			// Ranks 1 to 4 choose copper, silver, gold and diamond frames; any other rank hides
			// the frame.
			switch (rank) {
			case 1:
				eliteFrame.spriteName = "icn_frame_copper";
				break;
			case 2:
				eliteFrame.spriteName = "icn_frame_silver";
				break;
			case 3:
				eliteFrame.spriteName = "icn_frame_gold";
				break;
			case 4:
				eliteFrame.spriteName = "icn_frame_diamond";
				break;
			default:
				eliteFrame.enabled = false;
				break;
			}
		}
	}

	public void SetBG(Refer.WeaponType weapon) {
		// A weapon type not listed here leaves the current background sprite unchanged.
		switch(weapon) {
		case Refer.WeaponType.Axe:
			bg.spriteName = "icn_bg_axe";
			break;
		case Refer.WeaponType.Bow:
			bg.spriteName = "icn_bg_bow";
			break;
		case Refer.WeaponType.Glove:
			bg.spriteName = "icn_bg_glv";
			break;
		case Refer.WeaponType.Rod:
			bg.spriteName = "icn_bg_rod";
			break;
		case Refer.WeaponType.Spear:
			bg.spriteName = "icn_bg_lnc";
			break;
		case Refer.WeaponType.Sword:
			bg.spriteName = "icn_bg_swd";
			break;
		case Refer.WeaponType.DoubleSword:
			bg.spriteName = "icn_bg_wswd";
			break;
		case Refer.WeaponType.RiderLance:
			bg.spriteName = "icn_bg_ride";
			break;
		}
	}

	public virtual void SetCharaColor(Color color)
	{
		if (chara != null) {
			chara.color = color;
		}
	}

	public void UnloadResource() {
	}
}
