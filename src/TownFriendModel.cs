/*
 * Request asks for one page of friends; the serializable result holds the page maximum and a
 * FriendInfo list that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TownFriendModel : BaseModel
{
	public Param result = new Param();

	[System.Serializable]
	public class Param
	{
		public int					pageNumMax;			// 最大ページ数
		public List<FriendInfo>		friendInfoList = new List<FriendInfo>();
	}

	public class RequestFriendList
	{
		public static string path = "ajax/city/friendlist";

		public int					page;				// 確定
	}
}
