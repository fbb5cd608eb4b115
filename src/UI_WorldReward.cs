/*
 * Shows the normal and hard rewards for a world area, each with an image, a name and a progress
 * label. Open activates the component with its content hidden and starts a coroutine that works
 * out both image paths, requests those assets over the network and then fills the labels. The
 * front collider is turned on while this loads, and turned off on every exit from the coroutine.
 * Any unsupported reward type or a failed asset request closes the panel instead. Textures are
 * released and both paths unloaded when the object is destroyed or CleanUpAssets is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_WorldReward : MonoBehaviour
{
	#region - serialize
	[SerializeField]GameObject m_object;
	
	[SerializeField]UILabel m_normalLabel;
	[SerializeField]UILabel m_normalNameLabel;
	[SerializeField]UITexture m_normalTexture;
	[SerializeField]GameObject m_normalCompleteSprite;
	
	[SerializeField]UILabel m_hardLabel;
	[SerializeField]UILabel m_hardNameLabel;
	[SerializeField]UITexture m_hardTexture;
	[SerializeField]GameObject m_hardCompleteSprite;
	#endregion
	
	/// <summary>
	/// The area data, resolved paths and fetched assets are set by Open and the coroutine, and are
	/// read later by CleanUpAssets.
	/// </summary>
	AreaModel.Param m_areaModel;
	string m_normalPath;
	string m_hardPath;
	AssetsModel m_assets;
	
	void OnDestroy()
	{
		CleanUpAssets();
	}
	
	/// <summary>
	/// The paths are only set once the coroutine has resolved them, so before that there is nothing
	/// to unload.
	/// </summary>
	public void CleanUpAssets()
	{
		// テクスチャ参照を切る
		m_normalTexture.mainTexture = null;
		m_hardTexture.mainTexture = null;
		
		// リソースをアンロードする
		if(Singleton<ResourceManager>.IsValid())
		{
			if(!string.IsNullOrEmpty(m_normalPath)) Singleton<ResourceManager>.I.Unload(m_normalPath, this);
			if(!string.IsNullOrEmpty(m_hardPath)) Singleton<ResourceManager>.I.Unload(m_hardPath, this);
		}
	}
	
	public void Open(AreaModel.Param param)
	{
		m_areaModel = param;

		gameObject.SetActive(true);
		// The content stays hidden until every texture and label has been set.
		m_object.SetActive(false);
		
		StartCoroutine(OpenImp());
	}
	
	IEnumerator OpenImp()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		// 報酬画像の読み込みパス名が決まる
		switch(m_areaModel.NormalRewardType)
		{
			case AreaModel.RewardTypeIndex.Weapon : m_normalPath = WeaponModel.GetImagePath(m_areaModel.normalRewardId); break;
			// Only weapon rewards have an image path, so any other type ends the coroutine before
			// anything is requested.
			default :
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Close();
				yield break;
		}
		switch(m_areaModel.HardRewardType)
		{
			case AreaModel.RewardTypeIndex.Weapon : m_hardPath = WeaponModel.GetImagePath(m_areaModel.hardRewardId); break;
			default :
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Close();
				yield break;
		}
		
		// アセット群を取得する
		m_assets = null;
		List<string> paths = new List<string>();
		paths.Add(m_normalPath);
		paths.Add(m_hardPath);
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestAssetsCoroutine(
			paths,
			delegate(AssetsModel assets)
			{
				m_assets = assets;
			},
			false)
		);
		if(m_assets == null)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Close();
			yield break;
		}
		
		// 各種UI群をセットする
		m_normalTexture.mainTexture = m_assets.results[m_normalPath].asset as Texture;
		m_hardTexture.mainTexture = m_assets.results[m_hardPath].asset as Texture;
		
		{
			m_normalNameLabel.text = m_areaModel.normalRewardName;
			// A value below 100 shows how much is left, so for example normalPercent 30 puts 70
			// into the message, while 100 or more shows the completed text and sprite.
			if(m_areaModel.normalPercent < 100)
			{
				m_normalLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_NORMAL), 
					(100-m_areaModel.normalPercent).ToString());
				m_normalCompleteSprite.gameObject.SetActive(false);
			}
			else
			{
				m_normalLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_NORMAL_COMPLETE));
				m_normalCompleteSprite.gameObject.SetActive(true);
			}
			
			m_hardNameLabel.text = m_areaModel.hardRewardName;
			if(m_areaModel.hardPercent < 100)
			{
				m_hardLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_HARD), 
					(100-m_areaModel.hardPercent).ToString());
				m_hardCompleteSprite.gameObject.SetActive(false);
			}
			else
			{
				m_hardLabel.text = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_REWARD_HARD_COMPLETE));
				m_hardCompleteSprite.gameObject.SetActive(true);
			}
		}
	
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		m_object.SetActive(true);
		yield break;
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}

	void OnButtonClose()
	{
		Close();
	}
	
}
