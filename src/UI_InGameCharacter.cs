/*
 * Drives one character's HUD slot each frame from the attached Player. It sets the HP and SP gauge
 * fills, pulses the HP background below 20% HP, greys the icon and frame on death, and tints the
 * SP gauge when SP is below the cheapest action skill cost. AttachPlayer sets the player that
 * Update reads, and Update does nothing while none is attached. Start caches the face icon's
 * UIButton, which Update recolours, so Start must run before the first update that has a player.
 * Subclasses call base.Update and then read hpRateEnd and spRate.
 */
using UnityEngine;

public class UI_InGameCharacter : MonoBehaviour {

	public UI_FaceIcon icon;

    //HPBar
    public UISprite hpGauge1, hpspFrame, hpBG;
	public UISprite hpMove;
    //SPBar
    public UISprite spGauge1, spBG;
    public UISprite spNeed;

    public UISprite weaponIcon;
    /// <summary>
    /// Mid grey (0.5 per channel, full alpha) used for the icon, button and frame once HP reaches
    /// zero.
    /// </summary>
    private readonly Color deadColor = new Color(128/255f, 128/255f, 128/255f);

	protected Player player;

	public Player Player {
		get { return player; }
	}

	protected UIButton btn;

	/// <summary>
	/// Latest HP ratio from Update, kept so subclasses can ease secondary gauges toward it.
	/// </summary>
	protected float hpRateEnd = 1f;

	protected float spRate = 1f;

	void Awake() {
	}


	protected virtual void Start() {
		btn = icon.chara.gameObject.GetComponent<UIButton>();
	}

	public void AttachPlayer(Player player) {

		this.player = player;

		if(player == null) return;

		if(player.EquipWeapon == null) return;
	}

    /// <summary>
    /// Maps a weapon type to its sprite; a type with no case leaves the current sprite unchanged.
    /// </summary>
    public void SetIconBases(Refer.WeaponType weaponType)
    {
        switch (weaponType)
        {
            case Refer.WeaponType.Sword: weaponIcon.spriteName = "elm_swd"; break;
            case Refer.WeaponType.Glove: weaponIcon.spriteName = "elm_glv"; break;
            case Refer.WeaponType.Axe: weaponIcon.spriteName = "elm_axe"; break;
            case Refer.WeaponType.Spear: weaponIcon.spriteName = "elm_lnc"; break;
            case Refer.WeaponType.Bow: weaponIcon.spriteName = "elm_bow"; break;
            case Refer.WeaponType.Rod: weaponIcon.spriteName = "elm_rod"; break;
            case Refer.WeaponType.DoubleSword: weaponIcon.spriteName = "elm_wswd"; break;
            case Refer.WeaponType.RiderLance: weaponIcon.spriteName = "elm_rider"; break;
        }
    }

    protected virtual void Update() {

        if(player == null) return;

        // Example: Hp 30 of MaxHp 150 gives 0.2, which already counts as a pinch below.
        hpRateEnd = (float)player.Hp / (float)player.MaxHp;
        this.hpGauge1.fillAmount = hpRateEnd;

        if (hpRateEnd <= 0.2f) {
            // The tween is added only when none exists, so a long pinch keeps a single looping
            // TweenColor instead of adding one per frame.
            if (hpBG.GetComponent<TweenColor>() == null) {
                var tween = hpBG.gameObject.AddComponent<TweenColor>();
                tween.from = UI_InGame.hpBGColor;
                tween.to = UI_InGame.hpBGPinchColor;
                tween.style = UITweener.Style.PingPong;
                tween.duration = 0.5f;
            }
        } else {
            //もしTweenをつけていたら停止する。
            StopColorLoop(hpBG, UI_InGame.hpBGColor);
        }

        // The int casts drop any fractional part of Sp and MaxSp before the ratio is taken.
        spRate = (float)(int)player.Sp / (float)(int)player.MaxSp;
        this.spGauge1.fillAmount = spRate;

        // 死亡したらHP・SPゲージ、背景、キャラアイコンと枠のカラーを変更
        if (player.Hp <= 0) {
            // The pinch pulse is removed so a dead slot shows the plain background colour.
            StopColorLoop(hpBG, UI_InGame.hpBGColor);
            icon.chara.color = deadColor;
            btn.defaultColor = deadColor;
            btn.hover = deadColor;
            hpspFrame.color = deadColor;
        } else {
            icon.chara.color = player.StatusColor;
            btn.defaultColor = player.StatusColor;
            btn.hover = Color.white;
            hpspFrame.color = Color.white;
        }

        //SPが不足しているかどうかの判定
        int minSp = player.GetMinNeedSPForActionSkill();

        // A minimum of zero or less means no action skill needs SP, so the gauge keeps its normal
        // colour.
        if(minSp>0)
        {
            if(player.Sp < minSp) {
                spGauge1.color = UI_InGame.spGaugeInvalidColor;
            }
            else {
                spGauge1.color = UI_InGame.spGaugeColor;
            }
            
        }
        else spGauge1.color = UI_InGame.spGaugeColor;
    }

    /// <summary>
    /// The colour is reset only when a tween was found, so frames without a pulse leave the sprite
    /// colour alone.
    /// </summary>
    private void StopColorLoop(UISprite sp, Color col) {
        if (sp.GetComponent<TweenColor>() != null) {
            Destroy(sp.GetComponent<TweenColor>());
            sp.color = col;
        }
    }
}
