using UnityEngine;

/// <summary>
/// プレイヤーが弾を追いかける (弾と一緒に突進する攻撃). The player is moved to the bullet every
/// frame until the bullet is gone, then the listener removes itself.
/// </summary>
public class PlayerChaseBulletListener : MonoBehaviour
{
	private Player player;
	private BulletController bullet;

	public void Setup(Player player, BulletController bullet)
	{
		this.player = player;
		this.bullet = bullet;
	}

	private void LateUpdate()
	{
		if (player == null || bullet == null || player.IsDead())
		{
			Destroy(this);
			return;
		}
		Vector3 position = bullet.transform.position;
		position.y = player.myTransform.position.y;
		player.myTransform.position = position;
	}
}
