/// <summary>
/// Another player as the friend lists show them: who they are, their status, the card and weapon
/// of the unit they lend, and how they relate to the player.
/// </summary>
[System.Serializable]
public class FriendInfo
{
	public UserInfoModel.Param userInfo = new UserInfoModel.Param();
	public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	/// <summary>貸し出しユニットのカード</summary>
	public CardModel.Param card;
	/// <summary>貸し出しユニットの武器</summary>
	public WeaponModel.Param weapon;

	/// <summary>フォローしている</summary>
	public bool following;
	/// <summary>フォローされている</summary>
	public bool follower;
	public bool guildMemberFlag;
	public bool adventureFlag;
	/// <summary>サーバーが用意したダミーのユーザー</summary>
	public bool dummyUserFlag;
	/// <summary>1: 「助っ人なし」の行</summary>
	public int nobodyState;

	public bool IsNobody { get { return nobodyState != 0; } }

	private UnitModel.Param m_Unit;

	/// <summary>
	/// The lent unit, made from card and weapon on first read. A missing weapon becomes the card's
	/// default weapon.
	/// </summary>
	public UnitModel.Param Unit
	{
		get
		{
			if ( m_Unit == null && card != null )
			{
				m_Unit = new UnitModel.Param();
				m_Unit.Card = card;
				m_Unit.Weapon = weapon;
			}
			return m_Unit;
		}
		set { m_Unit = value; }
	}
}
