/// <summary>
/// ドロップアイテム (倒した敵などが落とす物)
/// </summary>
public class Item
{
	public Refer.ItemType type;		//!< 種類
	public int num;					//!< 数
	public int id;					//!< カード、武器、飾り、アイテムのID
	public int target;				//!< SP玉の効果対象 (Refer.AttackTarget)
}
