// Stand-in for NGUI (UIGrid): Reposition puts the active children in a row, one cell width apart.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform) {
			if (!child.gameObject.activeSelf) {
				continue;
			}
			child.localPosition = new Vector3(i * cellWidth, 0f, child.localPosition.z);
			i++;
		}
	}
}
