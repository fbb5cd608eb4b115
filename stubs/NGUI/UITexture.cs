// Stand-in for NGUI (UITexture): keeps the texture, material and shader the game sets and reads; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Shader shader;
}
