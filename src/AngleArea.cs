using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 扇状のエリア (prefab "Common/Prefabs/AngleArea"): a fan of degree degrees and radius world units
/// around its owner's forward, used as a monster's sight (SensorArea), as the reach of area attacks
/// and as the zone of floor gimmicks. It tells which characters and stage objects stand inside.
/// </summary>
public class AngleArea : MonoBehaviour
{
	/// <summary>Which objects the Get*Inside calls keep (owner: the area's owner).</summary>
	public delegate bool Filter(StageObject owner, StageObject obj);

	public StageObject owner;
	public Color color = Color.white;
	/// <summary>半径 (world units)</summary>
	public float radius;
	/// <summary>角度 (360 is a full circle)</summary>
	public float degree = 360f;
	/// <summary>Radius a growing area reaches (OnUpdateCreateRadius).</summary>
	public float endValue;

	/// <summary>Keeps everything but the owner.</summary>
	public bool FilterOwner(StageObject owner, StageObject obj)
	{
		return obj != owner;
	}

	/// <summary>Keeps the objects of other teams than the owner's.</summary>
	public bool FilterOtherTeamId(StageObject owner, StageObject obj)
	{
		if (owner == null) {
			return true;
		}
		return obj != owner && obj.TeamID != owner.TeamID;
	}

	/// <summary>Whether a circle of the given radius at position overlaps the fan.</summary>
	public bool IsInside(Vector3 position, float targetRadius)
	{
		Vector3 diff = position - transform.position;
		diff.y = 0f;
		float distance = diff.magnitude;
		if (distance > radius + targetRadius) {
			return false;
		}
		if (degree >= 360f || distance <= targetRadius) {
			return true;
		}
		Vector3 forward = transform.forward;
		forward.y = 0f;
		if (forward.sqrMagnitude <= 0f) {
			return true;
		}
		return Vector3.Angle(forward, diff) <= degree * 0.5f;
	}

	public bool IsInside(Character.ExtWeakPointInfo info)
	{
		if (info.transform == null) {
			return false;
		}
		return IsInside(info.transform.position, info.radius);
	}

	public bool IsInside(StageObject obj)
	{
		return IsInside(obj.myTransform.position, obj.GetRadius());
	}

	public List<Character> GetCharactersInside(Filter filter)
	{
		List<Character> list = new List<Character>();
		GetCharactersInside(ref list, filter);
		return list;
	}

	/// <summary>Fills list with the living-scene characters inside that pass filter (null: all).</summary>
	public void GetCharactersInside(ref List<Character> list, Filter filter)
	{
		if (!Singleton<CharacterManager>.IsValid()) {
			return;
		}
		foreach (Character chara in Singleton<CharacterManager>.I.characters) {
			if (chara == null || !chara.gameObject.activeInHierarchy) continue;
			if (filter != null && !filter(owner, chara)) continue;
			if (!IsInside(chara)) continue;
			list.Add(chara);
		}
	}

	/// <summary>The stage objects (placement objects and the like) inside that pass filter.</summary>
	public List<StageObject> GetStageObjectsInside(Filter filter)
	{
		List<StageObject> list = new List<StageObject>();
		if (!Singleton<StageManager>.IsValid()) {
			return list;
		}
		foreach (StageObject obj in Singleton<StageManager>.I.stageObjects) {
			if (obj == null || obj is Character || !obj.gameObject.activeInHierarchy) continue;
			if (filter != null && !filter(owner, obj)) continue;
			if (!IsInside(obj)) continue;
			list.Add(obj);
		}
		return list;
	}

	public void GetPlacementObjectsInside(ref List<PlacementObject> list)
	{
		foreach (StageObject obj in GetStageObjectsInside(FilterOwner)) {
			PlacementObject po = obj as PlacementObject;
			if (po != null) {
				list.Add(po);
			}
		}
	}

	/// <summary>iTween onupdate: a full circle grows from 0 to endValue.</summary>
	private void OnUpdateCreateRadius(float value)
	{
		radius = endValue * value;
		transform.localScale = Vector3.one * radius;
	}

	/// <summary>iTween onupdate: fades out.</summary>
	private void OnUpdateErase(float value)
	{
		if (renderer != null && renderer.material != null) {
			Color c = color;
			c.a = color.a * (1f - value);
			renderer.material.color = c;
		}
	}

	/// <summary>iTween oncomplete: gone.</summary>
	private void OnCompleteErase()
	{
		Destroy(gameObject);
	}
}
