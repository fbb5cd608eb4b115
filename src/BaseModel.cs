/*
 * Base for the reply models. It holds an error code plus optional tutorial step, asset versions,
 * server time and language id, which Apply copies into the global data manager.
 */
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Serialization;

using App.Network;

public class BaseModel
{
	public int	error	= 0;
	public Error	Error	{ get{ return	(Error)error; } set{ error = (int)value; } }


	/// <summary>
	/// assetVersion
	/// </summary>
	[System.Serializable]
	public class AssetVersionInfo
	{
		public string	name = "";
		public int		version = 0;
	}

	public List<AssetVersionInfo>	assetVersion	= null;

	public int		tutorial	=	-1;

	public int		st			=	0;

	public int		languageId	=	-1;

	/// <summary>
	/// 値を適用する
	/// </summary>
	public void Apply()
	{
		// Sentinels mark values the reply left out, and Apply skips each of them: -1 for tutorial
		// and language, 0 for server time, and null for asset versions.
		if ( tutorial >= 0 )
		{
			Singleton<GlobalDataManager>.I.m_Tutorial.step =	tutorial;
		}
		if ( assetVersion != null )
		{
			Singleton<GlobalDataManager>.I.m_AssetVersionInfos = assetVersion;
		}

		if ( st > 0 )
		{
			Singleton<GlobalDataManager>.I.SetServerTime( st );
		}

		if ( languageId >= 0 )
		{
			Singleton<GlobalDataManager>.I.PlayerLanguageId = languageId;
		}
	}
	
}
