namespace App.Network
{
	/// <summary>
	/// Result code of a request: the reply's error number (BaseModel.error), 0 on success. The
	/// files name success several ways; all of them are 0. Codes below 0 are the client's own.
	/// </summary>
	public enum Error
	{
		None = 0,
		NONE = None,
		OK = None,
		Success = None,
		NoError = None,
		ERR_SUCCESS = None,

		Unknown = -1,					//!< 不明なエラー
		EffectBundleLoadFailed = -2,	//!< エフェクトのアセットバンドル読み込み失敗

		ERR_COOP_CANCEL_ALREADY = 1,
		ERR_COOP_CHECK_NOT_APPLIED,
		ERR_COOP_SEARCH_NOT_FOUND_LOBBY,
		ERR_CRYSTAL_NOT_ENOUGH,
		ERR_CRYSTAL_USED_ERR,
		ERR_DECK_NOT_UPDATE,
		ERR_DECK_NO_SET_EQUIPMENT,
		ERR_FRIEND_FOLLOWER_MAX,
		ERR_FRIEND_FOLLOW_MAX,
		ERR_QUEST_COST_OVER,
		ERR_QUEST_NOT_OPEN,
		ERR_QUEST_READED,
		ERR_QUEST_RESTRICT_VIOLATE,
		ERR_QUEST_WEAPON_OVER,
		ERR_USER_RESETSTOPPER_DB_ERROR,
		ERR_USER_SETSTOPPER_DB_ERROR,
	}
}
