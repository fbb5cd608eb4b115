using UnityEngine;

/// <summary>
/// 軽量なTween (LWTweenManager が毎フレーム Update する).
/// The value goes from start to end in length seconds after delay, shaped by the ease.
/// </summary>
public class LWTween
{
	/// <summary>イージング: 0..1 の進み具合を 0..1 の値にする (null は直線)</summary>
	public delegate float Ease(float t);
	public delegate void OnUpdateDelegate(float value);
	public delegate void OnCompleteDelegate();

	private float start;
	private float end;
	private float length;
	private float delay;
	private Ease easeType;
	private OnUpdateDelegate onUpdate;
	private OnCompleteDelegate onComplete;
	private float timer;

	public bool IsFinished { get; private set; }

	public LWTween(float start, float end, float length, float delay, Ease easeType, OnUpdateDelegate onUpdate, OnCompleteDelegate onComplete)
	{
		this.start = start;
		this.end = end;
		this.length = length;
		this.delay = delay;
		this.easeType = easeType;
		this.onUpdate = onUpdate;
		this.onComplete = onComplete;
	}

	public void Update()
	{
		if (IsFinished)
		{
			return;
		}
		timer += Time.deltaTime;
		if (timer < delay)
		{
			return;
		}
		float t = (length > 0.0f) ? Mathf.Clamp01((timer - delay) / length) : 1.0f;
		float eased = (easeType != null) ? easeType(t) : t;
		if (onUpdate != null)
		{
			onUpdate(start + (end - start) * eased);
		}
		if (t >= 1.0f)
		{
			IsFinished = true;
			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
