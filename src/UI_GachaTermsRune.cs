using UnityEngine;

/// <summary>
/// The rune terms block under the gacha list; the list is laid out by its height.
/// </summary>
public class UI_GachaTermsRune : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteBG;

	public float Height { get { return m_SpriteBG.height; } }
}
