using UnityEngine;

/// <summary>
/// 協力プレイ: the room owner's character sends its whole hate list to every client each
/// EmissionInterval seconds (Coop_Model_Hate; the receivers replace their list with it).
/// </summary>
public class SyncHateEventEmitter : SyncEventEmitter
{
	private Character owner;

	public SyncHateEventEmitter()
	{
		EmissionInterval = 10.0f;
	}

	private void Start()
	{
		owner = GetComponent<Character>();
	}

	protected override void Emit()
	{
		if (owner == null)
		{
			return;
		}
		Coop_Model_Hate model = new Coop_Model_Hate();
		model.HateMap = owner.HateMap;
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Hate>(model);
	}
}
