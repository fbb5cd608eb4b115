/*
 * Shows the character details beneath the preview: name, parameter and skill windows, a bust image
 * and the rendered model view. Setup fills every window from one featured card and starts in 3D
 * mode, while ChangeDispMode switches between a 3D layout, where the model draws over a dimmed
 * bust, and a 2D layout, where the bust draws on top. Each colour change destroys any TweenColor
 * already on the bust before adding a new one, so only one tween drives it.
 */
using UnityEngine;

public class UI_GachaCharaInformation : MonoBehaviour {

	[SerializeField]
	private UISprite bg;
	public GameObject button;
	public UIPanel panel;

	public UITexture bastup;
	public UITexture modelView;
	
	public UISprite modelBasePlate;

	public UI_GachaCharaNameWindow nameWindow;
	public UI_GachaCharaParameterWindow parameter;
	public UI_GachaCharaSkillWindow skill;

	[SerializeField] private float simpleHeight;
	[SerializeField] private float normalHeight;
	
	private bool isSimple = false;
	private bool is3D = true;

	public void Setup( GachaMaster.CardAd card ){
		this.nameWindow.panel = this.panel;
		this.nameWindow.Setup (card);
		this.parameter.Setup (card);
		this.skill.Setup (card);
		// The bust image is loaded by card id on every Setup call.
		this.bastup.mainTexture = Singleton<ResourceManager>.I.Load( CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Bust, card.cId ) ) as Texture2D;
		this.is3D = true;
		// Starting from transparent white, the bust fades to dark grey 0.23 over half a second.
		this.SetupDisp3D( new Color( 1.0f, 1.0f, 1.0f, 0.0f ) );
		this.isSimple = false;
	}

	public void Hide(){
		bastup.alpha = 0.0f;
		modelView.alpha = 0.0f;
		this.nameWindow.Close ();
	}

	public void SetupSimple(){
		this.nameWindow.Close ();
		this.parameter.Close ();
		this.skill.Close ();
		this.bastup.gameObject.SetActive (false);
		this.modelView.gameObject.SetActive (false);
		this.modelBasePlate.gameObject.SetActive (false);
		// The compact layout hides everything but the button, which moves to a fixed spot.
		this.button.transform.localPosition = new Vector3( 0.0f, -84.0f, 0.0f );
		this.isSimple = true;
	}


	public void ChangeDispMode() {
		this.is3D = !this.is3D;
		if( this.is3D ) this.SetupDisp3D( new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
		else            this.SetupDisp2D();
	}

	private void SetupDisp3D( Color startColor ) {
		var tween = this.bastup.gameObject.GetComponent< TweenColor >();
		if( null != tween ) GameObject.Destroy( tween );

		tween = this.bastup.gameObject.AddComponent< TweenColor >();
		tween.from = startColor;
		tween.to = new Color( 0.23f, 0.23f, 0.23f, 1.0f );
		tween.duration = 0.5f;
		tween.SetStartToCurrentValue();
		tween.PlayForward();
		this.modelView.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		this.modelBasePlate.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		// Depths draw the model (6) over its base plate (5) over the bust (4); SetupDisp2D
		// reverses this order.
		this.bastup.depth = 4;
		this.modelView.depth = 6;
		this.modelBasePlate.depth = 5;
	}


	private void SetupDisp2D() {
		var tween = this.bastup.gameObject.GetComponent< TweenColor >();
		if( null != tween ) GameObject.Destroy( tween );

		tween = this.bastup.gameObject.AddComponent< TweenColor >();
		tween.from = new Color( 0.23f, 0.23f, 0.23f, 1.0f );
		tween.to = Color.white;
		tween.duration = 0.5f;

		this.modelView.color = new Color( 0.23f, 0.23f, 0.23f, 1.0f );
		this.modelBasePlate.color = new Color( 0.23f, 0.23f, 0.23f, 1.0f );

		this.bastup.depth = 6;
		this.modelView.depth = 5;
		this.modelBasePlate.depth = 4;
	}

	public void Close( System.Action onComplete ){
		TweenColor tween = this.bastup.gameObject.GetComponent< TweenColor >();
		if( null != tween ) GameObject.Destroy( tween );
		tween = this.bastup.gameObject.AddComponent< TweenColor >();

		tween.from = new Color(1.0f, 1.0f, 1.0f, 0.5f );
		tween.to = new Color(1.0f, 1.0f, 1.0f, 0.0f );
		tween.duration = 0.5f;

		if (onComplete != null) {
			// onComplete is called at once, not when the fade finishes.
			onComplete.Invoke();
		}
	}
}
