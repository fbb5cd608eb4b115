// Stand-in for NGUI (UIButtonMessage): on the OnClick / OnPress messages a press sends to its object,
// sends functionName to the target (this object when none), with this object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (trigger == Trigger.OnClick) {
			Send();
		}
	}

	void OnPress(bool isPressed)
	{
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) {
			Send();
		}
	}

	private void Send()
	{
		// a disabled component or collider is not pressed
		Collider col = GetComponent<Collider>();
		if (!enabled || string.IsNullOrEmpty(functionName) || (col != null && !col.enabled)) {
			return;
		}
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
