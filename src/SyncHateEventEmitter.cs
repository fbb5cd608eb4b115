using UnityEngine;

/// <summary>
/// 協力プレイ: the room owner's character sends its whole hate list to every client each
/// EmissionInterval seconds (Coop_Model_Hate; the receivers replace their list with it).
/// </summary>
public class SyncHateEventEmitter : MonoBehaviour
{
	/// <summary>送信間隔 (秒)</summary>
	public float EmissionInterval = 10.0f;

	private float timer;
	private Character owner;

	private void Start()
	{
		owner = GetComponent<Character>();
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
		Coop_Model_Hate model = new Coop_Model_Hate();
		model.HateMap = owner.HateMap;
		model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Hate>(model);
	}
}
