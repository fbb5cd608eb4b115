using UnityEngine;

/// <summary>
/// SP減少の通信モデル (SpDamageData). DamageReserves asks the receiver to reduce the reserves'
/// SP too (2P).
/// </summary>
public class Coop_Model_SpDamage : Coop_Model_Base
{
	public int dv;				//!< 減らすSP
	public bool idf;			//!< 表示するか
	public int tt;				//!< 対象 (Refer.AttackTarget)
	public Vector3 ap;			//!< 攻撃者の位置
	public bool dr;				//!< 控えも減らすか

	public Coop_Model_SpDamage()
	{
		packet_type = PACKET_TYPE.SP_DAMAGE;
	}

	public Coop_Model_SpDamage(SpDamageData spDamageData, bool damageReserves) : this()
	{
		dv = spDamageData.DamageValue;
		idf = spDamageData.IsDrawFont;
		tt = (int)spDamageData.TargetType;
		ap = spDamageData.AttackerPosition;
		// ConvertToSpDamageData leaves dr out, so the receiver reads it through DamageReserves.
		dr = damageReserves;
	}

	public bool DamageReserves
	{
		get { return dr; }
		set { dr = value; }
	}

	public SpDamageData ConvertToSpDamageData()
	{
		// The target comes back from its int form as Refer.AttackTarget.
		return new SpDamageData(dv, idf, (Refer.AttackTarget)tt, ap);
	}
}
