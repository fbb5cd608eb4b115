using UnityEngine;

/// <summary>
/// What the reward icons share (UI_PresentIcon, UI_TownMissionIcon): a picture loaded from a path
/// or a sprite, with the count.
/// </summary>
public abstract class UI_RewardIcon : MonoBehaviour
{
	[SerializeField] protected UITexture m_TextureIcon;
	[SerializeField] protected UISprite m_SpriteIcon;
	[SerializeField] protected UILabel m_LabelNum;

	/// <summary>
	/// Shows the picture at texturePath or else the sprite spriteName (null: neither), and "x" num
	/// when isShowNum.
	/// </summary>
	protected void SetIcon(string texturePath, string spriteName, bool isShowNum, int num)
	{
		SetSprite(spriteName);
		m_TextureIcon.gameObject.SetActive(false);
		if (texturePath != null)
		{
			// The load finishes later; the icon may be gone by then.
			Singleton<ResourceManager>.I.LoadAsyncRequest(texturePath, this, (asset) =>
			{
				if (m_TextureIcon != null)
				{
					m_TextureIcon.gameObject.SetActive(true);
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true);
		}
		m_LabelNum.gameObject.SetActive(isShowNum);
		m_LabelNum.text = "x" + num.ToString("#,0");
	}

	protected void SetSprite(string spriteName)
	{
		m_SpriteIcon.gameObject.SetActive(spriteName != null);
		if (spriteName != null)
		{
			m_SpriteIcon.spriteName = spriteName;
		}
	}
}
