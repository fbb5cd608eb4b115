using System;
using UnityEngine;

/// <summary>
/// Receives the animation events of the weapon gacha effect. Besides the character gacha events it
/// has the model change and the fade out, and lets the gacha screen update the rarity, the logo and
/// the model of the weapon shown next before each event takes effect.
/// </summary>
public class GachaWeaponEvent : GachaCharacterEvent
{
	public Action<GachaWeaponEvent> OnChangeModelAction;
	public Action<GachaWeaponEvent> OnChangeTexturePreAction;
	public Action<GachaWeaponEvent> OnFadeOutAction;
	public Action<GachaWeaponEvent> OnRareryLogoPreAction;

	// 武器モデル入れ替え
	public void OnChangeModel()
	{
		if ( OnChangeModelAction != null )
		{
			OnChangeModelAction( this );
		}
	}

	// フェードアウト
	public void OnFadeOut()
	{
		if ( OnFadeOutAction != null )
		{
			OnFadeOutAction( this );
		}
	}

	public override void OnRareryLogo()
	{
		if ( OnRareryLogoPreAction != null )
		{
			OnRareryLogoPreAction( this );
		}
		base.OnRareryLogo();
	}

	public override void OnChangeTexture1()
	{
		if ( OnChangeTexturePreAction != null )
		{
			OnChangeTexturePreAction( this );
		}
		base.OnChangeTexture1();
	}
}
