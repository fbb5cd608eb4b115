using UnityEngine;

/// <summary>
/// 協力プレイ: the room owner's character sends its position and direction to every client
/// each EmissionInterval seconds (Coop_Model_Position; the receivers place the character there).
/// </summary>
public class SyncPositionEventEmitter : MonoBehaviour
{
	/// <summary>送信間隔 (秒)</summary>
	public float EmissionInterval = 3.0f;

	private float timer;
	private StageObject owner;

	private void Start()
	{
		owner = GetComponent<StageObject>();
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer < EmissionInterval)
		{
			return;
		}
		timer = 0.0f;
		Emit();
	}

	private void Emit()
	{
		if (owner == null || !Singleton<CoopManager>.IsValid() || !Singleton<StageManager>.IsValid())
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
