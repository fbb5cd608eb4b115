/*
 * Serializable town mission entry that also implements IPresentItemInfo. Values arrive as strings
 * or 0/1 ints and are read through wrappers: Id parses id, the bool properties compare flags with
 * 1, and RewardType casts type. Reward details sit in the comma-separated val string, which the
 * remaining properties split and read by position according to RewardType.
 */
using System;
using UnityTools;
using Random = UnityEngine.Random;

public class TownMissionModel : BaseModel
{
	public	Param result = new Param();

	[System.Serializable]
	public class Param : IPresentItemInfo
	{
		public	string		id = 0.ToString();
		/// <summary>
		/// ulong.Parse throws on text that is not a non-negative integer; setting Id writes the
		/// number back as text.
		/// </summary>
		public	ulong		Id { get { return ulong.Parse( id ); } set { id = value.ToString(); } }
		public	string		name = String.Empty;
		public	string		status = String.Empty;
		public	int			type;
		public	TypeIndex	RewardType
		{
			get{ return (TypeIndex)this.type; }
			set{ this.type = (int)value; }
		}
		public	PresentModel.Param.TypeIndex		PresentType
		{
			// Reads the same type int through PresentModel's enum, with no mapping between the
			// two.
			get { return (PresentModel.Param.TypeIndex)this.type; }
		}
		public	float		progression;
		public	float		Progression { get { return this.progression; } }
		public	int			jumpType;
		public	int			jumpTarget;
		// 進行中
		public	int			isCleared;
		public	bool		IsCleared
		{
			get { return this.isCleared == 1; }
			set { this.isCleared = value ? 1 : 0; }
		}
		public	int			isAchieved;
		public	bool		IsAchieved
		{
			get { return this.isAchieved == 1; }
			set { this.isAchieved = value ? 1 : 0; }
		}
		// 新規報酬
		public	int			isNew;
		public	bool		IsNew
		{
			get { return this.isNew == 1; }
			set { this.isNew = value ? 1 : 0; }
		}
		public	string		timeInfo = String.Empty;
		public	string		val = 0.ToString();
		public	string		present = String.Empty;

		/// <summary>
		/// Card, Weapon and Building give 1. Item reads the second comma field, so "12,3" gives 3.
		/// Any other type parses the whole of val, so "500" gives 500. A failed parse also gives 1.
		/// </summary>
		public int Num
		{
			get
			{
				switch ( this.RewardType )
				{
					case TypeIndex.Card:
					case TypeIndex.Weapon:
					case TypeIndex.Building:
					break;
					case TypeIndex.Gold:
					case TypeIndex.Eather:
					case TypeIndex.Mate:
					case TypeIndex.Crystal:
					default:
					{
						int	n = 0;
						if ( int.TryParse( this.val, out n ) ) { return n; }
					}
					break;
					case TypeIndex.Item:
					{
						var	prms = this.val.Split ( ',' );
						int	n = 0;
						if ( prms.Length > 1 && int.TryParse( prms[1], out n ) ) { return n; }
					}
					break;
				}
				return 1;
			}
		}

		/// <summary>
		/// Card reads the second comma field and Weapon the third, so a weapon val of "7,5,4" gives
		/// 4. Other types and failed parses give -1.
		/// </summary>
		public int Rarity
		{
			get
			{
				switch ( this.RewardType )
				{
					case TypeIndex.Card:
					{
						var	prms = this.val.Split ( ',' );
						int	n = 0;
						if ( int.TryParse( prms[1], out n ) ) { return n; }
					}
					break;
					case TypeIndex.Weapon:
					{
						var	prms = this.val.Split ( ',' );
						int	n = 0;
						if ( int.TryParse( prms[2], out n ) ) { return n; }
					}
					break;
				}
				return -1;
			}
		}

		/// <summary>
		/// Each reads the first comma field only for its own type, else -1; buildingModelId returns
		/// the second field as text, else an empty string.
		/// </summary>
		public int cId { get { switch ( this.RewardType ) { case TypeIndex.Card: { var prms = this.val.Split ( ',' ); int n = 0; if ( int.TryParse( prms[0], out n ) ) { return n; } } break; } return -1; } }
		public int wId { get { switch ( this.RewardType ) { case TypeIndex.Weapon: { var prms = this.val.Split ( ',' ); int n = 0; if ( int.TryParse( prms[0], out n ) ) { return n; } } break; } return -1; } }
		public int iId { get { switch ( this.RewardType ) { case TypeIndex.Item: { var prms = this.val.Split ( ',' ); int n = 0; if ( int.TryParse( prms[0], out n ) ) { return n; } } break; } return -1; } }
		public string buildingModelId { get { switch ( this.RewardType ) { case TypeIndex.Building: { var prms = this.val.Split ( ',' ); if ( prms.Length > 1 ) { return prms[1]; } } break; } return String.Empty; } }

		/// <summary>
		/// Only Weapon yields a level, from the second comma field: "7,5,4" gives 5. Other types, a
		/// single field or a failed parse give -1.
		/// </summary>
		public int Level
		{
			get
			{
				switch ( this.RewardType )
				{
					case TypeIndex.Weapon:
					{
						var	prms = this.val.Split ( ',' );
						int	n = 0;
						if ( prms.Length > 1 && int.TryParse( prms[1], out n ) ) { return n; }
					}
					break;
				}
				return -1;
			}
		}

		public enum TypeIndex
		{
			Card				= 1,
			Gold				= 2,
			Eather				= 3,
			Mate				= 4,
			Crystal				= 5,
			Weapon				= 6,
			Building			= 7,
			Item				= 8,
			Soul				= 9,
			Exp					= 10,
			Sum					= 11,
			Elite				= 100,
		}
	}
}
