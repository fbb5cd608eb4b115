/*
 * Two requests, each a static path with a ucId: one greets, the other is sent when a talk event's
 * presentation ends. Result holds the card and an achievements list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

// 挨拶モデル
public class TownCitizenGreetModel : BaseModel
{
	public class RequestGreet
	{
		public static string path = "ajax/city/greet";
		public	string ucId;
	}

	/// <summary> 
	/// 演出終了時通知 
	/// </summary> 
	public class RequestTalkEventEnd 
	{ 
		public static string path = "ajax/city/endtalkevent"; 
		public string ucId; 
	} 

	public class Param
	{
		public	CardModel.Param	card;
		public	List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}
	public Param result = new Param();
}
