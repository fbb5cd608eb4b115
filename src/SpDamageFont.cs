/*
 * Shows a pooled SP-loss number that drifts MoveDistance over ShowTime seconds and then releases
 * itself; Setup resets it for each show.
 */
using UnityEngine;

/// <summary>
/// SP減少量の数字 (2D). It moves along direction and goes back to the pool after ShowTime.
/// </summary>
public class SpDamageFont : CachedObject
{
	private const float ShowTime = 1.0f;
	private const float MoveDistance = 0.1f;

	private float timer;
	private Vector3 startPosition;
	private Vector3 moveDirection;

	public void Setup(int damageValue, Vector3 position, Vector3 direction)
	{
		timer = 0.0f;
		transform.localPosition = position;
		startPosition = transform.position;
		direction.z = 0.0f;
		// A direction that is zero once z is dropped falls back to downward.
		moveDirection = (direction.sqrMagnitude > 0.0f) ? direction.normalized : Vector3.down;
		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = "-" + damageValue.ToString();
		}
		gameObject.SetActive(true);
	}

	private void Update()
	{
		timer += Time.deltaTime;
		// At 0.5 s it has moved 0.05, half of MoveDistance.
		transform.position = startPosition + moveDirection * (MoveDistance * Mathf.Clamp01(timer / ShowTime));
		if (timer >= ShowTime)
		{
			Release();
		}
	}
}
