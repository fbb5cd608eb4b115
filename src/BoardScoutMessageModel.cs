/*
 * Reply for a board scout message, returning the message text and the updated party unread count.
 */
using UnityEngine;
using System;
using JsonFx.Serialization;

public class BoardScoutMessageModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>メッセージ内容</summary>
		public string message = null;
		/// <summary>未読件数</summary>
		public int partyUnreadCount = 0;
	}
	public static string URL = "ajax/board/scout";
}
