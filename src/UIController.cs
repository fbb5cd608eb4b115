using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The base of a screen (a UI group the out-game manager opens and closes): Open reports through
/// its callback whether the screen could open, and the screen can point tutorial fingers at its
/// objects.
/// </summary>
public class UIController : MonoBehaviour
{
	/// <summary>
	/// A badge (unread mark) on a button.
	/// </summary>
	[Serializable]
	public class UIBadge
	{
	}

	//!< Fingers made by CreateFinger, oldest first.
	private List<UI_Finger> m_Fingers = new List<UI_Finger>();

	/// <summary>
	/// Shows the screen; onComplete (may be null) gets true when it is ready.
	/// </summary>
	public virtual void Open(Action<bool> onComplete)
	{
		gameObject.SetActive(true);
		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	public virtual void Close()
	{
		DestroyFinger(true);
	}

	/// <summary>
	/// Puts a tutorial finger on target (it follows the target and goes away with it). w_r: the
	/// finger comes from the right (false: mirrored, from the left); down: it points down (false:
	/// up); is_anim: it moves; offset_x/y: its offset from the target; name: the finger's object
	/// name when not empty.
	/// </summary>
	protected UI_Finger CreateFinger(GameObject target, bool w_r = true, bool down = true, bool is_anim = true, float offset_x = 0f, float offset_y = 0f, string name = "")
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = new Vector3(w_r ? 1f : -1f, down ? 1f : -1f, 1f);
		if (!string.IsNullOrEmpty(name))
		{
			obj.name = name;
		}
		UI_Finger finger = obj.GetComponent<UI_Finger>();
		finger.m_ConstTarget = target;
		finger.m_ConstOffset = new Vector3(offset_x, offset_y, 0f);
		finger.m_IsAutoDestroy = true;
		if (!is_anim)
		{
			foreach (UITweener tween in obj.GetComponentsInChildren<UITweener>(true))
			{
				tween.enabled = false;
			}
		}
		m_Fingers.RemoveAll(f => f == null);
		m_Fingers.Add(finger);
		return finger;
	}

	/// <summary>
	/// Removes the last finger made, or with is_delete_variety every finger this screen made.
	/// </summary>
	protected void DestroyFinger(bool is_delete_variety)
	{
		m_Fingers.RemoveAll(f => f == null);
		if (m_Fingers.Count == 0)
		{
			return;
		}
		int from = is_delete_variety ? 0 : m_Fingers.Count - 1;
		for (int i = m_Fingers.Count - 1; i >= from; i--)
		{
			Destroy(m_Fingers[i].gameObject);
			m_Fingers.RemoveAt(i);
		}
	}
}
