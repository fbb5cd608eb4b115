/*
 * Computes a unit's displayed stats from its card, its equipped weapon, town bonuses, guild
 * bonuses and passive skills. Each stat getter adds the card's base and bonus, plus the weapon
 * stat for Atk, Def, Hit and Agi. It then scales that sum by a town rate rebuilt from the
 * add-parameters on every read. The Skilled and Exceed variants apply skill rates and flat skill
 * values on top. Those skill values live in two caches that SetupPassiveSkill fills, so it must
 * run after Card, Weapon and any UserTownParam are set, and again when they change. The weapon and
 * the weapon id each keep separate crusade and normal slots, chosen from global state at access
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitModel : BaseModel
{
	public Param result;

	/// <summary>
	/// Most getters dereference Card, and Atk, Def, Hit and Agi also dereference Weapon, without
	/// null checks; IsValid reports whether both are present.
	/// </summary>
	public class Param
	{
		[Serializable]
		public class TownParamInfo
		{
			public float hp; 

			public float sp; 

			public float atk; 

			public float def; 

			public float hit; 

			public float agi; 
		}

		[Serializable]
		public class SkillParamInfo
		{
			public float hp; 

			public float sp; 

			public float atk; 

			public float def; 

			public float hit; 

			public float agi; 

			public float SpCostReductionRate; 
		}

		/// <summary>
		/// Null until SetupPassiveSkill builds it; each call replaces the list rather than
		/// appending to it.
		/// </summary>
		public List<PassiveSkill> m_passiveSkills { get; private set; }

		public bool isNpc = false;

		/// <summary>
		/// Ids are kept as strings and read as ulong through UeId, UcId and UaId; the default "0"
		/// parses to 0.
		/// </summary>
		public string ueId = 0.ToString();

		public string ucId = 0.ToString();

		/// <summary>
		/// Pending weapon id: the UwId getter moves any non-empty value into uwId2 or ucwId and
		/// clears it, so the default "0" lands in whichever mode's slot is read first.
		/// </summary>
		public string uwId = 0.ToString();

		public string uwId2 = 0.ToString();

		public string ucwId = 0.ToString();

		public string uaId = 0.ToString();

		public int odrNo = -1;

		public CardModel.Param m_CachedCard = null;

		public WeaponModel.Param m_CachedWeapon = null;

		public WeaponModel.Param m_CachedCrusadeWeapon = null;

		/// <summary>
		/// When null, TownParam and SetupPassiveSkill fall back to the player's own addParameter
		/// from GlobalDataManager.
		/// </summary>
		public UserStatusModel.AddParameter UserTownParam = null;

		public TownParamInfo m_CachedTownParam = null;

		public SkillParamInfo m_CachedSkillParam = new SkillParamInfo();

		public SkillParamInfo m_CachedSkillParamExt = new SkillParamInfo();

		public string UwId
		{
			get
			{
				// Example: reading with uwId "0" outside crusade copies "0" into uwId2 and then
				// empties uwId, so later reads skip this block and return the stored slot.
				if (this.uwId != string.Empty)
				{
					if (GlobalDataManager.I.isCrusade)
						this.ucwId = this.uwId;
					else
						this.uwId2 = this.uwId;
				}
				this.uwId = string.Empty;
				return GlobalDataManager.I.isCrusade ? this.ucwId : this.uwId2;
			}
			set
			{
				// The setter drops any pending uwId and writes only the slot for the current mode.
				this.uwId = string.Empty;
				if (GlobalDataManager.I.isCrusade)
					this.ucwId = value;
				else
					this.uwId2 = value;
			}
		}

		public ulong UeId
		{
			// ulong.Parse throws on text that is not an unsigned integer, so any string written
			// directly into ueId must be numeric.
			get { return ulong.Parse(this.ueId); }
			set { ueId = value.ToString(); }
		}

		public ulong UcId
		{
			get { return ulong.Parse(this.ucId); }
			set { ucId = value.ToString(); }
		}

		public ulong UaId
		{
			get { return ulong.Parse(this.uaId); }
			set { uaId = value.ToString(); }
		}

		public int order
		{
			get { return odrNo; }
			set { odrNo = value; }
		}

		public CardModel.Param Card
		{
			get { return this.m_CachedCard; }
			set { m_CachedCard = value; }
		}

		public WeaponModel.Param Weapon
		{
			get
			{
				// Reading also treats an active in-game crusade as crusade mode, while the setter
				// consults only the global flag.
				if (GlobalDataManager.I.isCrusade || (InGameManager.IsValid() && InGameManager.I.IsCrusade))
					return this.m_CachedCrusadeWeapon;
				else
					return this.m_CachedWeapon;
			}
			set
			{
				WeaponModel.Param tmp = value;
				// A null weapon, or one with wId -1, is replaced by the default weapon for the
				// card's weapon type; without a card this only logs an error and stores the value
				// as given.
				if (tmp == null)
				{
					if (this.Card != null)
						tmp = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
					else
						Debug.LogError("[Unit] Default weapon is not found.");
				}
				else if (tmp.wId == -1)
				{
					if (this.Card != null)
						tmp = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
					else
						Debug.LogError("[Unit] Default weapon is not found.");
				}

				if (GlobalDataManager.I.isCrusade)
					this.m_CachedCrusadeWeapon = tmp;
				else
					this.m_CachedWeapon = tmp;
			}
		}

		public TownParamInfo TownParam
		{
			get
			{
				// Rebuilt from scratch on each read, so a value given to the setter is replaced on
				// the next get, and every TownAdd*Rate read repeats all of this work.
				UserStatusModel.AddParameter add = (this.UserTownParam == null) ? GlobalDataManager.I.m_Player.addParameter : this.UserTownParam;
				m_CachedTownParam = new TownParamInfo();

				// These two card ids add the funassyi bonuses to one weapon set and bypass the
				// weapon-type switch.
				if (this.Card.cardId == 10200920)
				{	// [神流の修羅]カードパラメータアップ
					m_CachedTownParam.hp = (float)add.gloveHpUp  + (float)add.funassyiHpUp;
					m_CachedTownParam.sp = (float)add.gloveSpUp	 + (float)add.funassyiSpUp;
					m_CachedTownParam.atk = (float)add.gloveAtkUp + (float)add.funassyiAtkUp;
					m_CachedTownParam.def = (float)add.gloveDefUp + (float)add.funassyiDefUp;
					m_CachedTownParam.hit = (float)add.gloveHitUp + (float)add.funassyiHitUp;
					m_CachedTownParam.agi = (float)add.gloveAgiUp + (float)add.funassyiAgiUp;
				}
				else if (this.Card.cardId == 10100930)
				{	// [神流の鬼神]カードパラメータアップ
					m_CachedTownParam.hp = (float)add.swordHpUp + (float)add.funassyiHpUp;
					m_CachedTownParam.sp = (float)add.swordSpUp	+ (float)add.funassyiSpUp;
					m_CachedTownParam.atk = (float)add.swordAtkUp + (float)add.funassyiAtkUp;
					m_CachedTownParam.def = (float)add.swordDefUp + (float)add.funassyiDefUp;
					m_CachedTownParam.hit = (float)add.swordHitUp + (float)add.funassyiHitUp;
					m_CachedTownParam.agi = (float)add.swordAgiUp + (float)add.funassyiAgiUp;
				}
				else switch (this.Card.WeaponType)
				{
					case Refer.WeaponType.Sword:
						m_CachedTownParam.hp = (float)add.swordHpUp;
						m_CachedTownParam.sp = (float)add.swordSpUp;
						m_CachedTownParam.atk = (float)add.swordAtkUp;
						m_CachedTownParam.def = (float)add.swordDefUp;
						m_CachedTownParam.hit = (float)add.swordHitUp;
						m_CachedTownParam.agi = (float)add.swordAgiUp;
						break;

					case Refer.WeaponType.Glove:
						m_CachedTownParam.hp = (float)add.gloveHpUp;
						m_CachedTownParam.sp = (float)add.gloveSpUp;
						m_CachedTownParam.atk = (float)add.gloveAtkUp;
						m_CachedTownParam.def = (float)add.gloveDefUp;
						m_CachedTownParam.hit = (float)add.gloveHitUp;
						m_CachedTownParam.agi = (float)add.gloveAgiUp;
						break;

					case Refer.WeaponType.Axe:
						m_CachedTownParam.hp = (float)add.axeHpUp;
						m_CachedTownParam.sp = (float)add.axeSpUp;
						m_CachedTownParam.atk = (float)add.axeAtkUp;
						m_CachedTownParam.def = (float)add.axeDefUp;
						m_CachedTownParam.hit = (float)add.axeHitUp;
						m_CachedTownParam.agi = (float)add.axeAgiUp;
						break;

					case Refer.WeaponType.Spear:
						m_CachedTownParam.hp = (float)add.spearHpUp;
						m_CachedTownParam.sp = (float)add.spearSpUp;
						m_CachedTownParam.atk = (float)add.spearAtkUp;
						m_CachedTownParam.def = (float)add.spearDefUp;
						m_CachedTownParam.hit = (float)add.spearHitUp;
						m_CachedTownParam.agi = (float)add.spearAgiUp;
						break;

					case Refer.WeaponType.Bow:
						m_CachedTownParam.hp = (float)add.bowHpUp;
						m_CachedTownParam.sp = (float)add.bowSpUp;
						m_CachedTownParam.atk = (float)add.bowAtkUp;
						m_CachedTownParam.def = (float)add.bowDefUp;
						m_CachedTownParam.hit = (float)add.bowHitUp;
						m_CachedTownParam.agi = (float)add.bowAgiUp;
						break;

					case Refer.WeaponType.Rod:
						m_CachedTownParam.hp = (float)add.rodHpUp;
						m_CachedTownParam.sp = (float)add.rodSpUp;
						m_CachedTownParam.atk = (float)add.rodAtkUp;
						m_CachedTownParam.def = (float)add.rodDefUp;
						m_CachedTownParam.hit = (float)add.rodHitUp;
						m_CachedTownParam.agi = (float)add.rodAgiUp;
						break;

					case Refer.WeaponType.DoubleSword:
						m_CachedTownParam.hp = (float)add.wswordHpUp;
						m_CachedTownParam.sp = (float)add.wswordSpUp;
						m_CachedTownParam.atk = (float)add.wswordAtkUp;
						m_CachedTownParam.def = (float)add.wswordDefUp;
						m_CachedTownParam.hit = (float)add.wswordHitUp;
						m_CachedTownParam.agi = (float)add.wswordAgiUp;
						break;

					case Refer.WeaponType.RiderLance:
						m_CachedTownParam.hp = (float)add.riderHpUp;
						m_CachedTownParam.sp = (float)add.riderSpUp;
						m_CachedTownParam.atk = (float)add.riderAtkUp;
						m_CachedTownParam.def = (float)add.riderDefUp;
						m_CachedTownParam.hit = (float)add.riderHitUp;
						m_CachedTownParam.agi = (float)add.riderAgiUp;
						break;
				}

				// Only the first addExt entry with this card's cardId is added, whereas every
				// matching addTribe entry below adds on. Example: a sword card with swordAtkUp 10,
				// an ext atkUp 5 and one matching tribe atkUp 3 ends with atk 18.
				var ext = add.addExt.Find(x => x.cardId == this.Card.cardId);
				if (ext != null)
				{
					m_CachedTownParam.hp += ext.hpUp;
					m_CachedTownParam.sp += ext.spUp;
					m_CachedTownParam.atk += ext.atkUp;
					m_CachedTownParam.def += ext.defUp;
					m_CachedTownParam.hit += ext.hitUp;
					m_CachedTownParam.agi += ext.agiUp;
				}

				foreach (var tribe in add.addTribe)
				{
					if (this.Card.IsTribe(tribe.tribeType))
					{
						m_CachedTownParam.hp += tribe.hpUp;
						m_CachedTownParam.sp += tribe.spUp;
						m_CachedTownParam.atk += tribe.atkUp;
						m_CachedTownParam.def += tribe.defUp;
						m_CachedTownParam.hit += tribe.hitUp;
						m_CachedTownParam.agi += tribe.agiUp;
					}
				}
				return m_CachedTownParam;
			}
			set { m_CachedTownParam = value; }
		}

		public SkillParamInfo SkillParam
		{
			get { return this.m_CachedSkillParam; }
			set { this.m_CachedSkillParam = value; }
		}

		public SkillParamInfo SkillParamExt
		{
			get { return this.m_CachedSkillParamExt; }
			set { m_CachedSkillParamExt = value; }
		}

		public int Level
		{
			get { return this.Card.level; }
		}

		public string Name
		{
			get { return this.Card.name; }
		}

		public string FullName
		{
			get { return this.Card.FullName; }
		}

		public int HP
		{
			// Base plus bonus scaled by the town rate only; guild and skill bonuses are not
			// included. Example: hp 1000, addHp 100 and town hp 18 give 1100 * 1.18 = 1298.
			get { return Util.DtoI((this.Card.hp + this.Card.addHp) * (1d + TownAddHPRate)); }
		}

		public int SP
		{
			get { return Util.DtoI((this.Card.sp + this.Card.addSp) * (1d + TownAddSPRate)); }
		}

		public int Atk
		{
			// Unlike HP and SP, the weapon stat joins the base before the town rate is applied, so
			// Weapon must be non-null here.
			get { return Util.DtoI((this.Card.atk + this.Card.addAtk + this.Weapon.attack) * (1d + TownAddAtkRate)); }
		}

		public int Def
		{
			get { return Util.DtoI((this.Card.def + this.Card.addDef + this.Weapon.defense) * (1d + TownAddDefRate)); }
		}

		public int Hit
		{
			get { return Util.DtoI((this.Card.hit + this.Card.addHit + this.Weapon.hit) * (1d + TownAddHitRate)); }
		}

		public int Agi
		{
			get { return Util.DtoI((this.Card.agi + this.Card.addAgi + this.Weapon.agi) * (1d + TownAddAgiRate)); }
		}

		public int SkilledHP
		{
			// Adds the skill rate share of HP and the flat value in one conversion. Example: HP
			// 1298, rate 0.1 and value 50 give 1298 + DtoI(179.8).
			get { return HP + Util.DtoI((double)HP * SkillAddHPRate + SkillAddHPValue); }
		}

		public int SkilledSP
		{
			get { return SP + Util.DtoI((double)SP * SkillAddSPRate + SkillAddSPValue); }
		}

		public int SkilledAtk
		{
			// Here the rate is folded into one factor, and the whole sum is converted once.
			get { return Util.DtoI(Atk * (1d + SkillAddAtkRate) + SkillAddAtkValue); }
		}

		public int SkilledDef
		{
			get { return Util.DtoI(Def * (1d + SkillAddDefRate) + SkillAddDefValue); }
		}

		public int SkilledHit
		{
			get { return Util.DtoI(Hit * (1d + SkillAddHitRate) + SkillAddHitValue); }
		}

		public int SkilledAgi
		{
			get { return Util.DtoI(Agi * (1d + SkillAddAgiRate) + SkillAddAgiValue); }
		}

		public int ExceedHP(int exceed)
		{
			// Adds exceed to the base before the town rate, converts, applies the skill rate and
			// the flat value, then converts again. Example: hp 1000, addHp 100, exceed 50 and town
			// rate 0.18 give 1357, which skill rate 0.1 and value 0 turn into DtoI(1492.7).
			return Util.DtoI((Util.DtoI((this.Card.hp + this.Card.addHp + exceed) * (1d + TownAddHPRate)) * (1d + SkillAddHPRate)) + SkillAddHPValue);
		}
		public int ExceedSP(int exceed)
		{
			return Util.DtoI((Util.DtoI((this.Card.sp + this.Card.addSp + exceed) * (1d + TownAddSPRate)) * (1d + SkillAddSPRate)) + SkillAddSPValue);
		}
		public int ExceedAtk(int exceed)
		{
			return Util.DtoI((Util.DtoI((this.Card.atk + this.Card.addAtk + this.Weapon.attack + exceed) * (1d + TownAddAtkRate)) * (1d + SkillAddAtkRate)) + SkillAddAtkValue);
		}
		public int ExceedDef(int exceed)
		{
			return Util.DtoI((Util.DtoI((this.Card.def + this.Card.addDef + this.Weapon.defense + exceed) * (1d + TownAddDefRate)) * (1d + SkillAddDefRate)) + SkillAddDefValue);
		}
		public int ExceedHit(int exceed)
		{
			return Util.DtoI((Util.DtoI((this.Card.hit + this.Card.addHit + this.Weapon.hit + exceed) * (1d + TownAddHitRate)) * (1d + SkillAddHitRate)) + SkillAddHitValue);
		}
		public int ExceedAgi(int exceed)
		{
			return Util.DtoI((Util.DtoI((this.Card.agi + this.Card.addAgi + this.Weapon.agi + exceed) * (1d + TownAddAgiRate)) * (1d + SkillAddAgiRate)) + SkillAddAgiValue);
		}

		public int OptionAddHP
		{
			// Only the bonus amount, with town and guild rates summed and the result converted by
			// Util.Ftoi; guild rates do not enter HP or the other totals.
			get { return Util.Ftoi((this.Card.hp + this.Card.addHp) * (TownAddHPRate + GuildAddHPRate)); }
		}

		public int OptionAddSP
		{
			get { return Util.Ftoi((this.Card.sp + this.Card.addSp) * (TownAddSPRate + GuildAddSPRate)); }
		}

		public int OptionAddAtk
		{
			get { return Util.Ftoi((this.Card.atk + this.Card.addAtk + this.Weapon.attack) * (TownAddAtkRate + GuildAddAtkRate)); }
		}

		public int OptionAddDef
		{
			get { return Util.Ftoi((this.Card.def + this.Card.addDef + this.Weapon.defense) * (TownAddDefRate + GuildAddDefRate)); }
		}

		public int OptionAddHit
		{
			get { return Util.Ftoi((this.Card.hit + this.Card.addHit + this.Weapon.hit) * (TownAddHitRate + GuildAddHitRate)); }
		}

		public int OptionAddAgi
		{
			get { return Util.Ftoi((this.Card.agi + this.Card.addAgi + this.Weapon.agi) * (TownAddAgiRate + GuildAddAgiRate)); }
		}

		public int TownAddHP
		{
			// Town-only share of the bonus, computed on the same base as HP.
			get { return Util.Ftoi((this.Card.hp + this.Card.addHp) * TownAddHPRate); }
		}

		public int TownAddSP
		{
			get { return Util.Ftoi((this.Card.sp + this.Card.addSp) * TownAddSPRate); }
		}

		public int TownAddAtk
		{
			get { return Util.Ftoi((this.Card.atk + this.Card.addAtk + this.Weapon.attack) * TownAddAtkRate); }
		}

		public int TownAddDef
		{
			get { return Util.Ftoi((this.Card.def + this.Card.addDef + this.Weapon.defense) * TownAddDefRate); }
		}

		public int TownAddHit
		{
			get { return Util.Ftoi((this.Card.hit + this.Card.addHit + this.Weapon.hit) * TownAddHitRate); }
		}

		public int TownAddAgi
		{
			get { return Util.Ftoi((this.Card.agi + this.Card.addAgi + this.Weapon.agi) * TownAddAgiRate); }
		}

		public float TownAddHPRate
		{
			// Converts the town percentage to a fraction, so 18 becomes 0.18; each read rebuilds
			// TownParam.
			get { return TownParam.hp / 100; }
		}

		public float TownAddSPRate
		{
			get { return TownParam.sp / 100; }
		}

		public float TownAddAtkRate
		{
			get { return TownParam.atk / 100; }
		}

		public float TownAddDefRate
		{
			get { return TownParam.def / 100; }
		}

		public float TownAddHitRate
		{
			get { return TownParam.hit / 100; }
		}

		public float TownAddAgiRate
		{
			get { return TownParam.agi / 100; }
		}

		public int GuildAddHP
		{
			get { return Util.Ftoi((this.Card.hp + this.Card.addHp) * GuildAddHPRate); }
		}

		public int GuildAddSP
		{
			get { return Util.Ftoi((this.Card.sp + this.Card.addSp) * GuildAddSPRate); }
		}

		public int GuildAddAtk
		{
			get { return Util.Ftoi((this.Card.atk + this.Card.addAtk + this.Weapon.attack) * GuildAddAtkRate); }
		}

		public int GuildAddDef
		{
			get { return Util.Ftoi((this.Card.def + this.Card.addDef + this.Weapon.defense) * GuildAddDefRate); }
		}

		public int GuildAddHit
		{
			get { return Util.Ftoi((this.Card.hit + this.Card.addHit + this.Weapon.hit) * GuildAddHitRate); }
		}

		public int GuildAddAgi
		{
			get { return Util.Ftoi((this.Card.agi + this.Card.addAgi + this.Weapon.agi) * GuildAddAgiRate); }
		}

		public float GuildAddHPRate
		{
			// Guild percentages come straight from the player's guildAddParam, even when
			// UserTownParam is set.
			get { return GlobalDataManager.I.m_Player.guildAddParam.hp / 100f; }
		}

		public float GuildAddSPRate
		{
			get { return GlobalDataManager.I.m_Player.guildAddParam.sp / 100f; }
		}

		public float GuildAddAtkRate
		{
			get { return GlobalDataManager.I.m_Player.guildAddParam.atk / 100f; }
		}

		public float GuildAddDefRate
		{
			get { return GlobalDataManager.I.m_Player.guildAddParam.def / 100f; }
		}

		public float GuildAddHitRate
		{
			get { return GlobalDataManager.I.m_Player.guildAddParam.hit / 100f; }
		}

		public float GuildAddAgiRate
		{
			get { return GlobalDataManager.I.m_Player.guildAddParam.agi / 100f; }
		}

		public int SkillAddHP
		{
			// Skill bonus computed over HP, which already includes the town rate.
			get { return Util.Ftoi((HP * SkillAddHPRate) + SkillAddHPValue); }
		}

		public int SkillAddSP
		{
			get { return Util.Ftoi((SP * SkillAddSPRate) + SkillAddSPValue); }
		}

		public int SkillAddAtk
		{
			get { return Util.Ftoi((Atk * SkillAddAtkRate) + SkillAddAtkValue); }
		}

		public int SkillAddDef
		{
			get { return Util.Ftoi((Def * SkillAddDefRate) + SkillAddDefValue); }
		}

		public int SkillAddHit
		{
			get { return Util.Ftoi((Hit * SkillAddHitRate) + SkillAddHitValue); }
		}

		public int SkillAddAgi
		{
			get { return Util.Ftoi((Agi * SkillAddAgiRate) + SkillAddAgiValue); }
		}

		public float SkillAddHPRate
		{
			// These rates are filled by SetupParameterFromPassiveSkill and stay 0 until it runs.
			get { return SkillParam.hp; }
		}

		public float SkillAddSPRate
		{
			get { return SkillParam.sp; }
		}

		public float SkillAddAtkRate
		{
			get { return SkillParam.atk; }
		}

		public float SkillAddDefRate
		{
			get { return SkillParam.def; }
		}

		public float SkillAddHitRate
		{
			get { return SkillParam.hit; }
		}

		public float SkillAddAgiRate
		{
			get { return SkillParam.agi; }
		}

		public float SkillAddHPValue
		{
			// Flat amounts from the Ext cache; they are added after the rate is applied.
			get { return SkillParamExt.hp; }
		}

		public float SkillAddSPValue
		{
			get { return SkillParamExt.sp; }
		}

		public float SkillAddAtkValue
		{
			get { return SkillParamExt.atk; }
		}

		public float SkillAddDefValue
		{
			get { return SkillParamExt.def; }
		}

		public float SkillAddHitValue
		{
			get { return SkillParamExt.hit; }
		}

		public float SkillAddAgiValue
		{
			get { return SkillParamExt.agi; }
		}

		public float SkillSpCostReductionRate
		{
			get { return SkillParam.SpCostReductionRate; }
		}
		public bool SkillIsSpCostResuction
		{
			// True only for a positive net reduction; a net leak gives a negative rate and false.
			get { return this.SkillSpCostReductionRate > 0 ? true : false; }
		}

		public bool isSkilledTotalParam
		{
			get
			{
				// Agi is left out, as it is in TotalParam and SkilledTotalParam, and flat skill
				// values alone never make this true.
				return ((SkillAddHPRate > 0f) || (SkillAddSPRate > 0f) ||
						(SkillAddAtkRate > 0f) || (SkillAddDefRate > 0f) ||
						(SkillAddHitRate > 0f));
			}
		}

		public int TotalParam
		{
			get { return HP + SP + Atk + Def + Hit; }
		}

		public int SkilledTotalParam
		{
			get { return SkilledHP + SkilledSP + SkilledAtk + SkilledDef + SkilledHit; }
		}

		public

			bool IsValid()
		{
			// Weapon is read through the mode-dependent getter, so a unit can be valid in one mode
			// and not in the other.
			if (this.Card == null || this.Weapon == null)
			{
				return false;
			}
			if (this.Card.cId <= 0)
			{
				return false;
			}
			return true;
		}

		public void SetupPassiveSkill()
		{
			// Card and Weapon are dereferenced without checks, so both must be set before this
			// runs.
			m_passiveSkills = new List<PassiveSkill>();

			// カードスキル生成
			if (this.Card.ps1Id != -1)
			{
				// Card skill slots whose id is -1 are treated as empty and skipped.
				var passiveSkill = new PassiveSkill(this.Card.ps1Id, this.Card.ps1Name, this.Card.ps1Desc, (int)this.Card.ps1Type, this.Card.ps1Num1, this.Card.ps1Num2, this.Card.ps1Num3, this.Card.ps1Num4, this.Card.ps1Num5, this.Card.ps1Num6);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			if (this.Card.ps2Id != -1)
			{
				var passiveSkill = new PassiveSkill(this.Card.ps2Id, this.Card.ps2Name, this.Card.ps2Desc, (int)this.Card.ps2Type, this.Card.ps2Num1, this.Card.ps2Num2, this.Card.ps2Num3, this.Card.ps2Num4, this.Card.ps2Num5, this.Card.ps2Num6);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			if (this.Card.ps3Id != -1)
			{
				var passiveSkill = new PassiveSkill(this.Card.ps3Id, this.Card.ps3Name, this.Card.ps3Desc, (int)this.Card.ps3Type, this.Card.ps3Num1, this.Card.ps3Num2, this.Card.ps3Num3, this.Card.ps3Num4, this.Card.ps3Num5, this.Card.ps3Num6);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			// ウェポンスキル生成
			if (this.Weapon.wsType1 == 2)
			{
				// Only weapon skill slots whose wsType is 2 become passive skills; other types are
				// skipped.
				var passiveSkill = new PassiveSkill(this.Weapon.wsId1, this.Weapon.wsName1, this.Weapon.wsDesc1, (int)this.Weapon.wsPType1, this.Weapon.wsNum11, this.Weapon.wsNum21, this.Weapon.wsNum31, this.Weapon.wsNum41, this.Weapon.wsNum51, this.Weapon.wsNum61);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			if (this.Weapon.wsType2 == 2)
			{
				var passiveSkill = new PassiveSkill(this.Weapon.wsId2, this.Weapon.wsName2, this.Weapon.wsDesc2, (int)this.Weapon.wsPType2, this.Weapon.wsNum12, this.Weapon.wsNum22, this.Weapon.wsNum32, this.Weapon.wsNum42, this.Weapon.wsNum52, this.Weapon.wsNum62);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			if (this.Weapon.wsType3 == 2)
			{
				var passiveSkill = new PassiveSkill(this.Weapon.wsId3, this.Weapon.wsName3, this.Weapon.wsDesc3, (int)this.Weapon.wsPType3, this.Weapon.wsNum13, this.Weapon.wsNum23, this.Weapon.wsNum33, this.Weapon.wsNum43, this.Weapon.wsNum53, this.Weapon.wsNum63);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}
			if (this.Weapon.wsType4 == 2)
			{
				var passiveSkill = new PassiveSkill(this.Weapon.wsId4, this.Weapon.wsName4, this.Weapon.wsDesc4, (int)this.Weapon.wsPType4, this.Weapon.wsNum14, this.Weapon.wsNum24, this.Weapon.wsNum34, this.Weapon.wsNum44, this.Weapon.wsNum54, this.Weapon.wsNum64);
				((List<PassiveSkill>)m_passiveSkills).Add(passiveSkill);
			}

			// 日替わり or ソロチャレンジのスキル生成
			UserStatusModel.AddParameter addParam = (UserTownParam == null) ? GlobalDataManager.I.m_Player.addParameter : UserTownParam;
			// Uses the same add-parameter source as TownParam, so the daily or challenge skills
			// follow UserTownParam when it is set.
			List<UserStatusModel.AddPassiveSkill> addPS = addParam.addPS;
			if (addPS != null)
			{
				for (int i = 0; i < addPS.Count; i++) 
				{
					UserStatusModel.AddPassiveSkill skill = addPS[i];
					if (skill != null)
					{
                        bool haveSkill = false;
                        // A non-zero allFlag grants the skill to every unit. Otherwise only the
                        // first non-empty list among cardIds, tribeTypes and jobTypes decides, and
                        // the lists after it are ignored.
                        if (skill.allFlag == 0)
                        {
                            if (skill.cardIds != null && skill.cardIds.Count > 0)
                            {
                                for (int j = 0; j < skill.cardIds.Count; j++ )
                                {
                                    int cid = skill.cardIds[j];
                                    // Compared with Card.cId.
                                    if (cid == this.Card.cId)
                                    {
                                        haveSkill = true;
                                        break;
                                    }
                                }
                            }
                            else if (skill.tribeTypes != null && skill.tribeTypes.Count > 0)
                            {
                                for (int j = 0; j < skill.tribeTypes.Count; j++)
                                {
                                    int tribeType = skill.tribeTypes[j];
                                    // A match on either of the card's two tribe types is enough.
                                    if (tribeType == this.Card.tribeType1 || tribeType == this.Card.tribeType2)
                                    {
                                        haveSkill = true;
                                        break;
                                    }
                                }
                            }
                            else if (skill.jobTypes != null && skill.jobTypes.Count > 0)
                            {
                                for (int j = 0; j < skill.jobTypes.Count; j++)
                                {
                                    int jobType = skill.jobTypes[j];
                                    // Job types are compared with the integer value of the card's
                                    // weapon type.
                                    if (jobType == (int)this.Card.WeaponType)
                                    {
                                        haveSkill = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            haveSkill = true;
                        }

                        if (haveSkill)
                        {
                            // スキル生成
                            var passiveSkill = new PassiveSkill(
                                skill.psId,
                                skill.psName,
                                skill.psDesc,
                                skill.psType,
                                skill.psNum1,
                                skill.psNum2,
                                skill.psNum3,
                                skill.psNum4,
                                skill.psNum5,
                                skill.psNum6
                                );

                            m_passiveSkills.Add(passiveSkill);
                        }
					}
				}
			}
			//スキルから影響受けるパラメータ(UI用)を、セットアップ
			SetupParameterFromPassiveSkill();
		}

		/// <summary>
		/// Example: sp 30 at rate 0.25 gives 22.5, which is truncated to 22. At the capped rate 1
		/// the cost is 0, and a net rate of -0.2 raises it to 36.
		/// </summary>
		public int GetSPCostWithPassiveSkill(int sp)
		{
			float reductionRate = 1.0f - SkillSpCostReductionRate;
			float reducedSpCost = sp * reductionRate;
			return ((int)reducedSpCost);
		}

		private void SetupParameterFromPassiveSkill()
		{
			// Resets both caches first, so repeated setup calls do not accumulate onto earlier
			// totals.
			m_CachedSkillParam.hp = 0.0f;
			m_CachedSkillParam.sp = 0.0f;
			m_CachedSkillParam.atk = 0.0f;
			m_CachedSkillParam.def = 0.0f;
			m_CachedSkillParam.hit = 0.0f;
			m_CachedSkillParam.SpCostReductionRate = 0.0f;
			m_CachedSkillParamExt.hp = 0.0f;
			m_CachedSkillParamExt.sp = 0.0f;
			m_CachedSkillParamExt.atk = 0.0f;
			m_CachedSkillParamExt.def = 0.0f;
			m_CachedSkillParamExt.hit = 0.0f;
			if (m_passiveSkills == null)
			{
				return;
			}

			// SpOffRate adds to and SpLeakRate subtracts from a single net reduction rate.
			foreach (var skill in m_passiveSkills)
			{
				m_CachedSkillParam.hp += skill.HpUpRate;
				m_CachedSkillParam.sp += skill.SpUpRate;
				m_CachedSkillParam.atk += skill.AtkUpRate;
				m_CachedSkillParam.def += skill.DefUpRate;
				m_CachedSkillParam.hit += skill.HitUpRate;
				m_CachedSkillParamExt.hp += skill.HpUpValue;
				m_CachedSkillParamExt.sp += skill.SpUpValue;
				m_CachedSkillParamExt.atk += skill.AtkUpValue;
				m_CachedSkillParamExt.def += skill.DefUpValue;
				m_CachedSkillParamExt.hit += skill.HitUpValue;
				m_CachedSkillParam.SpCostReductionRate += skill.SpOffRate;
				m_CachedSkillParam.SpCostReductionRate -= skill.SpLeakRate;
			}

			// Capped at 1, so a full reduction costs 0; there is no lower bound, so leaks can push
			// the rate negative.
			if (m_CachedSkillParam.SpCostReductionRate > 1.0f)
			{
				m_CachedSkillParam.SpCostReductionRate = 1.0f;
			}
		}
	}
}
