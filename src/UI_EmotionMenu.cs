/*
 * Slide-out emotion menu: the menu button toggles it between basePosition.x and endX with iTween
 * while spinning the button 180 degrees, and each emotion button reports its Refer.EmotionType
 * through EmotionCallBack. isOpen and isMoving are only settled in the tween completion handlers,
 * so menu-button clicks are ignored mid-slide. SetupPosition mirrors the layout for the left or
 * right side.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_EmotionMenu : MonoBehaviour
{
	[HideInInspector]
	
	public					UI_InGame					inGameUI			= null;

	public					UISprite					menuButton			= null;
	public					UISprite					menuIcon			= null;
	public					UISprite					bg					= null;
	/// <summary>
	/// Local x the menu slides to when open; SetupPosition sets it to 425 or -425.
	/// </summary>
	public					int							endX				= 0;


	public					Action<Refer.EmotionType>	EmotionCallBack		= null;

	public				    bool						isAutoClose			= true;

	/// <summary>
	/// Closed local position; Start and SetupPosition both set it, and they agree when
	/// SetupPosition runs first.
	/// </summary>
	public					Vector3						basePosition;

	private					bool						isOpen				= false;
	private					bool						isMoving			= false;

    public System.Action m_OnPreOpen = null;

    public System.Action m_OnPostClose = null;

	/// <summary>
	/// SetupPosition indexes entries 0 to 5, so the list needs at least six.
	/// </summary>
	public					List<UISprite>				buttons				= new List<UISprite>();

	// Use this for initialization
	void Start ()
	{
		basePosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( menuIcon != null )
		{
			// Resets the icon's world rotation every frame so that no parent rotation turns it.
			menuIcon.transform.rotation = Quaternion.identity;
		}
	}
	
	private void OnClickMenuButton()
	{
		// Clicks during a slide are dropped; Close itself is public and has no such check.
		if( isMoving )
		{
			return;
		}
		
		if( isOpen )
		{
			Close();
		}
		else
		{
			Open();
		}
	}
	
	private void Open()
	{
        if (this.m_OnPreOpen != null)
        {
            this.m_OnPreOpen();
        }
		// Stopping first cancels any running tween, whose oncomplete then never fires.
		iTween.Stop( this.gameObject );
		// iTween calls OnCompleteOpen by name on this object when the 0.25 s move ends.
		iTween.MoveTo( this.gameObject, iTween.Hash( "x", endX, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteOpen") );
		// The button is spun only when it is at its rest angle 0, so it is not turned again if
		// already rotated.
		if(menuButton.transform.eulerAngles.z == 0)
			iTween.RotateAdd( menuButton.gameObject, iTween.Hash( "z", -180f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad) );
		isMoving = true;
	}
	
	public void Close()
	{
		iTween.Stop( this.gameObject );
		iTween.MoveTo( this.gameObject, iTween.Hash( "x", basePosition.x, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteClose") );

		if(menuButton.transform.eulerAngles.z != 0){
			// Snapping to 180 before adding -180 makes the closing spin end at 0.
			menuButton.transform.localRotation = Quaternion.Euler(0,0,180);
			iTween.RotateAdd( menuButton.gameObject, iTween.Hash( "z", -180f, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad ));
		}
		isMoving = true;
	}
	
	private void OnCompleteOpen()
	{
		isOpen = true;
		isMoving = false;
		
		iTween.Stop( menuButton.gameObject );
		// Pins the exact final angle and stops any button tween still running.
		menuButton.transform.localRotation = Quaternion.Euler(0,0,180);
	}
	
	private void OnCompleteClose()
	{
		isOpen = false;
		isMoving = false;
		
		iTween.Stop( menuButton.gameObject );
		menuButton.transform.localRotation = Quaternion.identity;

        if (this.m_OnPostClose != null)
        {
            this.m_OnPostClose();
        }
    }
	
	/// <summary>
	/// Runs the callback with the button's emotion, then closes the menu when isAutoClose is set.
	/// </summary>
	private void OnClickEmotion( GameObject clickedButton )
	{
		UI_EmotionButton btn = clickedButton.GetComponent<UI_EmotionButton>();
		if( EmotionCallBack != null )
			EmotionCallBack( btn.emotionType );

		if( isAutoClose )
			Close();
	}

	public void SetupPosition( bool isLeft ) {
		if (isLeft) {
			this.basePosition = new Vector3(100f - 72.0f, 32.0f + 195.0f, 0.0f);
			this.transform.localPosition = this.basePosition;
			this.bg.transform.localScale = new Vector3(1f, 1f, 1f);
			this.endX = 425;
			this.menuButton.transform.localPosition = new Vector3(27.5f, 0f, 0f);
            this.menuButton.transform.localScale = new Vector3(-1f, 1f, 1f);

			this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);

			this.buttons[0].transform.localPosition = new Vector3(-324.76f,   147f, 0f);
			this.buttons[1].transform.localPosition = new Vector3(-324.76f,   5f, 0f);
			this.buttons[2].transform.localPosition = new Vector3(-324.76f,  -140f, 0f);
			this.buttons[3].transform.localPosition = new Vector3(-129.4f,   147f, 0f);
			this.buttons[4].transform.localPosition = new Vector3(-129.4f,   5f, 0f);
			this.buttons[5].transform.localPosition = new Vector3(-129.4f,   -140f, 0f);

		}
		else {
			this.basePosition = new Vector3(-13f, 32.0f + 195.0f, 0.0f);
			this.transform.localPosition = this.basePosition;
			this.bg.transform.localScale = new Vector3(-1f, 1f, 1f);
			this.endX = -425;
			this.menuButton.transform.localPosition = new Vector3(-27.5f, 0f, 0f);
			this.menuButton.transform.localScale = new Vector3(1f, 1f, 1f);

			this.menuButton.transform.localRotation = Quaternion.Euler(0, 0, 0);
			
			this.buttons[0].transform.localPosition = new Vector3(125.3852f, 147f, 0f);
			this.buttons[1].transform.localPosition = new Vector3(125.3852f,   5f, 0f);
			this.buttons[2].transform.localPosition = new Vector3(125.3852f,  -140f, 0f);
			this.buttons[3].transform.localPosition = new Vector3(329.4995f, 147f, 0f);
			this.buttons[4].transform.localPosition = new Vector3(329.4995f,   5f, 0f);
			this.buttons[5].transform.localPosition = new Vector3(329.4995f,  -140f, 0f);
		}

		// Both flags are cleared, so after repositioning the menu counts as closed and idle.
		this.isOpen = false;
		this.isMoving = false;
	}
}
