// Stand-in for the Unity image effect BlurEffect: keeps the blur settings the game sets; blurs nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public Shader blurShader;
	public float blurSpread = 0.6f;
	public int iterations = 3;
}
