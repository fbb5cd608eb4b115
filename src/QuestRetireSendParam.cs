using System.Collections.Generic;

/// <summary>
/// Gives up a quest: its token, the game type, and from the play so far the time played and the
/// enemies defeated. hp is the crusade boss's HP left (-1: not a boss stage, -2: not failed).
/// </summary>
public class QuestRetireSendParam
{
	/// <summary>クエストトークン</summary>
	public string qt = string.Empty;
	/// <summary>ゲーム種別 (CoopManager.gameType)</summary>
	public int gt;
	public int hp;
	/// <summary>プレイ時間 (ミリ秒)</summary>
	public int playingTime;
	public List<int> destroyEnemyIds = new List<int>();

	public QuestRetireSendParam( InGameManager.Result result )
	{
		playingTime = result.PlayingTime;
		destroyEnemyIds = new List<int>( result.destroyEnemyIds );
	}
}
