/*
 * Learn-skill request fields; ucId starts as an empty string.
 */
using UnityEngine;
using System;

public class SkillTreeLearnSkillSendParam
{
	public int no;
	public string ucId = String.Empty;
	public int useCrystalFlag;
	public int nowCrystal;
}
