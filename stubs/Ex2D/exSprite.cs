// Stand-in for ex2D (exSprite): keeps the atlas, sprite index, colour, size, offset and scale the game
// sets and reads; draws nothing.
using UnityEngine;

public class exSprite : MonoBehaviour
{
	public exAtlas atlas;
	public int index = -1;
	public Color color = Color.white;
	public float height;
	public Vector2 offset;
	public Vector2 scale = Vector2.one;

	public void SetSprite(exAtlas newAtlas, int newIndex, bool useTextureOffset)
	{
		atlas = newAtlas;
		index = newIndex;
	}

	/// <summary>Applies the changes to the mesh; there is no mesh.</summary>
	public void Commit()
	{
	}
}
