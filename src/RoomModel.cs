/*
 * Data shapes for a lobby: result holds a Param with a creation flag, the UserLobby, and quest and
 * location data. Five Request classes each pair a static path with their fields. UserLobby keeps
 * status, hard and eventFlag as ints and exposes bool views over them. UserInfo carries single and
 * array forms of equipment, card and weapon, and searches the array forms by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomModel : BaseModel
{
    public Param result = new Param();

	public RoomModel() {}

	#region Model

	public class Param
	{
		public bool isCreate;
		public UserLobby userLobby;
		public QuestModel.Param questInfo;
		public LocationModel.Param locationInfo;
	}

	public class UserLobby
	{
		/// <summary>
		/// Values for the int status field below; the field stays an int, so code compares it
		/// against these values by casting.
		/// </summary>
		public enum Status
		{
			WAITING = 10,
			APPLIED = 20,
			CANCELED = 30,
			PLAYING = 100,
			ENDED = 200,
		}

		public string id;
		public int hostUserId;
		public List<SlotInfo> slotInfos;
		public int status;
		public int questId;
		public string wsHost;
		public List< int > wsPorts;
		public int expiredAt;
		public string partyNumber;
		public int createPartyVersion;
		public int questSyncVersion;
		/// <summary>
		/// A version of 1 or more counts as synced, so 0 or any negative value gives false.
		/// </summary>
		public bool isQuestSync { get { return questSyncVersion >= 1; } }
		public int hard;
		/// <summary>
		/// Only the exact value 1 counts, so a hard of 2 gives false, as does 0.
		/// </summary>
		public bool isHard { get { return (hard == 1); } }
		public int eventFlag;
		public bool isEvent { get { return (eventFlag == 1); } }
	}

	public class SlotInfo
	{
		public enum Status
		{
			WAITING = 10,
			APPLIED = 20,
		}

		public int status;
		public UserInfo userInfo;
	}

	public class UserInfo
	{
		public int userId;
		public string token;
		public string name;
		public int level;
		public string bpName;

		// 旧システム
		public Equipment equipment;
		public CardModel.Param card;
		public WeaponModel.Param weapon;

		// 新システム
		public Equipment[] equipments;
		public CardModel.Param[] cards;
		public WeaponModel.Param[] weapons;

		/// <summary>
		/// Walks weapons and returns the first entry whose uwId matches. When weapons is null or
		/// nothing matches, it returns whatever WeaponModel.GetDefaultWeapon gives for weaponType
		/// instead.
		/// </summary>
		public WeaponModel.Param GetWeapon( string uwId , Refer.WeaponType weaponType )
		{
			if ( this.weapons != null )
			{
				foreach ( var w in this.weapons )
				{
					if ( w.uwId == uwId )
					{
						return w;
					}
				}
			}
			return WeaponModel.GetDefaultWeapon ( weaponType );
		}

		/// <summary>
		/// Unlike GetWeapon there is no fallback: a null cards array or an unmatched ucId returns
		/// null, so callers must check.
		/// </summary>
		public CardModel.Param GetCard( string ucId )
		{
			if ( this.cards != null )
			{
				foreach ( var v in this.cards )
				{
					if ( v.ucId == ucId )
					{
						return v;
					}
				}
			}
			return null;
		}
	}

	public class Equipment
	{
		public string eid;
		public string ucid;
		public string uwid;
	}

	#endregion
	#region Request

	public class RequestCreate
	{
		public static string path = "ajax/coop/create";
		public int questId;
		public string token;
		public string partyNumber;
		public int gt;
		/// <summary>
		/// gameType reads and writes gt, so both names refer to one stored value.
		/// </summary>
		public int gameType { get { return gt; } set { gt = value; } }
		public int hard;
		public int isGuild;
		public int userLobbyId;
	}

	public class RequestJoinNormal
	{
		public static string path = "ajax/coop/joinnormal";
		public int areaId;
		public int hard;
		public int gt;
		public int gameType { get { return gt; } set { gt = value; } }
	}

	public class RequestJoin
	{
		public static string path = "ajax/coop/apply";
		public int questId;
		public string partyNumber;
		public int gt;
		public int gameType { get { return gt; } set { gt = value; } }
	}

	public class RequestRoomInfo
	{
		public static string path = "ajax/coop/server";
		public string id;
		public int gt;
		public int gameType { get { return gt; } set { gt = value; } }
	}

	public class RequestLeave
	{
		public static string path = "ajax/coop/cancel";
		public string id;
		public int gt;
		public int gameType { get { return gt; } set { gt = value; } }
	}

	#endregion
}
