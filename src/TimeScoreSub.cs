/*
 * Shows the absolute scoreValue as digit sprites, with up to three integer and two decimal places,
 * and animates it from the screen projection of startPosition to parentLabel. Start lays out the
 * digits. Update first grows the scale and drifts the number, then moves it onto the label and
 * sets IsEnd when it arrives. Nothing moves while the mission is finished.
 */
using UnityEngine;

public class TimeScoreSub : CachedObject
{
	public	GameObject	parentLabel		{ get; set; }
	public	float		scoreValue		{ get; set; }
	public	Vector3		startPosition	{ get; set; }

	public	bool		IsEnd		{ get; private set; }

	[SerializeField]
	private exSprite sprSign	= null;
	[SerializeField]
	private exSprite sprV001	= null;
	[SerializeField]
	private exSprite sprV010	= null;
	[SerializeField]
	private exSprite sprV100	= null;
	[SerializeField]
	private exSprite sprComma	= null;
	[SerializeField]
	private exSprite sprC10		= null;
	[SerializeField]
	private exSprite sprC01		= null;
	[SerializeField]
	private exSprite sprSec		= null;

	private	float		timeDirection;	//!< 時間に応じた方向補正値
	
	private	float		eraseRate;		//!< 消去率
	private	float		startScale;		//!< 初期拡大サイズ

	private Vector3		startLocalPosition = Vector3.zero;
	private float		rateGetMove;	//!< 目標に達する率

	private void Awake()
	{
		this.IsEnd = false;
	}
	
	void Start ()
	{
		this.startLocalPosition = this.transform.localPosition;

		this.timeDirection	= 0;
		this.eraseRate	= 0;

		float score = Mathf.Abs(this.scoreValue);

		// [1][2].[3][4]
		int _val1 = ( (int)score ) % 10;
		// Example: 12.5 gives ones 2, tens 1, hundreds 0, tenths 5 and hundredths 0; the sign then
		// moves 35 left for the tens digit, and sec moves 15 + 35 = 50 right for the comma and the
		// tenths digit.
		int _val2 = ( (int)score / 10 ) % 10;
		int _val3 = ( (int)score / 100 ) % 10;

		int _limit1 = ( (int)(score*10) ) % 10;
		int _limit2 = ( (int)(score*100) ) % 10;
		
		sprV001.SetSprite(sprV001.atlas, sprV001.atlas.GetIndexByName("battle_font_"+_val1),false);

		// The tens digit also shows when only the hundreds digit is non-zero, so 105 reads as 1,
		// 0, 5.
		if(_val2>0||_val3>0){
			Vector3 tmpVec = sprSign.transform.localPosition;
			float xPos = tmpVec.x;
			sprV010.gameObject.SetActive(true);
			sprV010.SetSprite(sprV010.atlas, sprV010.atlas.GetIndexByName("battle_font_"+_val2),false);
			xPos -= 35;

			if(_val3>0){
				sprV100.gameObject.SetActive(true);
				sprV100.SetSprite(sprV100.atlas, sprV100.atlas.GetIndexByName("battle_font_"+_val3),false);
				xPos -= 35;
			}
			
			tmpVec = sprSign.transform.localPosition;
			tmpVec.x = xPos;
			sprSign.transform.localPosition = tmpVec;
		}
		

		
		if( _limit1>0 || _limit2 > 0) {
			float xPos = sprSec.transform.localPosition.x;

			sprComma.gameObject.SetActive(true);
			xPos += 15;

			sprC10.gameObject.SetActive(true);
			sprC10.SetSprite(sprC10.atlas, sprC10.atlas.GetIndexByName("battle_font_"+_limit1),false);
			xPos += 35;

			if(_limit2>0){
				sprC01.gameObject.SetActive(true);
				sprC01.SetSprite(sprC01.atlas, sprC01.atlas.GetIndexByName("battle_font_"+_limit2),false);
				xPos += 35;
			}

			var tmpVec = sprSec.transform.localPosition;
			tmpVec.x = xPos;
			sprSec.transform.localPosition = tmpVec;
		}
	}

	public Vector3 Get2DStartPosition()
	{
		if (Singleton<CameraManager>.I.root3D != null && Singleton<CameraManager>.I.root2D != null)
		{
			Vector3 screen_pos = Singleton<CameraManager>.I.root3D.WorldToScreenPoint(this.startPosition);
			// A point behind the 3D camera projects with negative z; negating the whole vector
			// also flips x and y, and z is then cleared before mapping through the 2D camera.
			if (screen_pos.z < 0f)
			{
				screen_pos *= -1f;
			}
			screen_pos.z = 0f;
			return Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(screen_pos);
		}
		else
		{
			// Without both cameras, the position recorded in Start is used.
			return this.startLocalPosition;
		}
	}
	
	void Update ()
	{
		if (IsEnd)
		{
			return;
		}
		
		if( Singleton<InGameManager>.I.IsMissionFinished() )
		{
			return;
		}

		if(startScale<1f){
			startScale += 4f*Singleton<TimeManager>.I.DeltaTimeUI;
			if(startScale>=1f){
				startScale = 1f;
			}
		}
		
		// timeDirection rises at 2 per second for about half a second, lowering the number's y by
		// up to about 100 units; after that, rateGetMove rises at 4 per second and reaches 1 in
		// about a quarter second.
		if(timeDirection < 1f)
		{
			timeDirection += 2f*Singleton<TimeManager>.I.DeltaTimeUI;
		}
		else{
			rateGetMove += 4f*Singleton<TimeManager>.I.DeltaTimeUI;

			if(rateGetMove>=3f/4f){
				//消えていく
				eraseRate+=16f*Singleton<TimeManager>.I.DeltaTimeUI;
			}

			if(rateGetMove>=1f){
				// IsEnd stops all further updates; the object is not destroyed here.
				IsEnd = true;
				return;
			}
		}

		Vector4 startPos = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(this.Get2DStartPosition());
		Vector4 endPos = this.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(this.parentLabel.transform.position);

		startPos.x = (endPos.x)*rateGetMove + (startPos.x)*(1f-rateGetMove);
		startPos.y = (endPos.y)*rateGetMove + (startPos.y-timeDirection*100)*(1f-rateGetMove);
		startPos.z = (endPos.z)*rateGetMove + (startPos.z)*(1f-rateGetMove);

		this.transform.localPosition = new Vector3(startPos.x,startPos.y,startPos.z);

		// sin(startScale*180°) rises and falls as startScale goes from 0 to 1, so the scale goes
		// 0.75, then 0.9 at startScale 0.5, then back to 0.75.
		float lerpScale = Mathf.Lerp(0.75f, 0.9f, Mathf.Sin(Mathf.Deg2Rad * startScale * 180));
		this.transform.localScale = new Vector3( lerpScale, lerpScale, lerpScale );
	}
}
