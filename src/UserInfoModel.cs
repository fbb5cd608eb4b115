/*
 * Describes the user profile returned by the user info endpoint, plus per-user combat tuning
 * tables sent with it. The static GetMaskedName and several Param members share the reserved
 * SYS_DEFAULT_NAME. A name equal to it is shown as a localized default text, and IsModiedName
 * reports whether the name differs from it. Param's constructor seeds three per-index float
 * tables. Most list fields start empty rather than null, so they can be iterated without null
 * checks.
 */
using System;
using System.Collections.Generic;

public class UserInfoModel : BaseModel {
	public UserInfoModel.Param result = new UserInfoModel.Param();
	public const string SYS_DEFAULT_NAME = "/brarovik_wcat";		// 入力禁止の特殊なユーザー名
	
	public static string URL = "ajax/user/info";
	
	/// <summary>
	/// Only an exact match with the reserved name is replaced. Any other value, including an empty
	/// string, is returned unchanged.
	/// </summary>
	public static string GetMaskedName(string aName){
		if(aName == UserInfoModel.SYS_DEFAULT_NAME){
			return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_DEFAULT_0);
		}else{
			return aName;
		}
	}
	
	[Serializable]
	public class Param {
		public string name = string.Empty;
		public string comment = string.Empty;
		public string lastLogin = string.Empty;
		public string inviteCode = string.Empty;
		public string birthday = string.Empty;
		public bool codeDispFlag = true;
		public int id;
		public int isParentPassSet;
		public int isStopperSet;
		public bool isAdvancedUser;
		public bool isAdvancedUserGoogle;
		public bool isSetGooglePassword;
		public string advancedUserMail;
		public bool inputInviteFlag;
		public bool communityFlag;
		public bool shortageSPisPuniconOpenLonger;
		/// <summary>
		/// Unlike most neighbouring lists, this one has no initializer and stays null until
		/// assigned. hitsDownRate is the same.
		/// </summary>
		public List<XorInt> additionalSPR;			// 追加攻撃時のSPR倍率
		public List<float> sensorRadius = new List<float>();	// センサー時のセンサーの長さ
		
		public List<AdditonalSPRAttacks> additionalSPRAttack = new List<AdditonalSPRAttacks>();
		public List<AttackCancelTimes> pmct = new List<AttackCancelTimes>();
		public List<AttackCancelTimes> expmct = new List<AttackCancelTimes>();
		public List<XorInt> sprCap = new List<XorInt>();
		public List<float> shieldVitalRate = new List<float>();		// シールド時の衝撃率, 最後がシールドスライドアップの値
		public float defDamageCutRate = 0.1f;		// 都市/フィールドで使用。最終ダメージ×この値を減算（最低保証値以下にはならない）
		public XorInt defDamageCutUnderValue = new XorInt(200);	// 都市/フィールドで使用。この値以上の被ダメージの時のみ発動（通常ボスモンスター以上）
		public int icls;							// コラボリーダースキル
		public List<float> hitsDownRate;
		public int rollingToExtinguish;
		/// <summary>
		/// True only for a strictly positive delay, so zero or a negative value disables it.
		/// </summary>
		public bool IsActiveSlowThinkDelay { get { return slowThinkDelayTime > 0.0f; } }
		public float slowThinkDelayTime;
		public bool languageFlag = true;	// 言語設定を変更して依頼か
		public List<float> walkSpeed = new List<float>();
		public List<float> runSpeed = new List<float>();
		public List<ChargeBoost> chargeShotRangeBoost = new List<ChargeBoost>();
		public List<ChargeBoost> chargeActionRangeBoost = new List<ChargeBoost>();
		public List<ChargeBoost> chargeShotAtkBoost = new List<ChargeBoost>();
		public List<float> justTouchLimit = new List<float>();
		public List<ChargeTimes> chargeTime = new List<ChargeTimes>();
		public List<ChargeBestTime> chargeBestTime = new List<ChargeBestTime>();
		public List<float> bowAttenuatorRange = new List<float>();
		public List<float> bowAttenuatorAmp = new List<float>();
		public bool psRateFlag = true;				// PSをON/OFFしているか

		public float badStatusGainMinimum = 0.1f;	// 〇〇耐性の最低保証値
		/// <summary>
		/// Defaults to 1, and the property below treats any non-zero value as true.
		/// </summary>
		public int isShadowCloneGainSP = 1;
		public bool IsShadowCloneGainSP {
			get { return (isShadowCloneGainSP == 0) ? false : true; }
		}
		/// <summary>
		/// These int flags use the same rule: any non-zero value reads as true, and setting writes
		/// 1 or 0.
		/// </summary>
		public bool IsParentPassSet {
			get { return isParentPassSet != 0;}
			set { isParentPassSet = value ? 1 : 0; }
		}
		public bool IsStopperSet {
			get { return isStopperSet != 0;}
			set { isStopperSet = value ? 1 : 0; }
		}
		/// <summary>
		/// True when either of the two advanced-user flags is set.
		/// </summary>
		public bool IsAdvanced {
			get { return isAdvancedUser || isAdvancedUserGoogle; }
		}
		/// <summary>
		/// Also true for an empty name, since only the exact reserved string counts as unchanged.
		/// </summary>
		public bool IsModiedName {
			get { return ( name != SYS_DEFAULT_NAME); }
		}
		public bool IsCoopLeaderSkill {
			get { return icls == 1; }
		}
		public string GetMaskedName() {
			return UserInfoModel.GetMaskedName(name);
		}
	
		// ユグ用の入力ハックを防ぐ為の名前クレンジング
		public string GetSanitizedName() {
			// Both ASCII brackets become full-width brackets, and each closing bracket also gains
			// a trailing tab. For example, "[a]" becomes "［a］\t". A null name would make Replace
			// throw.
			string sanitizing_name = name;
			sanitizing_name = sanitizing_name.Replace("[", "［");
			sanitizing_name = sanitizing_name.Replace("]", "］\t");
			return sanitizing_name;
		}
		
		/// <summary>
		/// Seeds default tables: eight sensorRadius entries, nine shieldVitalRate entries and eight
		/// justTouchLimit entries. The indices are positional, so their order matters to whatever
		/// reads them.
		/// </summary>
		public Param() {
			sensorRadius.AddRange(new float[] { 4.0f, 4.0f, 4.0f, 4.0f, 6.0f, 6.0f, 4.0f, 4.0f});
			shieldVitalRate.AddRange(new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 1.5f, 0.0f, 0.0f, 0.0f, 0.0f, });
			justTouchLimit.AddRange(new float[]{ 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.5f, 0.0f });
		}
		
		/// <summary>
		/// Every ratio defaults to 1, so an unset field leaves gain unchanged when multiplied in.
		/// </summary>
		public class BadstatusGainDownRatio {
			/** 炎状態の低下率(耐性) */
			public float flame = 1f;
			/** 鈍化状態の低下率(耐性) */
			public float slow = 1f;
			/** 麻痺状態の低下率(耐性) */
			public float shock = 1f;
			/** 睡眠状態の低下率(耐性) */
			public float sleep = 1f;
			/** 毒状態の低下率(耐性) */
			public float poison = 1f;
			/** 闇状態の低下率(耐性) */
			public float dark = 1f;
			/** 凍結状態の低下率(耐性) */
			public float freeze = 1f;
			/** 魅惑状態の低下率(耐性) */
			public float faint = 1f;
			/** ノックバック耐性 */
			public float knockback = 1f;
			public float sppoison = 1f;
		}
		
		/// <summary>
		/// Both rates default to 0, meaning no extra damage unless the server sends a value.
		/// </summary>
		public class BadstatusDamageUp {
			/** 凍結状態時のダメージ上昇率 */
			public float freeze = 0.0f;
			/** 睡眠状態時のダメージ上昇率 */
			public float sleep = 0.0f;
		}
		
		public BadstatusGainDownRatio badstatusGainDownRatio = new BadstatusGainDownRatio();
		public BadstatusDamageUp badstatusDamageUp = new BadstatusDamageUp();
		
		// 特殊技補正が変化する技
		public int decoyPlacementMax = 1;
		public int killBuffCountMax = 30;
		public float orchestraTimeMax = 30.0f;
		public float orchestraPointMax = 100.0f;
		public float orchestraUpRateMax = 1.0f;
		public float orchestraCutRateMax = 0.9f;
		public bool forceTargetEffectChangeFlag = true;
	}
	public class AdditonalSPRAttacks {
		public List<XorInt> spr = new List<XorInt>();
	}
	public class AttackCancelTimes {
		public List<float> ct = new List<float>();
	}
	public class ChargeTimes {
		public List<float> ct = new List<float>();
	}
	public class ChargeBestTime {
		public float ct;
		public float lt;
	}
	public class ChargeBoost {
		public List<float> boost = new List<float>();
	}
	
	/// <summary>
	/// Request body for submitting an invite code, with its own endpoint URL.
	/// </summary>
	public class RequestInputInviteCode {
		public static string URL = "ajax/user/inputinvitecode";
		public string inviteCode;
	}
}
