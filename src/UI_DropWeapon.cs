using UnityEngine;

/// <summary>
/// The weapon an epic location can drop: its name and model (placed on the model locator).
/// </summary>
public class UI_DropWeapon : MonoBehaviour
{
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private Transform m_ModelLocator;

	private GameObject m_WeaponObject;

	public void Open(WeaponModel.Param weapon, GameObject weaponObject)
	{
		if (m_WeaponObject != null)
		{
			Destroy(m_WeaponObject);
		}
		m_WeaponObject = weaponObject;
		m_LabelName.text = weapon.name;
		weaponObject.transform.parent = m_ModelLocator;
		weaponObject.transform.localPosition = Vector3.zero;
		weaponObject.transform.localRotation = Quaternion.identity;
		weaponObject.transform.localScale = Vector3.one;
		gameObject.SetActive(true);
	}
}
