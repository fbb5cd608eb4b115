/*
 * Writes a featured card's maximum HP, SP, attack, defence, hit and agility into labels, skipping
 * any label left unassigned, while Close hides the whole window.
 */
using UnityEngine;

public class UI_GachaCharaParameterWindow : MonoBehaviour {

    [SerializeField]
    private GameObject root;

	[SerializeField]
	private UILabel hp;
	[SerializeField]
	private UILabel sp;
	[SerializeField]
	private UILabel atk;
	[SerializeField]
	private UILabel def;
	[SerializeField]
	private UILabel hit;
	[SerializeField]
	private UILabel agi;

	public void Setup( GachaMaster.CardAd card){
		if (hp != null) {
			hp.text = card.maxHp.ToString();
		}
		if (sp != null) {
			sp.text = card.maxSp.ToString();
		}
		if (atk != null) {
			atk.text = card.maxAtk.ToString();
		}
		if (def != null) {
			def.text = card.maxDef.ToString();
		}
		if (hit != null) {
			hit.text = card.maxHit.ToString();
		}
		if (agi != null) {
			agi.text = card.maxAgi.ToString();
		}
	}

	public void Close(){
        this.gameObject.SetActive(false);
    }

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
