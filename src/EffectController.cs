using UnityEngine;

/// <summary>
/// エフェクトの制御.
/// An effect follows its Parent at LocalPosition; unless it depends on the parent's rotation
/// (scale) it keeps its own. With a life time it ends by itself and, when the EffectManager
/// manages it, goes back to the manager's cache instead of being destroyed.
/// </summary>
public class EffectController : MonoBehaviour
{
	public int Id;							//!< エフェクトID
	public string Key;						//!< キャッシュのキー
	public bool isManaged;					//!< EffectManager のキャッシュで使い回すか
	public bool isDependRotation = true;	//!< 親の回転に従うか
	public bool isDependScale = true;		//!< 親の大きさに従うか
	public Vector3 originalPos;				//!< プレハブの位置 (生成位置への加算)
	public Quaternion originalRotation = Quaternion.identity;	//!< プレハブの回転

	public bool IsAutoDestroy { get; set; }	//!< 寿命で消えるか
	public bool IsDestroyed { get; set; }	//!< 消えた (キャッシュに戻った) か

	public Vector3 LocalPosition = Vector3.zero;
	public Quaternion LocalRotation = Quaternion.identity;
	public Vector3 LocalScale = Vector3.one;

	private Transform cachedTransform;
	private Transform parent;
	private float lifeTime = -1.0f;
	private float timer;
	private ParticleSystem[] cachedParticles;

	public Transform myTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	/// <summary>ついていく親</summary>
	public Transform Parent
	{
		get { return parent; }
		set
		{
			parent = value;
			myTransform.parent = value;
			UpdateTransform();
		}
	}

	/// <summary>エフェクトの中のパーティクル</summary>
	public ParticleSystem[] particles
	{
		get
		{
			if (cachedParticles == null)
			{
				cachedParticles = GetComponentsInChildren<ParticleSystem>();
			}
			return cachedParticles;
		}
	}

	/// <summary>寿命 (秒). Below zero it lasts until it is removed.</summary>
	public void SetLifeTime(float time)
	{
		lifeTime = time;
	}

	/// <summary>
	/// 最初から再生する
	/// </summary>
	public void PlayDefault()
	{
		IsDestroyed = false;
		timer = 0.0f;
		gameObject.SetActive(true);
		foreach (ParticleSystem ps in particles)
		{
			ps.Play(false);
		}
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
	}

	/// <summary>
	/// キャッシュに戻す準備: hidden and parked under the effect manager.
	/// </summary>
	public void PrepareCaching()
	{
		IsDestroyed = true;
		parent = null;
		if (Singleton<EffectManager>.IsValid())
		{
			myTransform.parent = Singleton<EffectManager>.I.transform;
		}
		gameObject.SetActive(false);
	}

	/// <summary>消す (管理されていればキャッシュに戻す)</summary>
	public void Release()
	{
		if (Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		if (IsDestroyed || !IsAutoDestroy || lifeTime < 0.0f)
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer >= lifeTime)
		{
			Release();
		}
	}

	private void LateUpdate()
	{
		if (!IsDestroyed)
		{
			UpdateTransform();
		}
	}

	private void UpdateTransform()
	{
		if (parent == null)
		{
			return;
		}
		myTransform.localPosition = LocalPosition;
		if (isDependRotation)
		{
			myTransform.localRotation = LocalRotation;
		}
		else
		{
			myTransform.rotation = LocalRotation;
		}
		if (isDependScale)
		{
			myTransform.localScale = LocalScale;
		}
	}
}
