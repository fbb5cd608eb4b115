using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 5 and 11 weapon gacha effect: two lion furnaces used in turn and the locator of the rarity
/// logo.
/// </summary>
public class WeaponGachaMultiple : WeaponGacha
{
	public List<MeshRenderer> m_MeshRendererLionList = new List<MeshRenderer>();
	public GameObject m_LocatorLogoRarity;

	public void SetLionTexture( Texture texture )
	{
		foreach ( MeshRenderer lion in m_MeshRendererLionList )
		{
			if ( lion != null )
			{
				lion.sharedMaterial.mainTexture = texture;
			}
		}
	}
}
