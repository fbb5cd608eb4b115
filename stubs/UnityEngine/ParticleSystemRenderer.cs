// Stand-in for the Unity engine (UnityEngine.ParticleSystemRenderer): the renderer of a particle system; draws nothing.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
