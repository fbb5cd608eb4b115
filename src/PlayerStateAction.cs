/// <summary>
/// プレイヤーのアクション状態. Adds the up rates and charge mode that the player's attacks of this
/// action use (通信で同期する).
/// </summary>
public class PlayerStateAction : CharacterStateAction
{
	/// <summary>通常モードのアップ率 (移動速度、ダメージ、SP獲得率)</summary>
	public float ActionUpRate { get; set; }
	/// <summary>チャージモードのアップ率</summary>
	public float ChargeActionUpRate { get; set; }
	/// <summary>チャージモード (-1 はチャージしていない)</summary>
	public int ActionChargeMode { get; set; }

	public PlayerStateAction(Player owner) : base(owner)
	{
		ActionChargeMode = -1;
	}

	/// <summary>
	/// The player's attacks during this action take its up rates (reset by Player.OnActionEnd).
	/// </summary>
	public override void Start()
	{
		Player player = (Player)owner;
		player.ActionUpRate = ActionUpRate;
		player.ChargeActionUpRate = ChargeActionUpRate;
		base.Start();
	}
}
