/// <summary>
/// ステージを作る状態: the stage of StageId is built, the party is put at its start and the
/// stage in follows.
/// </summary>
public class StageManagerStateSetting : StageManagerStateBase
{
	/// <summary>作るステージ (-1 は InGameManager.currentStageId)</summary>
	public int StageId { get; set; }

	public StageManagerStateSetting(StageManager sm) : base(sm)
	{
		StageId = -1;
	}

	public override int GetID()
	{
		return (int)StageManager.State.Setting;
	}

	public override void Start()
	{
		int stageId = (StageId >= 0) ? StageId : Singleton<InGameManager>.I.currentStageId;
		owner.BuildStage(stageId);
		owner.PlacePlayers();
	}

	public override IState Update()
	{
		return new StageManagerStateStageIn(owner);
	}
}
