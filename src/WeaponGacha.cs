using UnityEngine;

/// <summary>
/// The weapon gacha effect: the lion furnace, the back lights by rarity and the locator the drawn
/// weapon is held at. Play and Stop drive the effect's animation.
/// </summary>
public class WeaponGacha : MonoBehaviour
{
	public MeshRenderer m_MeshRendererLion;
	public GameObject m_ObjNormal;
	public GameObject m_ObjRare;
	public GameObject m_ObjSuperRare;
	/// <summary>武器を持たせる位置</summary>
	public Transform m_LocatorWeapon;

	/// <summary>
	/// Puts the weapon model at the weapon locator (the effect itself when it has none).
	/// </summary>
	public void AttachWeapon( GameObject weapon, Refer.WeaponType weaponType )
	{
		weapon.transform.parent = m_LocatorWeapon != null ? m_LocatorWeapon : transform;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
	}

	public void Play()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if ( anim != null )
		{
			anim.Play();
		}
	}

	public void Stop()
	{
		Animation anim = GetComponentInChildren<Animation>();
		if ( anim != null )
		{
			anim.Stop();
		}
	}
}
