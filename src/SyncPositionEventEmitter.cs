using UnityEngine;

/// <summary>
/// 協力プレイ: the room owner's character sends its position and direction to every client
/// each EmissionInterval seconds (Coop_Model_Position; the receivers place the character there).
/// </summary>
public class SyncPositionEventEmitter : SyncEventEmitter
{
	private StageObject owner;

	public SyncPositionEventEmitter()
	{
		EmissionInterval = 3.0f;
	}

	private void Start()
	{
		owner = GetComponent<StageObject>();
	}

	protected override void Emit()
	{
		if (owner == null)
		{
			return;
		}
		Coop_Model_Position model = new Coop_Model_Position();
		model.position = owner.transform.position;
		model.direction = owner.transform.rotation.eulerAngles.y;
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(model);
	}
}
