/*
 * Extends the character HUD slot for the helper ally. It shows the partner's name and eases a
 * second pair of HP and SP gauges toward the ratios the base class computes. The icon's button
 * components are enabled only while the helper is dead or an enemy puppet. In two-player coop
 * Start takes the buddy's user name; otherwise it takes the helper's masked name, or an empty
 * string when there is no helper info. SetupPosition lays the slot out for the left or right side
 * of the screen.
 */
using UnityEngine;

public class UI_InGameHelper : UI_InGameCharacter {

    [SerializeField]
    private UILabel nameLabel;

    private UIButtonMessage btnMsg;
    private UIButtonScale btnScale;

    /// <summary>
    /// Trailing gauges that lag behind the base gauges to show recent change.
    /// </summary>
    public UISprite hpGauge2,  spGauge2;

    //配置の異なるものをグルーピングする
    [SerializeField]
    private GameObject iconRoot;
    //武器アイコンも場所を変える
    [SerializeField]
    private GameObject weaponIconRoot;

	protected override void Start() {
		base.Start();

        if (Singleton<CoopManager>.I.IsCoop2p) {
            // 2pならマルチプレイで一緒に行くプレイヤー名
            nameLabel.text = Singleton<CoopManager>.I.buddySlot.clientInfo.userName;
        } else {
            // フレンド協力プレイならフレンドプレイヤー名
            nameLabel.text = Singleton<GlobalDataManager>.I.m_HelperInfo == null ? string.Empty : Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName();
        }

		btnMsg = icon.chara.gameObject.GetComponent<UIButtonMessage>();
		btnScale = icon.chara.gameObject.GetComponent<UIButtonScale>();
    }

    protected override void Update() {

        base.Update();

        // Lerp with the frame delta as the factor covers that fraction of the remaining gap each
        // frame. For example, fill 1.0, target 0.5 and delta 0.016 give 0.992. This runs before
        // the null check, so the gauges keep easing toward the last ratios.
        hpGauge2.fillAmount = Mathf.Lerp(hpGauge2.fillAmount, hpRateEnd, Singleton<TimeManager>.I.DeltaTime3D);
        spGauge2.fillAmount = Mathf.Lerp(spGauge2.fillAmount, spRate, Singleton<TimeManager>.I.DeltaTime3D);

		if(player == null) return;

		// Clicks on the helper icon are accepted only in these states; otherwise the button,
		// message and scale components are all switched off.
		if(player.IsDead() || player.IsEnemyPuppet) {
			btn.enabled = true;
			btnMsg.enabled = true;
			btnScale.enabled = true;
		} else {
			btn.enabled = false;
			btnMsg.enabled = false;
			btnScale.enabled = false;
		}
	}

    public void SetupPosition(bool isLeft)
    {
        if (isLeft)
        {
            // Both branches set every moved element, so the slot can switch sides in either
            // direction.
            this.transform.localPosition = new Vector3(333.7f, 266.2892f, 0);
            hpspFrame.transform.localScale = Vector3.one;
            hpspFrame.transform.localPosition = new Vector3(75.76892f, -92, 0);
            // A 180 degree turn about Y mirrors the frame for the left layout; the right layout
            // resets it to identity.
            hpspFrame.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
            iconRoot .transform.localPosition=new Vector3(177.366f,-93.93314f,0);
            weaponIconRoot.transform.localPosition=new Vector3(148.1922f,-119.5411f,0);
            nameLabel.transform.localPosition = new Vector3(57, -79, 0);
            //ゲージ部分も移動
            hpBG.transform.localPosition = new Vector3(-25, -104.6974f, 0);
            spBG.transform.localPosition = new Vector3(-25, -117, 0);
        }
        else
        {
            this.transform.localPosition = new Vector3(-333.7f, 266.2892f, 0);
            hpspFrame.transform.localScale = Vector3.one;
            hpspFrame.transform.localPosition = new Vector3(-75.76892f, -92, 0);
            hpspFrame.transform.localRotation = Quaternion.identity;
            iconRoot.transform.localPosition=new Vector3(-177.366f,-93.93314f,0);
            weaponIconRoot.transform.localPosition=new Vector3(-209.24f,-119.5411f,0);
            nameLabel.transform.localPosition = new Vector3(-57, -79, 0);
            //ゲージ部分も移動
            hpBG.transform.localPosition = new Vector3(-140.79f, -104.6974f, 0);
            spBG.transform.localPosition = new Vector3(-140.79f, -117, 0);
        }
    }

}
