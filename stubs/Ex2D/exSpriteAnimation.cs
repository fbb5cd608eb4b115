// Stand-in for ex2D (exSpriteAnimation): keeps the name of the clip the game plays; shows nothing.
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	public string playing;

	public void Play(string name)
	{
		playing = name;
	}
}
