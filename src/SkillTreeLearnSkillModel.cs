/*
 * Holds the learn-skill result next to a static URL. Param starts every list and object non-null,
 * and its skills property returns the same list object as skillTree.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillTreeLearnSkillModel : BaseModel
{
	public static string URL = "ajax/skilltree/learnskill";

	public class Param
	{
		public	List<SkillTreeListModel.Skill> skills{ get { return skillTree; } }
		public	List<SkillTreeListModel.Skill>	skillTree	= new List<SkillTreeListModel.Skill>();
		public	List<ItemModel.Param> items			= new List<ItemModel.Param>();
		public	List<CardModel.Param>	cards			= new List<CardModel.Param>();
		public	UserStatusModel.Param	userStatus		= new UserStatusModel.Param();
		public	DeckUserCardDetailModel.CardDetail	cardDetail	= new DeckUserCardDetailModel.CardDetail();
	}

	public Param result = new Param();
}
