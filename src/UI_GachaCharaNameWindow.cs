/*
 * Shows a featured card's name, rarity stars and weapon icon, then animates the icon in with a
 * fade and a shrink.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaCharaNameWindow : MonoBehaviour {
	[SerializeField]
	private List<UISprite> stars = new List<UISprite>();
	[SerializeField]
	private UILabel preName;
	[SerializeField]
	private UILabel labelName;
	[SerializeField]
	private UISprite weapon;
	[SerializeField]
	private UISprite bg;
	[SerializeField]
	public float rightX;
	[SerializeField]
	public float leftX;

	public UIPanel panel;

	// Use this for initialization
	public void Setup( GachaMaster.CardAd card){
		gameObject.SetActive( true );
		this.preName.text = card.preName;
		this.labelName.text = card.name;

		// Stars below the rarity count are shown, and each uses the sprite for that rarity; for
		// example rar 4 shows the first four stars, each named icn_raritystar_04.
		this.stars.Select((v, i) => new { v, i }).ToList().ForEach((a) => {
			a.v.gameObject.SetActive(a.i < card.rar);
			a.v.spriteName = string.Format("icn_raritystar_{0:D2}", card.rar);
		});

		// The weapon type is the sixth digit from the right of the card id; id 1234567 gives
		// 1234567/100000 = 12 and 12 % 10 = 2. A type with no case keeps the previous sprite.
		var wepon = (Refer.WeaponType)((card.cId / 100000) % 10);
		switch (wepon) {
		case Refer.WeaponType.Sword:
			this.weapon.spriteName = "elm_swd";
			break;
		case Refer.WeaponType.Glove:
			this.weapon.spriteName = "elm_glv";
			break;
		case Refer.WeaponType.Spear:
			this.weapon.spriteName = "elm_lnc";
			break;
		case Refer.WeaponType.Axe:
			this.weapon.spriteName = "elm_axe";
			break;
		case Refer.WeaponType.Bow:
			this.weapon.spriteName = "elm_bow";
			break;
		case Refer.WeaponType.Rod:
			this.weapon.spriteName = "elm_rod";
			break;
		case Refer.WeaponType.DoubleSword:
			this.weapon.spriteName = "elm_wswd";
			break;
		case Refer.WeaponType.RiderLance:
			this.weapon.spriteName = "elm_ride";
			break;
		}

		TweenColor tween;
		tween = this.weapon.gameObject.GetComponent<TweenColor>();
		if (tween != null) {
			GameObject.Destroy (tween);
		}

		tween = this.weapon.gameObject.AddComponent<TweenColor>();
		tween.from = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		tween.to = Color.white;
		tween.duration = 0.3f;

		// The icon starts four times larger and shrinks to normal size over 0.3 seconds with
		// ease-in, the same length as the fade-in.
		this.weapon.transform.localScale = Vector3.one * 4.0f;
		iTween.ScaleTo (weapon.gameObject, iTween.Hash ("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad));
	}

	public void Close(){
		gameObject.SetActive (false);
	}
	void Start () {
	}
	void Update () {
	}
}
