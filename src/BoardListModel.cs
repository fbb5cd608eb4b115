/*
 * Reply for a board room listing: the room id, an integer timestamp, guild and party unread
 * counts, and the messages, each of which carries its own string timestamp.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Serialization;

public class BoardListModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>ルームID</summary>
		public int roomId = 0;
		/// <summary>時刻情報</summary>
		public int timestamp = 0;
		/// <summary>未読件数</summary>
		public int guildUnreadCount = 0;
		/// <summary>未読件数</summary>
		public int partyUnreadCount = 0;
		/// <summary>メッセージ配列</summary>
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
	public static string URL = "ajax/board/list";
}
