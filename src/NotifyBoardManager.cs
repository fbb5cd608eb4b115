/*
 * Polls the server for new board messages while receiving is on and hands them to the menu given
 * at start. Update checks every frame, but a request goes out only when none is in flight and more
 * than REQUEST_TIME_INTERVAL seconds have passed since m_StartTime, which is reset at start and
 * after each response.
 */
using UnityEngine;
using System;
using Network = App.Network;

/// <summary>
/// NotifyBoardManager
/// </summary>
public class NotifyBoardManager : Singleton<NotifyBoardManager>
{
	#region -------------------- 定数定義 --------------------

	private static float REQUEST_TIME_INTERVAL
		= 10.0f;

	#endregion // 定数定義

	#region -------------------- メンバ変数 --------------------

	/** リクエスト開始時刻 */
	private DateTime m_StartTime = new DateTime();
	/** 受付中フラグ */
	private bool m_IsReceiving = false;
	/** 通信中フラグ */
	private bool m_IsConnecting = false;

	/** メニュー */
	private UI_Menu m_Menu = null;
	#endregion // メンバ変数

	#region -------------------- Unity標準関数 --------------------

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		RequestMessage();
	}

	#endregion

	#region -------------------- public関数 --------------------

	public void StartReceiveMessage(UI_Menu menu)
	{
		// A repeated start is ignored and keeps the first menu and start time.
		if (m_IsReceiving == true) {
			return;
		}

		m_IsReceiving = true;
		m_StartTime = DateTime.Now;
		m_Menu = menu;
	}

	public void StopReceiveMessage()
	{
		m_IsReceiving = false;
		m_Menu = null;
	}

	#endregion // public関数

	#region -------------------- private関数 --------------------

	private void RequestMessage() {
		if (m_IsReceiving == false) {
			return;
		}

		// 通信中は発行しない
		if (m_IsConnecting == true) {
			return;
		}

		TimeSpan ts = (DateTime.Now - m_StartTime);
		if (REQUEST_TIME_INTERVAL < ts.TotalSeconds) {
			RequestBoardNewMessage();
		}
	}

	/** 通知取得要求 */
	private void RequestBoardNewMessage(){
		m_IsConnecting = true;
		Singleton<NetworkManager>.I.Request<BoardNewMessageModel>(
			BoardNewMessageModel.URL,
			(BoardNewMessageModel ret) => {
				// 受付中のみ有効
				if (m_IsReceiving == false) {
					m_IsConnecting = false;
					m_StartTime = DateTime.Now;
					return;
				}

				// 取得完了
				if (ret.Error == Network.Error.NONE) {
					// 通信完了
					m_Menu.CreateBoardNotify(ret.result.messages);
				}

				// This runs on success and on error alike, so a failed poll is retried one
				// interval later.
				m_IsConnecting = false;
				m_StartTime = DateTime.Now;
			},
			string.Empty
		);
	}
	#endregion // private関数
}
