/*
 * Reply to a board post, with a success flag, guild and party unread counts and the messages. It
 * has the same shape as the guild post reply but is a separate type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Serialization;

public class BoardPostModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>粗新瀬</summary>
		public bool success = false;
		/// <summary>未読件数</summary>
		public int guildUnreadCount = 0;
		/// <summary>未読件数</summary>
		public int partyUnreadCount = 0;
		/// <summary>メッセージ配列</summary>
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
	public static string URL = "ajax/board/post";
}
