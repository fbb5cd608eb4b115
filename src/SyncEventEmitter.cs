using UnityEngine;

/// <summary>
/// 協力プレイ: the room owner's object sends a packet about itself to every client each
/// EmissionInterval seconds, while a coop game and a stage are up.
/// </summary>
public abstract class SyncEventEmitter : MonoBehaviour
{
	/// <summary>送信間隔 (秒)</summary>
	public float EmissionInterval;

	private float timer;

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer < EmissionInterval)
		{
			return;
		}
		timer = 0.0f;
		if (!Singleton<CoopManager>.IsValid() || !Singleton<StageManager>.IsValid())
		{
			return;
		}
		Emit();
	}

	protected abstract void Emit();
}
