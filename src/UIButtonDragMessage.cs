/*
 * Forwards drags that begin over this object's collider to a target via SendMessage, once per drag
 * update. Start subscribes to the Gesture drag events and OnDestroy unsubscribes. A drag start
 * that hits this object arms m_RecvDragEvent, and a drag end disarms it. The receiver is passed
 * this component, so it can read LastPos and Direction.
 */
using UnityEngine;

/// <summary>
/// ドラッグ中は指定したメソッドを呼びます
/// </summary>
[AddComponentMenu("NGUI/Interaction Ex/Button Drag Message")]
public class UIButtonDragMessage : MonoBehaviour
{
	public GameObject m_Target;
	public string m_FunctionName = "OnDrag";

	private bool m_RecvDragEvent = false;

	public Vector2 LastPos { get; private set; }
	public Vector2 Direction { get; private set; }

	void Start()
	{
		Gesture.onDraggingE += OnDragging;
		Gesture.onDraggingStartE += OnDraggingStart;
		Gesture.onDraggingEndE += OnDraggingEnd;
	}

    void OnDestroy()
    {
		Gesture.onDraggingE -= OnDragging;
		Gesture.onDraggingStartE -= OnDraggingStart;
		Gesture.onDraggingEndE -= OnDraggingEnd;
    }

	private void OnDragging(DragInfo info)
	{
		if (m_RecvDragEvent == false)
		{
			return;
		}

		// Direction is taken before the message and LastPos updated after it, so the receiver sees
		// the movement since the previous update: LastPos (100,50) and pos (110,45) give (10,-5).
		Direction = info.pos - LastPos;

		if (string.IsNullOrEmpty(m_FunctionName))
		{
			m_FunctionName = "OnDrag";
		}

		if (m_Target == null)
		{
			m_Target = gameObject;
		}

		m_Target.SendMessage(m_FunctionName, this, SendMessageOptions.DontRequireReceiver);

		LastPos = info.pos;
	}

	private void OnDraggingStart(DragInfo info)
	{
		bool intersect = RayCast(info.pos);
		if (intersect == false)
		{
			return;
		}

		LastPos = info.pos;
		m_RecvDragEvent = true;
	}

	private void OnDraggingEnd(DragInfo info)
	{
		m_RecvDragEvent = false;
	}

	// コライダの接触判定
	private bool RayCast(Vector2 pos)
	{
		UnityEngine.Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		var mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & (int)Singleton<UIManager>.I.UICamera.eventReceiverMask;
		var rangeDistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance :
				Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, rangeDistance, mask))
			return false;
		return hit.collider.gameObject == gameObject;
	}

}
