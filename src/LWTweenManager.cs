/// <summary>
/// LWTweenManager
/// </summary>
public class LWTweenManager : Singleton<LWTweenManager>
{
	#region -------------------- メンバ変数 --------------------

	/// <summary>
	/// Tweens are advanced every frame in LateUpdate in the order they were added; an instance
	/// added twice is also updated twice per frame.
	/// </summary>
	private System.Collections.Generic.List<LWTween> tweens = new System.Collections.Generic.List<LWTween>();

	#endregion // メンバ変数

	#region -------------------- public関数 --------------------

	/** tweenを登録する（管理マネージャにより、tween.Update()が実行されます。 */
	public void AddTween(LWTween tween)
	{
		tweens.Add(tween);
	}

	/** tweenを作成、登録する（管理マネージャにより、tween.Update()が実行されます。 */
	public LWTween AddTween(float start = 0, float end = 1, float length = 1, float delay = 0, LWTween.Ease easeType = null, LWTween.OnUpdateDelegate onUpdate = null, LWTween.OnCompleteDelegate onComplete = null)
	{
		// Creates and registers the tween in one step; the returned tween can be passed to
		// RemoveTween to stop it early.
		LWTween tween = new LWTween(start, end, length, delay, easeType, onUpdate, onComplete);
		tweens.Add(tween);

		return tween;
	}

	/** tweenの登録解除 */
	public bool RemoveTween(LWTween tween)
	{
		return tweens.Remove(tween);
	}

	/** 全てのtween登録解除 */
	public void ClearTweens()
	{
		tweens.Clear();
	}

	#endregion // public関数

	#region -------------------- Unity関数 --------------------

	public void LateUpdate ()
	{
		// The index only moves on when the tween stays, because RemoveAt shifts the next tween
		// into slot i; a finished tween is dropped right after its last Update.
		for (int i = 0; i < tweens.Count; ) {
			LWTween tween = tweens[i];
			tween.Update();

			if (tween.IsFinished) {
				tweens.RemoveAt(i);
			} else {
				++i;
			}
		}
	}

	#endregion // Unity関数
}
