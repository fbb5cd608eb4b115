/*
 * Fills one list row with a building image and a message. The icon stays hidden until the image
 * for info.modelId finishes loading, while the message is set at once.
 */
using UnityEngine;
using static Player;
using Message;

public class UI_ResultOpenBuildingListItem : MonoBehaviour
{
	[SerializeField]
	protected UITexture m_TextureIcon;

    [SerializeField]
    protected UILabel m_LabelMessage;

    public class OpenBuildingInfo
	{
		public string	modelId;
		public string	message;
	}

	public void SetItem( OpenBuildingInfo info )
	{
		string texturePath = BuildingModel.BuildingInfo.GetImagePath( info.modelId );
		m_TextureIcon.gameObject.SetActive(false);
		//アイコンテクスチャ設定
		Singleton<ResourceManager>.I.LoadAsyncRequest(texturePath, this, delegate (AssetModel asset)
		{
			// Skips the update if the icon has been destroyed before the load finishes.
			if (m_TextureIcon != null)
			{
				m_TextureIcon.gameObject.SetActive(true);
				m_TextureIcon.mainTexture = asset.asset as Texture2D;
			}
		}, true, false, true);

		//説明欄
		m_LabelMessage.text = info.message;
	}
}
