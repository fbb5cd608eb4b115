using UnityEngine;

/// <summary>
/// スワイプの情報 (画面座標)
/// </summary>
public class SwipeInfo
{
	public Vector2 startPosition;	//!< タッチを始めた位置
	public Vector2 position;		//!< 今の位置
	/// <summary>
	/// Unit length with z 0, so it is a direction on the screen only.
	/// </summary>
	public Vector3 direction;		//!< 始めた位置からの向き (長さ1、zは0)
	public float time;				//!< タッチを始めてからの時間
}
