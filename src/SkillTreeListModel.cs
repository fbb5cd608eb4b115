/*
 * Serializable skill tree data with a static URL. Param holds the Skill list, a card detail,
 * exceed costs and exceed stat bonuses, with skills returning the same list as skillTree. Each
 * Skill stores its learn status as an int with an enum view, a grid position and a learnCost of
 * crystals, soul and items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityTools;

public class SkillTreeListModel : BaseModel
{
	public	Param	result	= new Param();

	public static string URL = "ajax/skilltree/list";

	[Serializable]
	public class Param
	{
		public List<Skill>	skills{ get { return skillTree; } }
		public	List<Skill>			skillTree	= new List<Skill>();
		public	DeckUserCardDetailModel.CardDetail		cardDetail	= new DeckUserCardDetailModel.CardDetail();
		public	List<ExceedCost>	exceedCost	= new List<ExceedCost>();
		public	ExceedAddParam		exceedAddParam	= new ExceedAddParam();
	}

	// スキル情報
	[Serializable]
	public class Skill
	{
		public	int		no;
		/// <summary>
		/// Maps posX to x and posZ to y with z fixed at 0, so posX 3 and posZ 5 give (3, 5, 0).
		/// </summary>
		public Vector3	pos {get{return new Vector3(posX, posZ,0);}}
		/// <summary>
		/// Casts the int learnStatus both ways, so any int, even one outside 0 to 2, passes through
		/// unchanged.
		/// </summary>
		public	LearnStatusIndex	LearnStatus
		{
			get{ return (LearnStatusIndex)this.learnStatus; }
			set{ this.learnStatus = (int)value; }
		}
		public	int		learnStatus;
		public	int		type;
		public	string	typeName;
		public	int		effectType;
		public	string	effectTypeName;
		public	int		baseVal;
		public	int		posX;
		public	int		posZ;
		public	int		prevNo;

		public	enum	LearnStatusIndex
		{
			Lock			= 0,
			Learnable		= 1,
			Learned			= 2,
		}

		public	bool	IsLearned()
		{
			return ( this.LearnStatus == LearnStatusIndex.Learned );
		}

		[Serializable]
		public class LearnCost
		{
			public	int	crystalNum;
			public	int	soul;

			public	List<ItemModel.Param>	items { get { return itemCost; } }
			public	List<ItemModel.Param>	itemCost	= new List<ItemModel.Param>();
		}
		public	LearnCost	learnCost	= new LearnCost();
	}

	[Serializable]
	public class ExceedCost
	{
		public	int		exceedType;
		public	int		iId;
		public	string	name;
		public	int		num;
	}

	[Serializable]
	public class ExceedAddParam
	{
		public	int	hp;
		public	int	sp;
		public	int	atk;
		public	int	def;
		public	int	hit;
		public	int	agi;
	}
}
