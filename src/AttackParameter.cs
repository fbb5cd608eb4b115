/*
 * Serializable plain data blocks for the damage formula, shown in the Inspector: integer block
 * values per weapon attribute, per element and per status ailment, plus per-element invalid flags.
 * They have no behavior of their own, and the code that reads these values decides what each
 * number means.
 */
using System;
using UnityEngine;

/// <summary>
/// ダメージ計算式パラメータブロック
/// </summary>
[Serializable]	// インスペクタに表示するために必要
public class WeaponAttributeBlock {
	public int SlashBlock;
	public int BeatBlock;
	public int StabBlock;
	public int MagicBlock;
}

/// <summary>
/// ダメージ計算式パラメータブロック
/// </summary>
[Serializable]	// インスペクタに表示するために必要
public class AttributeBlock {
	public int FireBlock;
	public int WaterBlock;
	public int ThunderBlock;
	public int DarkBlock;
	public int LightBlock;
}

/// <summary>
/// 属性無効フィールド
/// </summary>
[Serializable]
public class ElementInvalid {
	public bool IsFireInvalid;		//!< 炎属性無効か
	public bool IsWaterInvalid;		//!< 水属性無効か
	public bool IsThunderInvalid;	//!< 雷属性無効か
	public bool IsDarkInvalid;		//!< 闇属性無効か
	public bool IsLightInvalid;		//!< 光属性無効か
}

/// <summary>
/// 状態異常無効フィールド
/// </summary>
[Serializable]
public class StatusAilmentsBlock {
	public int faint;
	public int flame;
	public int slow;
	public int shock;
	public int poison;
	public int spPoison;
	public int skillBan;
	public int conversion;
	public int dark;
	public int freeze;
	public int sleep;
	/// <summary>
	/// Starts as three zeros, so a fresh instance can be indexed from 0 to 2 before anything
	/// assigns it.
	/// </summary>
	public int[] knockBack = new int[3];
}
