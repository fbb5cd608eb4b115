/// <summary>
/// A row of the quest helper list: a friend lending a unit, or the co-op recruiting row
/// (coopType, the quest's multiFlag), or the "no helper" row (nobodyState).
/// </summary>
[System.Serializable]
public class HelperInfo : FriendInfo
{
	/// <summary>0: 助っ人, 1以上: コープ募集の行 (2: ギルドコープ)</summary>
	public int coopType;

	public bool IsCoop { get { return coopType != 0; } }
}
