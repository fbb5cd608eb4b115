/*
 * Reply for the board's new message check, holding only a message list that starts empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Serialization;




public class BoardNewMessageModel : BaseModel
{
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
		/// <summary>メッセージ配列</summary>
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
	public static string URL = "ajax/board/newmessage";
}
