using System.Collections.Generic;

using Message;

/// <summary>
/// One weapon, as the server sends it in stock lists, rewards and gacha results. The static helpers
/// build the asset paths and look up the default weapon of a weapon type.
/// </summary>
public class WeaponModel : BaseModel
{
	const string ModelPath		= "Weapon/Prefabs/wep_{0:D8}.prefab";
	const string ModelSubPath	= "Weapon/Prefabs/wep_{0:D8}_sub.prefab";
	const string ImagePath		= "Weapon/Textures/icn_wep_{0:D8}.png";

	/// <summary>
	/// Prefab of the weapon model. The sub model is the left-hand one of double swords and gloves.
	/// </summary>
	public static string GetModelPath( int weaponId, bool isSub = false )
	{
		return string.Format( isSub ? ModelSubPath : ModelPath, weaponId );
	}

	public static string GetImagePath( int weaponId )
	{
		return string.Format( ImagePath, weaponId );
	}

	/// <summary>
	/// The default weapon of a weapon type from the environment's default weapon list. With no
	/// entry for the type a plain level 1 weapon of that type is made (id type * 10000 + 1).
	/// </summary>
	public static Param GetDefaultWeapon( Refer.WeaponType weaponType )
	{
		var weapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons;
		if ( weapons != null )
		{
			Param found = weapons.Find( w => w.WeaponType == weaponType );
			if ( found != null )
			{
				return found;
			}
		}
		Param param = new Param();
		param.wId = (int)weaponType * 10000 + 1;
		param.rar = 1;
		param.level = 1;
		param.levelMax = 1;
		return param;
	}

	/// <summary>
	/// How many of the evolve material cost.iId the player owns. Weapons count stock weapons of
	/// that weapon id other than the weapon being evolved and not marked favourite; cards count
	/// stock cards of that card id.
	/// </summary>
	public static int GetEvolveMaterialsNum( Param weapon, EvolveItemParam cost )
	{
		var player = Singleton<GlobalDataManager>.I.m_Player;
		switch ( cost.Type_ )
		{
		case EvolveItemParam.ItemType.Weapon:
			return player.stockWeapons.FindAll( w => w.weaponId == cost.iId && !w.favorite && ( weapon == null || w.uwId != weapon.uwId ) ).Count;
		case EvolveItemParam.ItemType.Card:
			return player.stockCards.FindAll( c => c.cardId == cost.iId ).Count;
		case EvolveItemParam.ItemType.Item:
			return player.GetStockItemNum( cost.iId );
		}
		return 0;
	}

	/// <summary>
	/// 進化素材
	/// </summary>
	[System.Serializable]
	public class EvolveItemParam
	{
		public enum ItemType
		{
			Card	= 1,
			Weapon	= 6,
			Item	= 8,
		}

		/// <summary>素材種別</summary>
		public int type;
		/// <summary>素材ID (アイテムID, 武器ID, カードID)</summary>
		public int iId;
		/// <summary>必要数</summary>
		public int num;

		public ItemType Type_ { get { return (ItemType)type; } }

		public string GetImagePath()
		{
			switch ( Type_ )
			{
			case ItemType.Weapon:
				return WeaponModel.GetImagePath( iId );
			case ItemType.Card:
				return CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, iId );
			}
			return ItemModel.GetImagePath( iId );
		}
	}

	/// <summary>
	/// 武器共通パラメータ
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public enum TradeType
		{
			/// <summary>交換対象外</summary>
			NotCovered	= 0,
			/// <summary>交換対象</summary>
			Covered		= 1,
			/// <summary>交換済み</summary>
			IsExchanged	= 2,
			/// <summary>交換に出せない</summary>
			Excluded	= 3,
		}

		/// <summary>ユーザー固有ID</summary>
		public string uwId = 0.ToString();
		/// <summary>武器マスタID (1万の位が武器種)</summary>
		public int wId = -1;
		public string name = string.Empty;
		public int rar;
		public int level;
		public int levelMax;
		public int atk;
		public int def;
		public int hit;
		public int agi;
		/// <summary>属性 (Refer.ElementType)</summary>
		public int elem;
		/// <summary>属性攻撃値</summary>
		public int elemAtk;
		/// <summary>状態異常 (1:炎 2:氷 3:雷 4:毒 5:暗闇 6:凍結 7:猛毒 8:睡眠)</summary>
		public int stat;
		public int statLv;
		public int statGain;
		public int statVal1;
		public int statVal2;
		public int faint;
		public int knockBack;

		/// <summary>進化段階</summary>
		public int evolStep;
		public int evolMax;
		/// <summary>進化先の武器ID (0: 進化なし)</summary>
		public int evolve;
		public string evolveName = string.Empty;
		public List<EvolveItemParam> itemCost = new List<EvolveItemParam>();

		/// <summary>強化費用</summary>
		public int cMoney;
		/// <summary>進化費用</summary>
		public int eMoney;
		/// <summary>売却額</summary>
		public int sMoney;

		public bool favorite;
		public int tradeType;
		/// <summary>専用装備のカードID (0: 誰でも装備可)</summary>
		public int exclusiveUseCardId;
		public string exclusiveUseCardName = string.Empty;

		/// <summary>武器スキル (wsType 1:アクション 2:パッシブ, wsId -1:なし)</summary>
		public int wsType1;
		public int wsId1 = -1;
		public string wsName1 = string.Empty;
		public string wsDesc1 = string.Empty;
		public int wsSp1;
		public int wsPType1;
		public int wsNum11;
		public int wsNum21;
		public int wsNum31;
		public int wsNum41;
		public int wsNum51 = -1;
		public int wsNum61 = -1;

		public int wsType2;
		public int wsId2 = -1;
		public string wsName2 = string.Empty;
		public string wsDesc2 = string.Empty;
		public int wsSp2;
		public int wsPType2;
		public int wsNum12;
		public int wsNum22;
		public int wsNum32;
		public int wsNum42;
		public int wsNum52 = -1;
		public int wsNum62 = -1;

		public int wsType3;
		public int wsId3 = -1;
		public string wsName3 = string.Empty;
		public string wsDesc3 = string.Empty;
		public int wsSp3;
		public int wsPType3;
		public int wsNum13;
		public int wsNum23;
		public int wsNum33;
		public int wsNum43;
		public int wsNum53 = -1;
		public int wsNum63 = -1;

		public int wsType4;
		public int wsId4 = -1;
		public string wsName4 = string.Empty;
		public string wsDesc4 = string.Empty;
		public int wsSp4;
		public int wsPType4;
		public int wsNum14;
		public int wsNum24;
		public int wsNum34;
		public int wsNum44;
		public int wsNum54 = -1;
		public int wsNum64 = -1;

		public ulong UwId
		{
			get { return ulong.Parse( uwId ); }
			set { uwId = value.ToString(); }
		}

		public int weaponId { get { return wId; } set { wId = value; } }
		public int rarity { get { return rar; } set { rar = value; } }
		public int attack { get { return atk; } }
		public int defense { get { return def; } }

		public Refer.WeaponType WeaponType { get { return (Refer.WeaponType)( wId / 10000 ); } }

		public string GetModelPath( bool isSub = false )
		{
			return WeaponModel.GetModelPath( wId, isSub );
		}

		public string GetImagePath()
		{
			return WeaponModel.GetImagePath( wId );
		}

		public TradeType mTradeType { get { return (TradeType)tradeType; } }

		/// <summary>
		/// Skill slots in use (wsId 0 or above), counted over the four slots.
		/// </summary>
		public int SkillCount
		{
			get
			{
				int count = 0;
				if ( wsId1 >= 0 ) count++;
				if ( wsId2 >= 0 ) count++;
				if ( wsId3 >= 0 ) count++;
				if ( wsId4 >= 0 ) count++;
				return count;
			}
		}

		public bool HasWewponSkill { get { return SkillCount > 0; } }

		public bool HasElementDamage() { return elem != 0 && elemAtk > 0; }

		public bool HasBadStatus() { return stat != 0; }

		public string GetElementName()
		{
			switch ( (Refer.ElementType)elem )
			{
			case Refer.ElementType.Fire:
				return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ELEMENT_FIRE );
			case Refer.ElementType.Water:
				return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ELEMENT_WATER );
			case Refer.ElementType.Thunder:
				return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ELEMENT_THUNDER );
			}
			return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE );
		}

		public string GetBadStatusName()
		{
			switch ( stat )
			{
			case 1: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_BURNING );
			case 2: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_SLOWDOWN );
			case 3: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_SHOCK );
			case 4:
			case 7: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_POISON );
			case 5: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_DARKNESS );
			case 6: return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_FREEZE );
			}
			return Singleton<MessageManager>.I.GetMessage( Common_msg.WEAPON_ADDEFFECT_NONE );
		}

		static readonly string[] ElementSpriteSuffix = { "none", "fire", "water", "thunder", "dark", "light" };
		static readonly string[] BadStatusSpriteSuffix = { "none", "burning", "slowdown", "shock", "poison", "darkness", "freeze", "poison2", "sleep" };

		public string GetSpriteElementName()
		{
			return "icn_elem_" + ( 0 <= elem && elem < ElementSpriteSuffix.Length ? ElementSpriteSuffix[elem] : ElementSpriteSuffix[0] );
		}

		public string GetSpriteBadStatusName()
		{
			return "icn_bad_" + ( 0 <= stat && stat < BadStatusSpriteSuffix.Length ? BadStatusSpriteSuffix[stat] : BadStatusSpriteSuffix[0] );
		}

		/// <summary>
		/// Weapon type icon, the same names the cards use (elm_swd, elm_axe, ...).
		/// </summary>
		public string GetSpriteElmName()
		{
			switch ( WeaponType )
			{
			case Refer.WeaponType.Axe:			return "elm_axe";
			case Refer.WeaponType.Bow:			return "elm_bow";
			case Refer.WeaponType.Rod:			return "elm_rod";
			case Refer.WeaponType.Glove:		return "elm_glv";
			case Refer.WeaponType.Spear:		return "elm_lnc";
			case Refer.WeaponType.DoubleSword:	return "elm_wswd";
			case Refer.WeaponType.RiderLance:	return "elm_ride";
			}
			return "elm_swd";
		}

		/// <summary>
		/// Star sprite for the rarity row. A weapon at its last evolution step shows the evolved
		/// star unless isEvolveStar is false.
		/// </summary>
		public string GetRarityStarSpriteName( bool isEvolveStar = true )
		{
			if ( isEvolveStar && evolMax > 1 && evolStep >= evolMax - 1 )
			{
				return "icn_raritystar_evol";
			}
			return string.Format( "icn_raritystar_{0:00}", rarity );
		}

		/// <summary>
		/// Clips of the weapon's action skills (skill type 1), collected like the card's action
		/// skill clips: every animation of every action of every attack of the skill.
		/// </summary>
		public List<string> GetMotionPathInGame()
		{
			List<string> list = new List<string>();
			if ( wsType1 == 1 ) AddActionSkillMotionPath( wsId1, list );
			if ( wsType2 == 1 ) AddActionSkillMotionPath( wsId2, list );
			if ( wsType3 == 1 ) AddActionSkillMotionPath( wsId3, list );
			if ( wsType4 == 1 ) AddActionSkillMotionPath( wsId4, list );
			return list;
		}

		const string directoryPath = "Character/Animations/Player/";
		const string extention = ".anim";

		private void AddActionSkillMotionPath( int actionSkillId, List<string> list )
		{
			if ( !ActionSkillTable.Datas.ContainsKey( actionSkillId ) ) return;
			ActionSkillTable.Data asTable = ActionSkillTable.Datas[actionSkillId];
			for ( int j = 0; j < asTable.attackIds.Count; j++ )
			{
				int attackId = asTable.attackIds[j];
				if ( !AttackTable.Datas.ContainsKey( attackId ) ) continue;
				var objAction = Singleton<CharacterManager>.I.LoadAction( AttackTable.Datas[attackId].actionId );
				if ( null == objAction ) continue;
				ActionObjectTable action = (ActionObjectTable)objAction;
				foreach ( var i in action.actionObjects )
				{
					if ( string.IsNullOrEmpty( i.animeName ) ) continue;
					list.Add( directoryPath + i.animeName + extention );
					if ( asTable.Touchable )
					{
						for ( int k = 0; k < asTable.TouchActionLength; k++ )
						{
							list.Add( directoryPath + i.animeName + "_tap_" + k + extention );
						}
					}
				}
			}
		}
	}
}
