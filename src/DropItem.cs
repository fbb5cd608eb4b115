using UnityEngine;

/// <summary>
/// 落ちているアイテム (武器、飾り、アイテム). It turns slowly where it fell until it is picked up at
/// the end of the stage (ItemGet).
/// </summary>
public class DropItem : MonoBehaviour
{
	private const float TurnSpeed = 90.0f;	//!< 1秒に回る角度

	public Item m_Item;				//!< 落ちている物
	public GameObject model;		//!< 見た目
	public GameObject model2;		//!< 2つ目の見た目 (双剣)

	public void Init()
	{
		m_Item = null;
		model = null;
		model2 = null;
	}

	/// <summary>
	/// 拾う: the pick-up effect and sound play and the item leaves the field.
	/// </summary>
	public void ItemGet()
	{
		if (Singleton<EffectManager>.IsValid())
		{
			EffectController ec = Singleton<EffectManager>.I.Create(EffectManager.Effect.ItemGet, transform.position, Quaternion.identity);
			if (ec != null)
			{
				ec.PlayDefault();
			}
		}
		if (Singleton<SoundManager>.IsValid())
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.get1, false, 0f);
		}
		Destroy(gameObject);
	}

	private void Update()
	{
		transform.Rotate(0.0f, TurnSpeed * Time.deltaTime, 0.0f);
	}
}
