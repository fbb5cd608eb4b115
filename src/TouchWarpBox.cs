using UnityEngine;

/// <summary>
/// ワープ地点 (the stage's goal, marked on the mini map): the local player touching it moves on
/// to stage stageId, entering at start point startIndex (-1: the stage's own).
/// </summary>
public class TouchWarpBox : MonoBehaviour
{
	public int stageId;
	public int startIndex = -1;

	private bool isWarped;

	void OnTriggerEnter(Collider collider)
	{
		if (isWarped || !Singleton<StageManager>.IsValid() || !Singleton<CharacterManager>.IsValid()) {
			return;
		}
		Character chara = collider.gameObject.GetComponent<Character>();
		if (chara == null) {
			CharacterPushListener listener = collider.gameObject.GetComponent<CharacterPushListener>();
			if (listener != null) chara = listener.parentChara;
		}
		if (chara == null || chara != Singleton<CharacterManager>.I.myChara || chara.IsDead()) {
			return;
		}

		isWarped = true;
		Singleton<StageManager>.I.ChangeStage(stageId, startIndex, transform.forward);
	}
}
