using UnityEngine;

/// <summary>
/// パンプキンボム: a part carried by a bullet. Its Id names it in the PUMPKINBOM_CRUSH packet, so
/// a client that gets the packet bursts the same bomb (Character.HateAndStatus finds it among the owner's
/// bullets).
/// </summary>
public class PumpkinBomb : MonoBehaviour
{
	private static int nextId;

	/// <summary>ボムのID (Coop_Model_PumpkinBomCrush.bodyId)</summary>
	public int Id { get; set; }

	protected virtual void Awake()
	{
		Id = nextId++;
	}

	/// <summary>
	/// 破裂させる: the bullet on the same object explodes (once, BulletController.Burst guards it).
	/// </summary>
	public void Burst()
	{
		BulletController bullet = GetComponent<BulletController>();
		if (bullet != null)
		{
			bullet.Burst(null);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
