/*
 * Reply for the party board list, carrying guild and party unread counts and the message list,
 * which starts empty rather than null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Serialization;

public class BoardPartyListModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>未読件数</summary>
		public int guildUnreadCount = 0;
		/// <summary>未読件数</summary>
		public int partyUnreadCount = 0;
		/// <summary>メッセージ配列</summary>
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
	public static string URL = "ajax/board/partylist";
}
