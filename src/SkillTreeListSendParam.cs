/*
 * Skill tree list request fields; ucId starts as an empty string.
 */
using UnityEngine;
using System;

public class SkillTreeListSendParam
{
	public	string ucId = String.Empty;
}
