using UnityEngine;

/// <summary>
/// Receives the animation events of the character gacha cuts: the rarity texture changes on the
/// rune, the rarity logo and the sounds. The gacha screen fills the fields before the cut plays.
/// </summary>
public class GachaCharacterEvent : MonoBehaviour
{
	public enum SEType
	{
		/// <summary>低レアの演出音</summary>
		LowRare,
		/// <summary>キャラクターの登場ボイス</summary>
		Voice,
	}

	/// <summary>レアリティ (3で銀, 4以上で金)</summary>
	public int Rarity;
	public Material RarityMaterial;
	public Texture SilverTexture;
	public Texture GoldTexture;
	public GameObject ObjBackLight;
	public GameObject ObjLogo;
	/// <summary>ボイスを鳴らすカードID</summary>
	public int CId;

	public virtual void PlaySE( SEType type )
	{
		switch ( type )
		{
		case SEType.LowRare:
			Singleton<SoundManager>.I.PlaySE( SoundManager.SE.charagacha_lowrare.ToString() );
			break;
		case SEType.Voice:
			if ( CId > 0 )
			{
				Singleton<SoundManager>.I.PlayVoice( CId, SoundManager.VoiceType.Join );
			}
			break;
		}
	}

	// 背光発光
	public virtual void OnBackLightEnable()
	{
		if ( ObjBackLight != null )
		{
			ObjBackLight.SetActive( true );
		}
	}

	// レアリティロゴ
	public virtual void OnRareryLogo()
	{
		if ( ObjLogo != null )
		{
			ObjLogo.SetActive( true );
		}
	}

	// テクスチャ入れ替え (銀)
	public virtual void OnChangeTexture1()
	{
		if ( RarityMaterial != null && Rarity >= 3 && SilverTexture != null )
		{
			RarityMaterial.mainTexture = SilverTexture;
		}
	}

	// テクスチャ入れ替え (金)
	public virtual void OnChangeTexture2()
	{
		if ( RarityMaterial != null && Rarity >= 4 && GoldTexture != null )
		{
			RarityMaterial.mainTexture = GoldTexture;
		}
	}
}
