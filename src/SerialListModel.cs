/*
 * Describes a serial list response: result holds a Param whose serials list starts empty, and each
 * Serial carries an id, a name and an EndDate with a date string, an int timezone type and a
 * timezone string.
 */
using UnityEngine;
using System.Collections.Generic;

// シリアル一覧
public class SerialListModel : BaseModel
{
	#region get
	public static string URL = "ajax/serial/list";
	#endregion

	#region set
	public Param result = new Param();
	#endregion
	//------------------------------------------
	// レスポンス
	//------------------------------------------
	public class Param
	{
		public List<Serial> serials = new List<Serial>();
	}

	//---------------------------
	// シリアル
	//---------------------------
	public class Serial
	{
		public int id;					// シリアルID
		public string name;				// シリアル名称
		public EndDate endDate;			// 有効期限
	}
	public class EndDate
	{
		public string date;					// 日時
		public int timezone_type;			// タイムゾーンのタイプ
		public string timezone;				// タイムゾーン
	}
}
