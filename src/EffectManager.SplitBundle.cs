using System.Collections;
using System.Collections.Generic;

public partial class EffectManager
{
	/// <summary>
	/// 分割バンドルの共通エフェクトを読む (分割バンドルを使う時のみ). Every effect the Effect list
	/// names is downloaded; IsReady waits for this.
	/// </summary>
	private IEnumerator LoadSplitBundleAsync()
	{
		if (!Singleton<GlobalDataManager>.I.UseSplitBundle || splitBundleLoaded)
		{
			splitBundleLoaded = true;
			yield break;
		}
		List<int> ids = new List<int>();
		foreach (Effect effect in System.Enum.GetValues(typeof(Effect)))
		{
			if ((int)effect > 0 && !ids.Contains((int)effect))
			{
				ids.Add((int)effect);
			}
		}
		string[] paths = EffectIdsToBundles(ids.ToArray());
		yield return StartCoroutine(DownloadBundles(paths));
		m_SplitEffects = paths;
		splitBundleLoaded = true;
	}
}
