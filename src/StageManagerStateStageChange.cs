/*
 * Runs the move from one stage to the next as a state of the stage manager. OnEnter records the
 * target stage and event, makes non-owner coop clients fix their object IDs, stops the local
 * character from moving, stops the BGM when the next stage's BGM differs, and notes whether the
 * next stage is a boss stage. Start collects leftover drops and raises the owner's stage-change
 * flag. Update then advances Crossfade, Fading, PlayerIdle and Destroy, where a boss stage waits
 * for a fade-out callback and other stages capture a crossfade and move on at once. Destroy cleans
 * the owner and hands over to StageManagerStateSetting, and OnExit lowers the flag.
 */
using UnityEngine;

/// <summary>
/// ステージ切り替え状態.
/// </summary>
public class StageManagerStateStageChange : StageManagerStateBase
{
	/// <summary>
	/// Order of the transition. Update advances it, except Fading, which only ends when
	/// OnCompleteFadeOut sets PlayerIdle.
	/// </summary>
	private enum Step
	{
		Crossfade,
		Fading,
		PlayerIdle,
		Destroy,

		Max,
	}

	public int StageId { get; set; }

	public int EventId { get; set; }

	public int MaxStageObjectsId { get; set; }

	public Vector3 Direction { get; set; }

	public float TimeAttackRestTime { get; set; }

	private Step step;

	private bool isNextBossStage;

	/// <summary>
	/// 引数付きコンストラクタ.
	/// </summary>
	public StageManagerStateStageChange(StageManager sm) : base(sm)
	{
	}

	/// <summary>
	/// このステートのIDを返す.
	/// </summary>
	public override int GetID()
	{
		return (int)StageManager.State.ChangeStage;
	}

	/// <summary>
	/// 状態が開始された時に呼び出されます.
	/// </summary>
	public override void OnEnter(IState prev_state)
	{
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

		Singleton<InGameManager>.I.currentStageId = StageId;

		owner.StartEventId = EventId;

		// Applies only to a coop client that is not the room owner and was given a positive
		// MaxStageObjectsId. A value of zero or less leaves the stage object IDs alone.
		if (Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.IsValid() && Singleton<CoopManager>.I.IsRoomOwner() == false
				&& MaxStageObjectsId > 0) {
			Singleton<StageManager>.I.ForceFixStageObjectIds(MaxStageObjectsId);
		}

		if (Singleton<CharacterManager>.I.myChara != null) {
			// 移動不能に.
			Singleton<CharacterManager>.I.myChara.characterController.enabled = false;
		}

		// 次のステージのBGMが異なる場合は停止.
		SoundManager.BGM bgm = SoundManager.BGM.None;
		// If the stage lookup or Enum.Parse throws, for example on a name not in SoundManager.BGM,
		// the exception is swallowed and bgm stays None. The BGM is then stopped unless the last
		// index is also None.
		try
		{
			// Hard mode reads the map's second default BGM ID instead of the first.
			if(Singleton<InGameManager>.I.IsHardMode() == true)
			{
				bgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID2);
			}
			else
			{
				bgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID);
			}
		}
		catch
		{
		}
		if (bgm != Singleton<SoundManager>.I.m_LastBgmIndex)
		{
			Singleton<SoundManager>.I.StopBGM(0.5f);
		}
		
		isNextBossStage = false;
		
		// This lookup is guarded, so a missing stage or a null map leaves isNextBossStage false
		// and the crossfade path is used.
		if(Singleton<InGameManager>.I.stages.ContainsKey(StageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[StageId];
			if (stage.map != null)
			{
				isNextBossStage = stage.map.IsBoss;
			}
			
		}

		if (Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsRoomOwner() == false) {
			// 協力プレイ時はオーナーから渡された残り時間を設定.
			Singleton<InGameManager>.I.TimeAttackRestTime = TimeAttackRestTime;
		}

		Singleton<UIManager>.I.CommonUI.TutorialDialog.Close();
	}

	/// <summary>
	/// 開始時処理.
	/// </summary>
	public override void Start()
	{
		// ドロップアイテムを回収.
		foreach(DropItem item in owner.dropItems)
		{
			item.ItemGet();
		}
		owner.dropItems.Clear();

		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

		owner.IsWhileStageChange = true;

		step = Step.Crossfade;
	}

	/// <summary>
	/// ゲーム状態の更新を行います.
	/// このステートの終了時に次のステートを​​返します.
	/// </summary>
	public override IState Update()
	{
		switch(step)
		{
		case Step.Crossfade:
			// A boss stage fades out over 0.4 s and waits in Fading for the callback. Any other
			// stage captures the screen, shows the crossfade plane toward Direction, and reaches
			// PlayerIdle on this same call.
			if (this.isNextBossStage)
			{
				Singleton<TransitionManager>.I.FadeOut(0f, 0.4f, null, OnCompleteFadeOut);
				step = Step.Fading;
			}
			else
			{
				Singleton<TransitionManager>.I.CaptureCrossFade();
				Singleton<TransitionManager>.I.EnableCrossFadePlane(Direction);
				OnCompleteFadeOut();
			}
			break;

		// Nothing is done here until the fade-out callback moves the step on.
		case Step.Fading:
			break;

		case Step.PlayerIdle:
			// Every non-null character has gravity turned off and its bullets destroyed and
			// cleared, even when dead. Only living characters are set idle.
			foreach (var ch in Singleton<CharacterManager>.I.GetCharas())
			{
				if(ch == null)
				{
					continue;
				}
				
				ch.IsGravity = false;
				foreach (var bullet in ch.bullets)
				{
					if(bullet == null)
					{
						continue;
					}
					
					Object.Destroy(bullet.gameObject);
				}
				ch.bullets.Clear();

				if(ch.IsDead())
				{
					continue;
				}

				// アイドル状態に.
				ch.Idle(false);
			}
			this.step = Step.Destroy;
			break;

		// Reached on the update after PlayerIdle. It cleans the owner and returns the setting
		// state as the next state.
		case Step.Destroy:
			owner.Cleanup();
			return new StageManagerStateSetting(owner);
		}

		return (IState)this;
	}

	private void OnCompleteFadeOut()
	{
		this.step = StageManagerStateStageChange.Step.PlayerIdle;
	}

	/// <summary>
	/// 状態が終了した時に呼び出されます.
	/// </summary>
	public override void OnExit(IState next_state)
	{
		// Pairs with Start, which set this flag to true.
		owner.IsWhileStageChange = false;
	}
}
