/*
 * Sets its label once, in Start, to the message for emotionType.
 */
using UnityEngine;

public class UI_EmotionButton : MonoBehaviour
{
	public Refer.EmotionType emotionType = Refer.EmotionType.NUM;
	public UILabel nameLabel = null;


	// Use this for initialization
	void Start ()
	{
		Message.Common_msg[] nameMsgID = { 
			Message.Common_msg.EMOTION_HANDWAVE, 
			Message.Common_msg.EMOTION_BOWING, 
			Message.Common_msg.EMOTION_BANZAI, 
            Message.Common_msg.EMOTION_HIGHFIVE,
            Message.Common_msg.EMOTION_DOGEZA,
            Message.Common_msg.EMOTION_DISTRESS
        };
		// The array is indexed by the enum's integer value, so its order must match
		// Refer.EmotionType.
		nameLabel.text = Singleton<MessageManager>.I.GetMessage( nameMsgID[(int)emotionType] );
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
