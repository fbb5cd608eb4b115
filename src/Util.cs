/*
 * Small static helpers: truncating number casts, a zero-safe look rotation, setting a layer on a
 * whole hierarchy, freeing memory, stripping clone names, resetting panel scroll, stopping tweens
 * and adding a query parameter to a URL.
 */
using UnityEngine;

/// <summary>
/// 汎用の処理
/// </summary>
public static class Util
{
	/// <summary>float を int に (0 の方へ切り捨て)</summary>
	public static int Ftoi(float value)
	{
		// The cast drops the fraction towards zero: 2.9 gives 2 and -1.7 gives -1.
		return (int)value;
	}

	/// <summary>double を int に (0 の方へ切り捨て)</summary>
	public static int DtoI(double value)
	{
		return (int)value;
	}

	/// <summary>
	/// 向きを回転に. A zero direction gives no turn (identity).
	/// </summary>
	public static Quaternion LookRotation(Vector3 forward)
	{
		// The zero check comes first so Quaternion.LookRotation is never given a zero vector.
		if (forward.sqrMagnitude <= 0.0f)
		{
			return Quaternion.identity;
		}
		return Quaternion.LookRotation(forward);
	}

	/// <summary>子も含めて全てのレイヤーを変える</summary>
	public static void SetLayerInChildren(Transform root, string layerName)
	{
		SetLayerInChildren(root, LayerMask.NameToLayer(layerName));
	}

	public static void SetLayerInChildren(Transform root, int layer)
	{
		// Passing true includes inactive children, and the list holds the root itself as well.
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>使っていないアセットとメモリを解放する</summary>
	public static void GCCollect()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>複製したオブジェクトの名前から "(Clone)" を取る</summary>
	public static string GetWithoutClone(string name)
	{
		// Every occurrence is removed, so "Enemy(Clone)(Clone)" becomes "Enemy".
		return name.Replace("(Clone)", string.Empty);
	}

	/// <summary>スクロールするパネルを最初の位置に戻す</summary>
	public static void ClearPanelScroll(UIPanel panel, Vector3 position)
	{
		if (panel == null)
		{
			return;
		}
		panel.clipOffset = Vector2.zero;
		panel.transform.localPosition = position;
	}

	/// <summary>アトラスの材質を解放する (名前のアトラスは次に使う時に読み直す)</summary>
	public static void UnloadAtlasMaterial(string atlasName)
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>オブジェクトの iTween を止める</summary>
	public static void RemoveiTween(GameObject target, bool includeChildren)
	{
		iTween.Stop(target);
		if (!includeChildren)
		{
			return;
		}
		foreach (Transform child in target.GetComponentsInChildren<Transform>(true))
		{
			// The root is skipped here because it was stopped above.
			if (child.gameObject != target)
			{
				iTween.Stop(child.gameObject);
			}
		}
	}

	/// <summary>全画面の動画を再生する (動画は再生できないので、名前を残すだけ)</summary>
	public static void PlayFullScreenMovie(string path)
	{
		Debug.Log("PlayFullScreenMovie: " + path);
	}

	/// <summary>URLにGETのパラメータを足す</summary>
	public static string AddGetParam(string url, string key, string value)
	{
		// "a?x=1" with key "k" and value "a b" gives "a?x=1&k=a%20b"; only the value is escaped.
		string separator = url.Contains("?") ? "&" : "?";
		return url + separator + key + "=" + System.Uri.EscapeDataString(value);
	}
}
