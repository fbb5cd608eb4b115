using UnityEngine;

/// <summary>
/// 空シーン.
/// Reached for a soft reset or a cache clear: clears what was asked for, then restarts the
/// out-game from the title.
/// </summary>
public class EmptyScene : MonoBehaviour
{
	//!< 読み込み済みアセットを全て破棄するか.
	public static bool IsClearCache = false;
	//!< 旧アセットキャッシュを破棄するか.
	public static bool IsClearOldCache = false;

	void Start()
	{
		if (IsClearCache && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.CheckRemoveAllAsset(true);
		}
		if (IsClearOldCache)
		{
			GlobalDataManager.IsOldCacheRemoved = true;
		}
		IsClearCache = false;
		IsClearOldCache = false;

		// 再起動
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		SceneManager.ChangeScene(SceneManager.Scene.OutGame);
	}
}
