/*
 * Holds a user's guild membership record together with that user's profile, status and equipped
 * unit. The Unit property patches the unit before returning it: a missing card or weapon, or one
 * with a non-positive id, is replaced by the separately held card and weapon fields.
 */
using System;

public class UserGuildInfoModel : BaseModel {
	[Serializable]
	public class Param {
		public class GuildInfo {
			public Int32 userId;
			public Int32 guildId;
			/** 役職 */
			public Int32 role;
			/** ギルド貢献度ランキング順位 */
			public Int32 ranking;
			/** 貢献度ランキングポイント */
			public Int32 rankingPoint;
			/** フォロー中かどうか */
			public Boolean following;
		}
		
		public UserGuildInfoModel.Param.GuildInfo guildInfo;
		public UserInfoModel.Param userInfo = new UserInfoModel.Param();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UnitModel.Param equipment = new UnitModel.Param();
		public CardModel.Param card = new CardModel.Param();
		public WeaponModel.Param weapon = new WeaponModel.Param();
		
		/// <summary>
		/// The getter changes equipment in place, so after the first read the card and weapon
		/// fields stay attached. For example, a card with UcId 0 is swapped for the card field.
		/// </summary>
		public UnitModel.Param Unit {
			get {
				if (equipment.Card == null || equipment.Card.UcId <= 0) {
					equipment.Card = card;
				}
				if (equipment.Weapon == null || equipment.Weapon.UwId <= 0) {
					equipment.Weapon = weapon;
				}
				return equipment;
			}
			set {
				equipment = value;
			}
		}
	}
	
	/** 役職 */
	public enum UserGuildRole {
		Member  = 0,
		Master  = 1,
		SubMaster = 2
	}
}
