using UnityEngine;


/// <summary>
/// カットシーンを再生するクラス。
/// ＣＳカメラ・自キャラ・敵キャラ、を再生する。
/// t_cut => t_cut_ムービーキー
/// </summary>
public class CutSceneManager : Singleton<CutSceneManager>
{
	private GameObject playingGameObject = null;
	private Animator animator;
	private bool isAutoDestroy = false;
	private bool isForceEnd = false;
	
	public System.Action onComplete;

	/// <summary>
	/// 再生中か。
	/// </summary>
	public bool IsPlaying
	{
		get { return !IsPlayEnd; }
	}

	/// <summary>
	/// カットシーンの再生が最後（AnimationEvent=end を受け取った）まで
	/// 終了しているか。
	/// </summary>
	public bool IsPlayEnd
	{
		get { 
			if(isForceEnd){
				return true;
			}
			// With no animator whose name contains "_cam", playback counts as ended at once, and
			// with auto destroy on the cut is removed on the next Update.
			if(animator != null){
				return animator.GetCurrentAnimatorStateInfo(0).IsName("end_CutScene");
			}
			return true;
		}
	}
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
	{
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Runs once per finished playback: isAutoDestroy is cleared at the end of this block, so a
		// later frame with IsPlayEnd still true does nothing until Play is called again.
		if (isAutoDestroy && this.IsPlayEnd)
        {
			if (onComplete != null) {
				// The callback runs before the cut object is destroyed, so it can still read the
				// playing object; it is cleared so a later Play needs a new assignment.
				onComplete();
				onComplete = null;
			}
            // Clears the lightmaps that Play installed for this cut, so they do not stay applied
            // after it is gone.
            LightmapSettings.lightmaps = new LightmapData[0];
            Destroy(playingGameObject);
			playingGameObject = null;
			animator = null;
			isAutoDestroy = false;
		}
	}

	/// <summary>
	/// カットシーンプレハブ読み込み後の再生処理。
	/// 再生終了を検知して自動で削除（アンロード）したい場合は、
	/// isAutoDestroy を true にしてください。
	/// </summary>
	/// <param name="cut">Cut.</param>
	/// <param name="isAutoDestroy">If set to <c>true</c> is auto destroy.</param>
	public void Play(GameObject cut, Texture2D lightMap, bool isAutoDestroy)
	{
        Shader.SetGlobalColor("_BackGroundMulColor", new Color(0.2f, 0.6f, 1f, 1f));
        Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-100f, -100f, 500f, 500f));
        Shader.SetGlobalColor("_HorizontalColor", new Color(0.83137256f, 0.9294118f, 1f, 1f));

        this.playingGameObject = cut;
		// 一応　*_cam　を検索。
		Animator[] childAnimators = this.playingGameObject.GetComponentsInChildren<Animator>();
		// Only the first child Animator whose name contains "_cam" drives the end check; other
		// animators in the cut are not watched.
		foreach(Animator anim in childAnimators){
			if(anim.name.Contains("_cam")){
				this.animator = anim;
				break;
			}
		}
		this.isAutoDestroy = isAutoDestroy;
		// Resets a force end left over from an earlier cut, otherwise the new cut would report
		// ended at once.
		isForceEnd = false;
		
		// ライトマップの適応
		Singleton<GraphicsManager>.I.SetupLightMapTexture(lightMap);
		
		// 親の設定
		this.playingGameObject.transform.parent = this.transform;
		
		// リセーット
		this.playingGameObject.transform.localPosition = Vector3.zero;
		this.playingGameObject.transform.localRotation = Quaternion.identity;
		this.playingGameObject.transform.localScale = Vector3.one;
    }
	
	/// <summary>
	/// カットシーンの再生を終了。
	/// </summary>
	/// <param name="isEnd">If set to <c>true</c> is end.</param>
	public void SetPlayEnd(bool isEnd)
	{
	 	// Passing false does not stop an end reached through the animator state; it only removes
	 	// the forced end.
	 	this.isForceEnd = isEnd;
	}
}
