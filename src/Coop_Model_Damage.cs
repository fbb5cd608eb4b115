using UnityEngine;

/// <summary>
/// ダメージの通信モデル: the finished result of a hit (DamageData), so the receiver applies the
/// same numbers without rolling again. The attacker travels as its stage object id.
/// </summary>
public class Coop_Model_Damage : Coop_Model_Base
{
	public int dv;					//!< ダメージ値
	public int el;					//!< 属性 (Refer.ElementType)
	public int edv;					//!< 属性ダメージ値
	public int sdv;					//!< シールドへのダメージ値
	public Vector3 ap;				//!< 攻撃者の位置
	/// <summary>
	/// -1 means no attacker, or no StageManager when the packet was built.
	/// </summary>
	public int aid = -1;			//!< 攻撃者のステージオブジェクトID
	public int si = -1;				//!< スキルID
	public string hon;				//!< ヒットしたオブジェクト名
	public int he;					//!< ヒットの効き (DamageData.Efficacy)
	public int hef;					//!< ヒットエフェクト
	public int hi;					//!< ヒットID
	public int hse;					//!< ヒットSE (SoundManager.SE)
	public bool ic;					//!< クリティカル
	public bool ig;					//!< ガード
	public bool ipw;				//!< 飛び道具
	public bool ib;					//!< 弓
	public bool iba;				//!< 背後から
	public bool isd;				//!< スリップダメージ
	public bool ide;				//!< 破壊
	public bool ifc;				//!< SP加算なし
	public int hn;					//!< ヒット数
	public bool iid;				//!< 即死
	public int fct;					//!< ダメージ数字の色 (DamageFont.ColorType)
	public float dis;				//!< 距離
	public bool ish;				//!< シールド
	public bool isb;				//!< シールドブレイク
	public int shv;					//!< シールド値
	public bool ibr;				//!< バリア
	public bool iig;				//!< ダメージ無視

	public Coop_Model_Damage()
	{
		packet_type = PACKET_TYPE.DAMAGE;
	}

	public Coop_Model_Damage(DamageData damage) : this()
	{
		dv = damage.DamageValue;
		el = (int)damage.Element;
		edv = damage.ElementDamageValue;
		sdv = damage.ShieldDamageValue;
		ap = damage.AttackerPosition;
		// The attacker is sent as its stage object id, or -1 when there is no attacker or no
		// StageManager.
		aid = (damage.Attacker != null && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObjectId(damage.Attacker) : -1;
		si = damage.SkillId;
		hon = damage.HitObjName;
		he = (int)damage.HitEfficacy;
		hef = damage.HitEffect;
		hi = damage.HitId;
		hse = (int)damage.HitSE;
		ic = damage.IsCritical;
		ig = damage.IsGuard;
		ipw = damage.IsProjectileWeapon;
		ib = damage.IsBow;
		iba = damage.IsBackAttack;
		isd = damage.IsSlipDamage;
		ide = damage.IsDestruct;
		ifc = damage.IsForcedCutSpAdd;
		hn = damage.HitNum;
		iid = damage.IsInstantDeath;
		fct = (int)damage.FontColorType;
		dis = damage.Distance;
		ish = damage.IsShield;
		isb = damage.IsShieldBreak;
		shv = damage.ShieldValue;
		ibr = damage.IsBarrier;
		iig = damage.IsIgnoreDamage;
	}

	/// <summary>受信したダメージを DamageData に戻す</summary>
	public DamageData ConvertToDamageData()
	{
		// A -1 id, or no StageManager, leaves the attacker null in the rebuilt DamageData.
		StageObject attacker = (aid >= 0 && Singleton<StageManager>.IsValid()) ? Singleton<StageManager>.I.GetStageObject(aid) : null;
		DamageData damage = new DamageData();
		// Arguments must stay in DamageData.Setup's order; enums travel as ints and are cast back
		// here.
		damage.Setup(dv, (Refer.ElementType)el, edv, ap, attacker, si, hon, (DamageData.Efficacy)he, hef, hi, (SoundManager.SE)hse, ic, ig, ipw, ib, iba, isd, ide, ifc, hn, iid, (DamageFont.ColorType)fct, dis, ish, isb, shv, ibr, iig);
		// sdv is not one of Setup's parameters, so it is set afterwards.
		damage.ShieldDamageValue = sdv;
		return damage;
	}
}
