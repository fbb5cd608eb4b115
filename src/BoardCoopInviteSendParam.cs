public class BoardCoopInviteSendParam
{
	public int roomId = 0;					// room id
	public int questId = 0;					// quest id
	/// <summary>
	/// A string here, while BoardMessageModel.Param holds lobbyId as an int.
	/// </summary>
	public string lobbyId = null;					// id
	public int hard = 0;					// hard flg
	public int gt = 0;						// gt
	public int roomType = 1;					// ゲストalways 0
}
