// Stand-in for NGUI (UIDrawCall): the materials of a draw call; the stand-in draws nothing, so none exists.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public Material dynamicMaterial;
	public Material baseMaterial;
}
