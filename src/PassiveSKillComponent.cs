using UnityEngine;

/// <summary>
/// パッシブスキルコンポーネント
/// </summary>
public class PassiveSKillComponent : MonoBehaviour 
{
	/// <summary>
	/// スキルを受けた状態に変更
	/// </summary>
	protected virtual void Awake() {}
	
	/// <summary>
	/// 外部から変更してくる
	/// </summary>
	protected virtual void Start() {}
	
	/// <summary>
	/// スキル状態更新
	/// </summary>
	protected virtual void Update() {}
	
	/// <summary>
	/// 念のため…
	/// </summary>
	protected virtual void OnEnable() {}

	/// <summary>
	/// 念のため…
	/// </summary>
	protected virtual void OnDisable() {}
}
