/*
 * Slides a one-line text panel down into view, holds it there, then slides it out and hides it.
 * Open chains two named iTween moves. The second move's completion calls OnCloseComplete, which
 * deactivates the panel and fires the caller's handler once. LineDialogOpenInfo supplies the
 * positions, speed, easing and hold time.
 */
using UnityEngine;
using System;

public class UI_LineDialog : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelBody;

    public Action m_CompleteHandle;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public bool IsEnable()
    {
        return gameObject.activeInHierarchy;
    }

    public void Open(string text, LineDialogOpenInfo info, Action onComplete = null)
    {
        // Any slide still running from an earlier Open is stopped and completed first. That way
        // the new tweens start from a known state and two sets do not fight over the position.
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");

        // Set once the earlier slide has closed and notified its own caller, so only this caller
        // is notified when this panel closes.
        m_CompleteHandle = onComplete;

        gameObject.SetActive(true);

        gameObject.transform.localPosition = info.m_BeginPosition;

        m_LabelBody.text = text;

        iTween.MoveTo(gameObject, iTween.Hash
                ("name", "OpenLineDialog1",
                 "position", info.m_TargetPosition,
                 "speed", info.m_ScrollSpeed,
                 "islocal", true,
                 "easetype", info.m_InEaseType,
                 "oncomplete", new Action(() =>
        {
            // The delay keeps the panel at the target position for m_ShowTimeSec before it leaves.
            iTween.MoveTo(gameObject, iTween.Hash
                ("name", "OpenLineDialog2",
                 "position", info.m_EndPosition,
                 "delay", info.m_ShowTimeSec,
                 "speed", info.m_ScrollSpeed,
                 "islocal", true,
                 "easetype", info.m_OutEaseType,
                 "oncomplete", new Action(() =>
                {
                    OnCloseComplete();
                })));
        })));
    }

    public virtual void Close()
    {
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
        iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");
    }

    /// <summary>
    /// The handler is cleared before it is invoked. If the handler calls Open again with a new
    /// callback, that callback is not wiped afterwards.
    /// </summary>
    public void OnCloseComplete()
    {
        gameObject.SetActive(false);
        if (m_CompleteHandle != null)
        {
            Action onComplete = m_CompleteHandle;
            m_CompleteHandle = null;
            onComplete();
        }
    }

    /// <summary>
    /// With the defaults the panel enters from 1300 up, stops 250 below centre for 2 seconds and
    /// leaves to 1300 down. The speed is 2000 units per second, so the entry's 1550 units take
    /// about 0.78 seconds before easing.
    /// </summary>
    public class LineDialogOpenInfo
    {
        public float m_ScrollSpeed = 2000;
        public float m_ShowTimeSec = 2.0f;
        public Vector3 m_BeginPosition = Vector3.up * 1300;
        public Vector3 m_TargetPosition = Vector3.down * 250;
        public Vector3 m_EndPosition = Vector3.down * 1300;
        public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
        public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
    }
}
