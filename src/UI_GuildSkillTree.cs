using UnityEngine;
using System;

/// <summary>
/// The guild skill tree. Screens may listen to it being shown and closed; the area screen clears
/// both listeners when it goes.
/// </summary>
public class UI_GuildSkillTree : MonoBehaviour
{
	public static Action OnGuildSkillTreeShowing;
	public static Action OnGuildSkillTreeClosing;

	void OnEnable()
	{
		if (OnGuildSkillTreeShowing != null)
		{
			OnGuildSkillTreeShowing();
		}
	}

	void OnDisable()
	{
		if (OnGuildSkillTreeClosing != null)
		{
			OnGuildSkillTreeClosing();
		}
	}
}
