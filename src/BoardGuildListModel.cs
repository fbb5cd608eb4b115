/*
 * Reply for the guild board list. It holds the guild's id and name, three codes for the flag's
 * appearance, unread counts for the guild and party boards, and the message list, which starts
 * empty before any reply is read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Serialization;

public class BoardGuildListModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>ギルドID</summary>
		public int guildId = 0;
		/// <summary>ギルド名</summary>
		public string guildName = null;
		/// <summary>ギルド大旗： フラッグ色</summary>
		public int guildFlagColor = 0;
		/// <summary>ギルド大旗： フラッグ後ろ側紋様</summary>
		public int guildFlagDesign = 0;
		/// <summary>ギルド大旗： フラッグ前側装飾</summary>
		public int guildFlagAccessory = 0;
		/// <summary>未読件数</summary>
		public int guildUnreadCount = 0;
		/// <summary>未読件数</summary>
		public int partyUnreadCount = 0;
		/// <summary>メッセージ配列</summary>
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
	public static string URL = "ajax/board/guildlist";
}
