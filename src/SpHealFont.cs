using UnityEngine;

/// <summary>
/// SP回復量の数字 (2D). The font is reused; the shown value adds up while it is on screen.
/// </summary>
public class SpHealFont : CachedObject
{
	private const float ShowTime = 1.0f;

	public int value;			//!< 表示しているSP回復量

	private float timer;
	private UILabel label;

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
