using UnityEngine;

/// <summary>
/// 回復量の数字 (2D). One font per character is reused: a new heal restarts it.
/// </summary>
public class HealFont : CachedObject
{
	private const float ShowTime = 1.0f;

	public int value;			//!< 表示している回復量

	private float timer;
	private UILabel label;

	/// <summary>表示し直す (今の表示を置き換える)</summary>
	public void ReSetup(int healValue, Vector3 position)
	{
		Setup(healValue, position);
	}

	public void Setup(int healValue, Vector3 position)
	{
		value = healValue;
		timer = 0.0f;
		transform.localPosition = position;
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			label.text = value.ToString();
		}
		gameObject.SetActive(true);
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer >= ShowTime)
		{
			value = 0;
			gameObject.SetActive(false);
		}
	}
}
