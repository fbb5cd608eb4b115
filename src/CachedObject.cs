using UnityEngine;

/// <summary>
/// CachedObjectManager が貸し出す、使い回しのオブジェクト.
/// Init runs each time it is borrowed; Release hands it back to the pool (hidden until borrowed
/// again). Subclasses clear their own fields in Release and call the base.
/// </summary>
public class CachedObject : MonoBehaviour
{
	//!< 貸し出し中か.
	public bool IsBorrowed { get; private set; }

	/// <summary>
	/// 貸し出し時の初期化.
	/// </summary>
	public virtual void Init()
	{
		IsBorrowed = true;
	}

	/// <summary>
	/// プールへ返却.
	/// </summary>
	public virtual void Release()
	{
		IsBorrowed = false;
		gameObject.SetActive(false);
	}
}
