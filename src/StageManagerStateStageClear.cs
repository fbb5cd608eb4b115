/*
 * Plays out a stage clear. Start saves and clears the in-game key, settles the time-attack time
 * and the play time, stops the music, and destroys leftover targets, enemies and player statuses.
 * It also hides most of the UI and picks the character that appeals. A simple clear, or one with
 * no appeal character, fades out straight away. Coop enters an Appeal countdown that ends by
 * stopping the match, and a callback then sets isCoopDisconnectComplete; single play goes to In,
 * which waits for the logo and that flag. Every fade ends in OnCompleteFadeOut, which switches to
 * StageManagerStateResult.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージクリア状態.
/// </summary>
public class StageManagerStateStageClear : StageManagerStateBase
{
	/// <summary>
	/// Seconds the coop appeal phase lasts. It is compared against timer in Update.
	/// </summary>
	public const float APPEAL_TIME_LENGTH = 10.0f;	// アピールタイムの長さ.

	enum Step
	{
		Prepare = 0,

		Appeal,
		In,
		WinMotion,
		CompleteLogo,
		FadeOut,

		Max,
	}
	/// <summary>
	/// Set in Start and moved forward by Update or EndFade. FadeOut is a waiting step that only the
	/// fade callback ends.
	/// </summary>
	Step		step;
	float timer;
	CameraAnimePlayer	cameraAnimePlayer;

	public bool IsEndWinMotion { get; set; }
	
	public bool IsSimple { get; set; }

	private Character appearlChara;
	
	public float timeAttackRestTime { get; set; }
	
	/// <summary>
	/// Starts true so that single play is not held in In. Coop Start sets it false until the
	/// StopMatch callback runs.
	/// </summary>
	private bool isCoopDisconnectComplete = true;

	/// <summary>
	/// 引数付きコンストラクタ.
	/// </summary>
	public StageManagerStateStageClear(StageManager sm) : base(sm)
	{

	}

	/// <summary>
	/// このステートのIDを返す.
	/// </summary>
	public override int GetID()
	{
		return (int)StageManager.State.StageClear;
	}

	/// <summary>
	/// 開始処理.
	/// </summary>
	public override void Start()
	{
		Singleton<InGameManager>.I.ClearMessageDialog();
		
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();

		// A non-owner coop client takes the remaining time it was given before
		// DecisionTimeAttackRestTime fixes it.
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner()) {
			// 制限時間を上書き.
			Singleton<InGameManager>.I.TimeAttackRestTime = timeAttackRestTime;
		}

		Singleton<InGameManager>.I.DecisionTimeAttackRestTime();
		// Seconds are turned into whole milliseconds, truncated; for example 83.4567 s becomes
		// 83456.
		Singleton<InGameManager>.I.result.PlayingTime = (int)(Singleton<InGameManager>.I.playingTimer * 1000.0f);

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// The stick stays visible only in coop, which matches IsInputEnable.
		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(isCoop);

		// 音楽を止める.
		Singleton<SoundManager>.I.StopBGM(0.0f);
		
		foreach(var plygonMission in Singleton<StageManager>.I.stageObjects) {
			if(null == plygonMission) continue;
			
			plygonMission.SetupIcon(UI_Life.IconType.None);
		}
			// 全破壊対象を倒す.
			List<StageObject> breakTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveBreakTargetObject());
			// Walks a copy of the alive targets, so the source collection is not enumerated while
			// DestroyObject runs.
			foreach(var breakTarget in breakTargets) {
				if(null == breakTarget) continue;
			
				// 死亡フラグが立つの`Update()`で、
				// Destroy後の`UpdateGimmickAndEffectState()`の操作で例外になるので`Destroy()`は使わない.
				Singleton<StageManager>.I.DestroyObject(breakTarget);
			}
			// 全防衛対象を倒す.
			List<StageObject> defenceTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveDefenceTargetObject());
			foreach(var defenceTarget in defenceTargets) {
				if(null == defenceTarget) continue;
			
				// 死亡フラグが立つの`Update()`で、
				// Destroy後の`UpdateGimmickAndEffectState()`の操作で例外になるので`Destroy()`は使わない.
				Singleton<StageManager>.I.DestroyObject(defenceTarget);
			}

		// プレイヤー.
		foreach(var player in Singleton<CharacterManager>.I.GetPlayers()) {
			// Puppet.
			var p = player as Player;
			if(null != p) p.ClearPuppet();
			// 渋滞回避コントローラー.
			if (!isCoop && player.controller != null) {
				Object.Destroy(player.controller);
				player.controller = null;
			}
			// ステータス.
			CharacterStatus[] stats = player.GetComponents<CharacterStatus>();
			// Every CharacterStatus component is removed, whether the player is dead or alive;
			// only living players are then set idle.
			for (int i = 0; i < stats.Length; ++i) {
				Object.Destroy(stats[i]);
			}

			// アイドル.
			if(player.IsDead()) continue;
			player.Idle(false);
		}

		// 敵.
		{
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
			// A null enemy list skips the removal; otherwise every remaining enemy object is
			// destroyed.
			if (enemies != null) {
				// 残りの敵を排除する.
				foreach(var enemy in enemies) {
					Object.Destroy(enemy.gameObject);
				}
			}

			// ゲーム画面非表示.
			Singleton<InGameManager>.I.InGameUI.pauseButton.SetActive(false);

			// Hides the top anchor on the side that the friend-icon setting selects.
			if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft) {
				Singleton<InGameManager>.I.InGameUI.leftTopAnchor.gameObject.SetActive(false);
			}
			else {
				Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject.SetActive(false);
			}
			Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(isCoop);

			// アピールするキャラを設定.
			appearlChara = Singleton<CharacterManager>.I.myChara;
			// For event code 1 with a helper present, the helper appeals instead of the player's
			// own character.
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 1
					&& Singleton<CharacterManager>.I.helper != null) {
				appearlChara = Singleton<CharacterManager>.I.helper;
			}

			// アピールチャンス.
			if (IsSimple || appearlChara == null) {
				// 他キャラは非表示.
				InvisibleOtherChara();

				// カメラアニメーション無しで、
				// 単にでフェードアウト.
				Singleton<TransitionManager>.I.FadeOut(0.0f, 1.0f, null, OnCompleteFadeOut);
				// This path skips Appeal and In entirely; the fade callback moves straight to the
				// result state.
				step = Step.FadeOut;
			} else {
				// クリアジングル.
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);

				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory);

				if (isCoop) {
					// 通信系のダイアログを閉じる.
					Singleton<CoopManager>.I.CloseCoopDialogs();
					// アピールタイムの表記.
					Singleton<CoopManager>.I.ShowAppealTimeMessage();

					// 自分のステータスをクリア.
					Singleton<CoopManager>.I.GetLocalClientInfo().status = CoopManager.ClientStatus.CLEAR;

					// 切断処理未完了.
					isCoopDisconnectComplete = false;

					// アピールタイム開始.
					step = Step.Appeal;

					// Uses the coop clear BGM when a name is set, otherwise the Song track.
					if (Singleton<CoopManager>.IsValid()
							&& !string.IsNullOrEmpty(Singleton<CoopManager>.I.bgmNameClear)) {
						// クリア時のBGM変更.
						// アピールタイムの間にクエスト終了が送られた場合はBGMが変更されない.
						Singleton<SoundManager>.I.Play(Singleton<CoopManager>.I.bgmNameClear, true, null, false);
					}
					else {
						Singleton<SoundManager>.I.Play(SoundManager.BGM.Song, true, null, false);
					}
				}
				else {
					// 通常はそのままクリアロゴ.
					step = Step.In;
				}
			}

			// Reset for WinMotion, which ends once this becomes true or timer passes 4 s.
			IsEndWinMotion = false;

			// ドロップアイテム.
			foreach(DropItem item in owner.dropItems)
			{
				// Remaining drops are picked up before the list is cleared.
				item.ItemGet();
			}
			owner.dropItems.Clear();

		}

		// timer is shared by Appeal, WinMotion and CompleteLogo; starting it at zero gives the
		// appeal its full 10 s.
		timer = 0.0f;
	}

	/// <summary>
	/// 他キャラを非表示にします
	/// </summary>
	private void InvisibleOtherChara()
	{
		// アピールタイム等で表示されているアピールキャラ以外は非表示.
		if (Singleton<CharacterManager>.I.helper != null
				&& Singleton<CharacterManager>.I.helper != appearlChara) {
			// Each of the two characters is hidden only when it exists and is not the appeal
			// character, so a null appearlChara hides both. Other players are not touched.
			Singleton<CharacterManager>.I.helper.gameObject.SetActive(false);
		}
		if (Singleton<CharacterManager>.I.myChara != null
				&& Singleton<CharacterManager>.I.myChara != appearlChara) {
			Singleton<CharacterManager>.I.myChara.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ゲーム状態の更新を行います.
	/// このステートの終了時に次のステートを​​返します.
	/// </summary>
	public override IState Update()
	{
		switch (step) {
		// timer counts up with DeltaTime3D, and the remaining time shown is measured against
		// APPEAL_TIME_LENGTH.
		case Step.Appeal:	// アピールタイム.
			// アピールタイムの秒数分、時間の経過.
			timer += Singleton<TimeManager>.I.DeltaTime3D;

			// 残り時間表記.
			Singleton<InGameManager>.I.DrawRemainingTime(timer, APPEAL_TIME_LENGTH);

			// Once the victory logo has stopped, each break or defence PlacementObject still in
			// stageObjects is destroyed on every appeal frame. The loop walks a copied list.
			if (!Singleton<InGameManager>.I.IsPlayingLogo()) {
				// アピールロゴ中に破壊対象が移動しないように壊しておく.
				List<StageObject> stageObjectList = new List<StageObject>(Singleton<StageManager>.I.stageObjects);
				StageObject foundationGimmick;
				var foundationGimmickEnum = stageObjectList.GetEnumerator();

				while (foundationGimmickEnum.MoveNext ())
				{
					foundationGimmick = foundationGimmickEnum.Current;
					var plygonMission = foundationGimmick;
					if(null == plygonMission) continue;
					{
						PlacementObject placementObject = plygonMission as PlacementObject;
						if(null == placementObject) continue;
						if(!placementObject.IsBreakTarget && !placementObject.IsDefenceTarget) continue;
					}
					
					Singleton<StageManager>.I.DestroyObject((PlacementObject)plygonMission);
				}
			}

			// The comparison is strict, so the phase ends on the first frame timer exceeds 10, for
			// example at 10.02.
			if (APPEAL_TIME_LENGTH < timer) {
				// 指定の秒数アピールタイムを経過したら、BGM変更.
				Singleton<SoundManager>.I.StopBGM(0.0f);

				// The step moves to In at once, but In holds until this callback sets
				// isCoopDisconnectComplete.
				step = Step.In;

				// 接続中プレイヤーを解放開始する.
				Singleton<CoopManager>.I.StopMatch(() => {
					// 操作を無効.
					Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);

					// ゲーム画面非表示.
					Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);

					// ヘルパーを解放.
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null)) {
						// Each friend loses its name label and its controller; only living friends
						// go idle.
						friend.SetActiveUIName(false);
						if (friend.controller != null) {
							Object.Destroy(friend.controller);
							friend.controller = null;
						}
						if(friend.IsDead()) continue;
						friend.Idle(false);
					}

					isCoopDisconnectComplete = true;

					return;
				});
			}
			break;
		case Step.In:		// インゲーム.
			// Fades out only after the logo has finished and any coop disconnect is complete.
			// Changing the step stops a second fade from starting.
			if (!Singleton<InGameManager>.I.IsPlayingLogo() && isCoopDisconnectComplete) {
				// 他キャラは非表示.
				InvisibleOtherChara();

				// 目標達成呼び.
				Singleton<TransitionManager>.I.FadeOut(0.0f,1.0f, null, delegate() { OnCompleteFadeOut();});
				step = Step.FadeOut;
			}
			break;

		case Step.WinMotion:
			// Leaves after 4 s or when the win motion reports it has ended, and a click skips to
			// EndFade. timer grows after the check, so the test sees the previous frame's total.
			if(timer > 4.0f || IsEndWinMotion)
			{
				appearlChara.PlayVoice(SoundManager.VoiceType.Win);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.MissionComplete);
				
				step = Step.CompleteLogo;
			}
			else if(Input.GetMouseButtonDown(0) == true)
			{
				EndFade();
			}

			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case Step.CompleteLogo:
			// 完了ロゴ.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			// Leaves once 7 s have passed and the logo is done, or at once on a click. The Title
			// BGM is played before the fade.
			if ( (timer > 7.0f && !Singleton<InGameManager>.I.IsPlayingLogo()) || UnityEngine.Input.GetMouseButtonDown(0))	// ログフリーズ対策.
			{
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true, null, false);
				EndFade();
			}
			break;
		case Step.FadeOut:
			// フェードアウト中.
			break;
		}

		return (IState)this;
	}

	private void EndFade()
	{
		// The step is set first so later Update calls only wait. The in-game UI found under
		// UIManager is hidden, then a 1 s fade runs into OnCompleteFadeOut.
		step = StageManagerStateStageClear.Step.FadeOut;
		var inGameUI = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_InGame>();
		if(null != inGameUI) inGameUI.gameObject.SetActive(false);
		Singleton<TransitionManager>.I.FadeOut(0.0f,1.0f, null, delegate { this.OnCompleteFadeOut(); });
	}

	/// <summary>
	/// フェード完了時コールバック.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		// Crusade stats are saved before the characters are cleaned up.
		if (Singleton<InGameManager>.I.IsCrusade)
		{
			Singleton<InGameManager>.I.saveCrusadeStats();
		}

		Singleton<CharacterManager>.I.CleanupAllCharacter();
		// The result state is set directly from the callback, not through Update's return value.
		owner.StateContext.SetState((IState)new StageManagerStateResult(owner), true);
	}

	/// <summary>
	/// 状態が終了した時に呼び出されます.
	/// </summary>
	public override void OnExit(IState next)
	{
		if (null != cameraAnimePlayer) Object.Destroy(cameraAnimePlayer);

		// Runs however the state is left, removing the logo and cleaning the stage manager.
		Singleton<InGameManager>.I.CleanupLogo();

		Singleton<StageManager>.I.Cleanup();
	}

	/// <summary>
	/// 入力が有効.
	/// 協力プレイの場合のみ入力可能になる.
	/// </summary>
	public override bool IsInputEnable()
	{
		// 遅延クリアを使った誤射などの防止.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// Input is allowed only in coop; a single-play clear blocks it.
		return isCoop;
	}
}
