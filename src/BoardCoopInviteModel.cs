using UnityEngine;
using System;
using JsonFx.Serialization;

public class BoardCoopInviteModel : BaseModel
{
	/// <summary>
	/// The reply has no fields of its own beyond BaseModel's.
	/// </summary>
	public Param		result	=	new Param();
	[System.Serializable]
	public class Param
	{
	}
	/// <summary>
	/// The board's room type sent with an invite (BoardCoopInviteSendParam.roomType).
	/// </summary>
	public enum Category
	{
		COOP = 1,
	}
	public static string URL = "ajax/board/coopinvite";
}
