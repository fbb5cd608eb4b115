/// <summary>
/// チュートリアルの進行 (GlobalDataManager.m_Tutorial).
/// step is the step the server reports (BaseModel.tutorial); the steps run in the order of Step.
/// A feature is enabled once its step is reached; "...Tutorial" asks whether that step is the
/// current one and "...End" whether it is past.
/// </summary>
public class Tutorial
{
	/// <summary>チュートリアルの段階 (進む順)</summary>
	public enum Step
	{
		NameInput = 0,			//!< 名前入力
		InGameFirstQuest,		//!< 最初のクエスト
		InGameCharaChange,		//!< キャラクター交代
		AirisFirstMeet,			//!< アイリスとの出会い
		WalkPlayer2ndQuest,		//!< 2つ目のクエストへ歩く
		DeckSelect,				//!< デッキ選択
		HelperSelect,			//!< 助っ人選択
		Quest,					//!< クエスト
		Gacha,					//!< ガチャの案内
		GachaCharaExec,			//!< キャラガチャを引く
		GachaWeapon,			//!< 武器ガチャ
		WeaponEnhance,			//!< 武器強化
		WalkPlayer6thQuest,		//!< 6つ目のクエストへ歩く
		GoToWorld,				//!< ワールドへ
		TownAppear,				//!< 町の出現
		TownBuildStart,			//!< 建築開始
		TownBuildPosition,		//!< 建築位置
		TownBuildWait,			//!< 建築待ち
		End,					//!< 基本のチュートリアル終了
		Guild,					//!< ギルド
		GuildQuest,				//!< ギルドクエスト
		GuildQuestEnd,			//!< 全て終了
	}

	/// <summary>ギルドチュートリアルのクエスト</summary>
	public readonly int GUILD_TUTO_QUEST_ID = 90000001;

	public int step;		//!< 今の段階 (Step)

	/// <summary>
	/// True only at that exact step.
	/// </summary>
	private bool IsStep(Step s) { return step == (int)s; }
	/// <summary>
	/// True from that step onward, the step itself included.
	/// </summary>
	private bool IsReached(Step s) { return step >= (int)s; }

	/// <summary>基本のチュートリアル中か</summary>
	public bool IsTutorial() { return step < (int)Step.End; }

	/// <summary>
	/// The "...End" checks use &gt;, so they turn true only after the step. For example, at step 11
	/// IsWeaponEnhanceTutorialEnd is false while IsEnableInnWeaponChange is already true.
	/// </summary>
	public bool IsNameInputEnd() { return step > (int)Step.NameInput; }
	public bool IsInGameFirstQuestTutorial() { return IsStep(Step.InGameFirstQuest); }
	public bool IsInGameCharaChangeTutorial() { return IsStep(Step.InGameCharaChange); }
	public bool IsAirisFirstMeet() { return IsStep(Step.AirisFirstMeet); }
	public bool IsWalkPlayer2ndQuestTutorial() { return IsStep(Step.WalkPlayer2ndQuest); }
	public bool IsDeckSelectTutorial() { return IsStep(Step.DeckSelect); }
	public bool IsHelperSelectTutorial() { return IsStep(Step.HelperSelect); }
	public bool IsQuestTutorial() { return IsStep(Step.Quest); }
	public bool IsGachaTutorial() { return IsStep(Step.Gacha); }
	public bool IsGachaCharaExecTutorial() { return IsStep(Step.GachaCharaExec); }
	public bool IsGachaWeaponTutorial() { return IsStep(Step.GachaWeapon); }
	public bool IsWeaponEnhanceTutorial() { return IsStep(Step.WeaponEnhance); }
	public bool IsWeaponEnhanceTutorialEnd() { return step > (int)Step.WeaponEnhance; }
	public bool IsWalkPlayer6thQuestTutorial() { return IsStep(Step.WalkPlayer6thQuest); }
	public bool IsGoToWorldTutorial() { return IsStep(Step.GoToWorld); }
	/// <summary>
	/// Unlike its neighbours this is a reached check, the same as IsEnableTown.
	/// </summary>
	public bool IsTownAppear() { return IsReached(Step.TownAppear); }
	public bool IsTownBuildStartTutorial() { return IsStep(Step.TownBuildStart); }
	public bool IsTownBuildPositionTutorial() { return IsStep(Step.TownBuildPosition); }
	public bool IsTownBuildWaitTutorial() { return IsStep(Step.TownBuildWait); }

	public bool IsEnableQuestGenerate() { return IsReached(Step.DeckSelect); }
	public bool IsEnableInnWeaponChange() { return IsReached(Step.WeaponEnhance); }
	public bool IsEnableInnUnitEnhance() { return IsReached(Step.WeaponEnhance); }
	public bool IsEnableGachaChara() { return IsReached(Step.GachaCharaExec); }
	public bool IsEnableWorld() { return IsReached(Step.GoToWorld); }
	public bool IsEnableTown() { return IsReached(Step.TownAppear); }
	/// <summary>
	/// Opens from End (18), one step before the guild tutorial itself (19).
	/// </summary>
	public bool IsEnableGuild() { return IsReached(Step.End); }

	/// <summary>ギルドのチュートリアルまで来たか</summary>
	public bool IsGuildEnd() { return IsReached(Step.Guild); }
	/// <summary>ギルドクエストまで終わったか</summary>
	public bool IsGuildQuestEnd() { return IsReached(Step.GuildQuestEnd); }
}
