using UnityEngine;

/// <summary>
/// コンティニュー: the whole party is down; the revive dialog for the leader is offered. A revive
/// goes back to the play, a refusal fails the stage.
/// </summary>
public class StageManagerStateContinue : StageManagerStateBase
{
	private bool isAnswered;
	private bool isContinue;

	public StageManagerStateContinue(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return (int)StageManager.State.Continue;
	}

	public override void Start()
	{
		InGameManager igm = Singleton<InGameManager>.I;
		int slotNo = (int)InGameManager.PartyMemberType.Leader;
		Player player = igm.players[slotNo];
		string name = (player != null && player.unit != null) ? player.unit.Name : string.Empty;
		int cost = (igm.generate != null) ? igm.generate.continueCostList.one : 0;
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REVIVAL_QUESTION), cost, name, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		igm.ShowRevivePlayerDialog(slotNo, message, (bool ret) =>
		{
			isAnswered = true;
			isContinue = ret;
		});
	}

	public override IState Update()
	{
		if (!isAnswered)
		{
			return this;
		}
		if (!isContinue)
		{
			owner.FailStage();
			return this;
		}
		InGameManager igm = Singleton<InGameManager>.I;
		int slotNo = (int)InGameManager.PartyMemberType.Leader;
		InGameManager.AppearPlayerInfo info = new InGameManager.AppearPlayerInfo();
		info.noDamageTimer = 2.0f;
		igm.AppearPlayer(slotNo, info);
		return new StageManagerStatePlaying(owner);
	}
}
