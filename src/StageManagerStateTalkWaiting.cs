/// <summary>
/// 掛け合い待ち: the stage's start event (StartEventId) talk is shown; a tap (or the talk's end)
/// starts the play.
/// </summary>
public class StageManagerStateTalkWaiting : StageManagerStateBase
{
	public StageManagerStateTalkWaiting(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.TalkWaiting;
	}

	public override void Start()
	{
		Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(true);
	}

	public override IState Update()
	{
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			return new StageManagerStatePlaying(owner);
		}
		return this;
	}

	public override void OnExit(IState nextState)
	{
		owner.StartEventId = 0;
		Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);
	}
}
