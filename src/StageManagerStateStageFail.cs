/*
 * Handles a failed stage. On entry it clears messages, and coop leaves the room before calling
 * Fail. The room owner first broadcasts a fail packet when result sync is on, the socket is
 * connected and the stage is marked failed; single play calls Fail directly. Fail stops the music
 * and sends a quest retire request. Its reply updates the player status and reports the result to
 * InGameManager, or offers a retry dialog on error. Drops are destroyed, not collected, and Update
 * never leaves the state.
 */
using UnityEngine;
using System;

/// <summary>
/// ステージ失敗状態.
/// </summary>
public class StageManagerStateStageFail : StageManagerStateBase
{
	/// <summary>
	/// 引数付きコンストラクタ.
	/// </summary>
	public StageManagerStateStageFail(StageManager sm) : base(sm)
	{

	}

	/// <summary>
	/// このステートのIDを返す.
	/// </summary>
	public override int GetID()
	{
		return (int)StageManager.State.StageFail;
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	public override void OnEnter(IState prev)
	{
		Singleton<InGameManager>.I.ClearMessageDialog();

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			// 通信系のダイアログを閉じる.
			Singleton<CoopManager>.I.CloseCoopDialogs();

			if(Singleton<KtbWebSocket>.I.IsConnected() == true)
			{
				// Only the owner, with sync on and the stage failed, notifies everyone, and it
				// leaves the room from the ACK callback.
				if(Singleton<CoopManager>.I.IsQuestResultSync && Singleton<StageManager>.I.IsFailed && Singleton<CoopManager>.I.IsRoomOwner())
				{
					// クエスト失敗を全員に通知.
					Coop_Model_FailQuest send_param = new Coop_Model_FailQuest();
					send_param.dest_object_id = 1000;

					Singleton<CoopManager>.I.SendInGamePacketBroadcast<Coop_Model_FailQuest>(send_param, true, delegate(Coop_Model_ACK ackModel) {
						// ルームから抜けて、リザルト処理.
						Singleton<CoopManager>.I.LeaveRoom(Fail);

						return true;
					});
				}
				else
				{
					// ルームから抜けて、リザルト処理.
					Singleton<CoopManager>.I.LeaveRoom(Fail);
				}
			}
			else
			{
				// ルームから抜けて、リザルト処理.
				Singleton<CoopManager>.I.LeaveRoom(Fail);
			}
		}
		else {
			Fail();
		}

		// ドロップアイテム.
		foreach(DropItem item in owner.dropItems)
		{
			// Unlike a clear, drops are destroyed without ItemGet being called.
			UnityEngine.Object.Destroy(item.gameObject);
		}
		owner.dropItems.Clear();
	}

	private void Fail() {
		// 音楽を止める.
		Singleton<SoundManager>.I.StopBGM(0.0f);
		
		RequestQuestRetire();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override IState Update()
	{
		// Never changes state by itself.
		return this;
	}

	/// <summary>
	/// 終了時処理.
	/// </summary>
	public override void OnExit(IState next)
	{
	}

	private void RequestQuestRetire()
	{
		QuestRetireSendParam send_param = new QuestRetireSendParam(Singleton<InGameManager>.I.result);
		send_param.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
		send_param.gt = (int)Singleton<CoopManager>.I.gameType;
		// In a crusade, a failed boss stage sends the boss's quest hp, which stays unset if no
		// boss enemy is found. A failed non-boss stage sends -1, and a stage not marked failed
		// sends -2.
		if(Singleton<InGameManager>.I.IsCrusade)
		{
			if(Singleton<StageManager>.I.IsFailed)
			{
				if(Singleton<StageManager>.I.Map.IsBoss)
				{
					InGameManager.Enemy enemy = Singleton<StageManager>.I.CurrentStage.enemies.Find((InGameManager.Enemy ce) => ce.data.IsBoss() == true);
					if(enemy != null)
					{
						send_param.hp = (int)enemy.questData.hp;
					}
				}
				else
				{
					send_param.hp = -1;
				}
			}
			else
			{
				send_param.hp = -2;
			}
		}

		// Each request captures the failed flag when it is sent, and a retry captures it again.
		bool isFailed = false;
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsFailed) {
			isFailed = true;
		}
		Singleton<NetworkManager>.I.Request<QuestRetireSendParam, QuestRetireModel>(
			QuestRetireModel.URL,
			send_param,
			delegate(QuestRetireModel ret)
			{
				// On error, Yes resends the whole request and No goes to the fatal out-game scene.
				// Either way the status update and FailedQuest are skipped.
				if(ret.Error != App.Network.Error.Success)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
					{
						if(sel == Dialog.Result.Yes)
						{
							RequestQuestRetire();
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

                Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<InGameManager>.I.FailedQuest(isFailed);
			},
			string.Empty
		);
	}
}
