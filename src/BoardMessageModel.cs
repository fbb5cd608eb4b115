/*
 * Describes one board message, combining its type and read state, optional quest data, the
 * poster's user info and status, and the card and weapon shown with it. The Unit getter merges the
 * separately sent card and weapon into the equipment model when its own slots are empty. IsMe
 * compares the poster with the signed-in player.
 */
using UnityEngine;
using System;
using JsonFx.Serialization;

public class BoardMessageModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		/// <summary>時刻情報</summary>
		public string timestamp = null;
		/// <summary>既読情報</summary>
		public int alreadyRead = 0;
		/// <summary>メッセージ種別</summary>
		public int type = 0;

		/// <summary>ギルドID</summary>
		public int guildId = 0;
		/// <summary>ロビーID</summary>
		public int lobbyId = 0;
		/// <summary>ゲーム種別</summary>
		public int gameType = 0;
		/// <summary>クエスト内容</summary>
		public CoopQuestModel.Quest questData = null;

		/// <summary>なぜ存在しうるか不明</summary>
		public bool following = false;
		/// <summary>BOやgetUserInfo時に返っている項目</summary>
		public bool follower = false;
		/// <summary>ユーザー情報リスト</summary>
		public UserInfoModel.Param	userInfo	= new UserInfoModel.Param();
		/// <summary>ユーザーステータス</summary>
		public UserStatusModel.Param	userStatus	= new UserStatusModel.Param();
		/// <summary>装備品</summary>
		public	UnitModel.Param	equipment	= new UnitModel.Param();
		/// <summary>カード詳細情報</summary>
		public CardModel.Param		card	= new CardModel.Param();
		/// <summary>武器詳細情報</summary>
		public	WeaponModel.Param weapon	= new WeaponModel.Param();

		/// <summary>紐付く装備品</summary>
		public UnitModel.Param	Unit
		{
			get
			{
				// A slot counts as empty when it is null or its id is zero or negative, and the
				// top-level card or weapon then takes its place. Because the getter writes into
				// equipment, the filled slots stay filled for later reads.
				if ( equipment.Card == null || equipment.Card.UcId <= 0 )		{ equipment.Card = card; }

				if ( equipment.Weapon == null || equipment.Weapon.UwId <= 0	)	{ equipment.Weapon = weapon; }

				return equipment;
			}
			set
			{
				equipment = value;
			}
		}
		

		public bool IsMe
		{
			// Reads the global player, so player info must already be loaded; matching ids is the
			// only test.
			get { return userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id; }
		}


		public string message = string.Empty;
		public string description1 = string.Empty;
		public string description2 = string.Empty;
		public string description3 = string.Empty;
		/// <summary>技術Bｍ</summary>
		public string systemMessage = string.Empty;
	}

	/// <summary>
	/// None uses -1, outside the positive values of the other members.
	/// </summary>
	public enum BoardType
	{
		None	= -1,
		Global	= 1,
		Guild	= 2,
	}

	public enum MessageType
	{
		Default			= 1,
		RequestJoinGuild	= 2,
		GuildMatching		= 3,
		SystemMessage		= 4,
		TwoPlayCoopMatching	= 5,
		Scout				= 6,
	}
}
