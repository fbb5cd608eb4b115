/// <summary>
/// スイッチの基底: a placed switch that is on (IsValid) or off. Turning it on or off tells the
/// switch itself (OnLogicChange); the stage reads the switches it holds (StageManager.switchs).
/// </summary>
public class SwitchBase : PlacementObject
{
	/// <summary>スイッチの色</summary>
	public enum ColorType
	{
		RED,
		BLUE,
	}

	public ColorType Color { get; protected set; }

	/// <summary>ON かどうか</summary>
	public bool IsValid { get; private set; }

	/// <summary>ON にする</summary>
	protected virtual void Validate()
	{
		if (IsValid) {
			return;
		}
		IsValid = true;
		OnLogicChange();
	}

	/// <summary>OFF にする</summary>
	protected virtual void Invalidate()
	{
		if (!IsValid) {
			return;
		}
		IsValid = false;
		OnLogicChange();
	}

	/// <summary>ON/OFF が変わった</summary>
	protected virtual void OnLogicChange()
	{
	}
}
