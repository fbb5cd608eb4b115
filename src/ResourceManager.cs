using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;
using Object = UnityEngine.Object;

/// <summary>
/// リソース管理.
/// Loads assets by path from the Resources folder, keeps each loaded asset with the objects that
/// asked for it (its owners), and releases it when the last owner lets it go or is gone.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	/// <summary>
	/// 読み込み済みリソースの情報.
	/// </summary>
	public class ResourceInfo
	{
		public AssetModel assetModel;
		//!< このリソースを使っているオブジェクト.
		public List<Object> owners = new List<Object>();
	}

	Dictionary<string, ResourceInfo> m_Resources = new Dictionary<string, ResourceInfo>();

	/// <summary>
	/// 同期読み込み. The asset stays cached with no owner until the next clean up.
	/// </summary>
	public Object Load(string path)
	{
		return GetAssetModelImmediate(path, null).asset;
	}

	/// <summary>
	/// 同期読み込みし、所有者を登録して返す.
	/// </summary>
	public AssetModel GetAssetModelImmediate(string path, Object owner)
	{
		ResourceInfo info;
		if (!m_Resources.TryGetValue(path, out info))
		{
			AssetModel model = LoadFromResources(path);
			if (model.Error != Error.None)
			{
				return model;
			}
			info = new ResourceInfo();
			info.assetModel = model;
			m_Resources.Add(path, info);
		}
		AddOwner(info, owner);
		return info.assetModel;
	}

	//!< 読み込み済みのアセット. Null when not loaded.
	public AssetModel GetAssetModel(string path)
	{
		ResourceInfo info;
		return m_Resources.TryGetValue(path, out info) ? info.assetModel : null;
	}

	public bool IsCached(string path)
	{
		return m_Resources.ContainsKey(path);
	}

	//!< その所有者が使っているリソース (path -> info).
	public Dictionary<string, ResourceInfo> GetResourceInfos(Object owner)
	{
		Dictionary<string, ResourceInfo> infos = new Dictionary<string, ResourceInfo>();
		foreach (KeyValuePair<string, ResourceInfo> pair in m_Resources)
		{
			if (pair.Value.owners.Contains(owner))
			{
				infos.Add(pair.Key, pair.Value);
			}
		}
		return infos;
	}

	/// <summary>
	/// 非同期読み込み (one asset). The flags are those of the list overload.
	/// </summary>
	public IEnumerator LoadAsync(string path, Object owner, Action<AssetModel> onComplete = null, bool isPath = true, bool unloadResoucesFlag = false, bool isCommonAssets = false)
	{
		AssetsModel assets = null;
		yield return LoadAsync(new List<string>() { path }, owner, (a) => { assets = a; }, isPath, unloadResoucesFlag, isCommonAssets);
		if (onComplete != null)
		{
			onComplete(assets.results[path]);
		}
	}

	/// <summary>
	/// 非同期読み込み. Each asset not yet cached takes a frame. The result holds one model per
	/// path; a path that failed has no asset and an error, and makes the whole result's error
	/// set. With unloadResoucesFlag the owner lets the assets go again after the callback (the
	/// load only warms them); isPath and isCommonAssets change nothing here.
	/// </summary>
	public IEnumerator LoadAsync(List<string> paths, Object owner, Action<AssetsModel> onComplete = null, bool isPath = true, bool unloadResoucesFlag = false, bool isCommonAssets = false)
	{
		AssetsModel assets = new AssetsModel();
		foreach (string path in paths)
		{
			if (assets.results.ContainsKey(path))
			{
				continue;
			}
			if (!m_Resources.ContainsKey(path))
			{
				yield return null;
			}
			AssetModel model = GetAssetModelImmediate(path, owner);
			assets.results.Add(path, model);
			if (model.Error != Error.None)
			{
				assets.Error = model.Error;
			}
		}
		if (onComplete != null)
		{
			onComplete(assets);
		}
		if (unloadResoucesFlag)
		{
			Unload(paths, owner);
		}
	}

	public void LoadAsyncRequest(string path, Object owner, Action<AssetModel> onComplete, bool loading = true, bool show_now_loading = false, bool skip_load = false)
	{
		StartCoroutine(LoadAsync(path, owner, onComplete, loading, show_now_loading, skip_load));
	}

	public void LoadAsyncRequest(List<string> paths, Object owner, Action<AssetsModel> onComplete, bool isPath = true, bool unloadResoucesFlag = false, bool isCommonAssets = false)
	{
		StartCoroutine(LoadAsync(paths, owner, onComplete, isPath, unloadResoucesFlag, isCommonAssets));
	}

	/// <summary>
	/// 所有者のリソースを全て解放.
	/// </summary>
	public void Unload(Object owner)
	{
		Unload(new List<string>(GetResourceInfos(owner).Keys), owner);
	}

	public void Unload(string path, Object owner)
	{
		Unload(new List<string>() { path }, owner);
	}

	/// <summary>
	/// 所有者をリソースから外す. A resource left with no owner is removed.
	/// </summary>
	public void Unload(List<string> paths, Object owner)
	{
		foreach (string path in paths)
		{
			ResourceInfo info;
			if (!m_Resources.TryGetValue(path, out info))
			{
				continue;
			}
			info.owners.Remove(owner);
			if (info.owners.Count == 0)
			{
				Remove(path);
			}
		}
	}

	/// <summary>
	/// 使われていないリソースを削除. A resource is unused when none of its owners is alive;
	/// isForce removes every resource.
	/// </summary>
	public void CheckRemoveAllAsset(bool isForce)
	{
		List<string> removes = new List<string>();
		foreach (KeyValuePair<string, ResourceInfo> pair in m_Resources)
		{
			pair.Value.owners.RemoveAll(o => o == null);
			if (isForce || pair.Value.owners.Count == 0)
			{
				removes.Add(pair.Key);
			}
		}
		foreach (string path in removes)
		{
			Remove(path);
		}
		Resources.UnloadUnusedAssets();
	}

	void Remove(string path)
	{
		m_Resources[path].assetModel.UnloadAssetBundle(false);
		m_Resources.Remove(path);
	}

	static void AddOwner(ResourceInfo info, Object owner)
	{
		if (owner != null && !info.owners.Contains(owner))
		{
			info.owners.Add(owner);
		}
	}

	static AssetModel LoadFromResources(string path)
	{
		// The path keeps its extension; a missing asset is a blank one of the kind the extension
		// names.
		AssetModel model = new AssetModel();
		model.asset = Resources.Load(path);
		if (model.asset == null)
		{
			Debug.LogWarning("[Resource] not found: " + path);
			model.Error = Error.Unknown;
		}
		return model;
	}
}
