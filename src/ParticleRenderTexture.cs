/*
 * Renders this object's particle system into a temporary render texture and shows it through a UI
 * texture. Awake builds a child orthographic camera and a child UITexture and leaves both
 * disabled. Play enables them, allocates a texture of textureSize, starts the particles and starts
 * a coroutine. The coroutine waits until the particles stop, then frees the texture and disables
 * both again. The camera's targetTexture is the only record of the current allocation, so Play and
 * the coroutine both free the texture through it.
 */
using System.Collections;
using UnityEngine;


public class ParticleRenderTexture : MonoBehaviour {
	[SerializeField]
	private Vector2 textureSize;
	[SerializeField]
	private int depth;

	private ParticleSystem m_Particle;
	private Camera m_Camera;
	private UITexture m_UITexture;

	private void Awake() {
		m_Particle = this.GetComponent<ParticleSystem>();

		var cam = new GameObject("ParticleCamera", typeof(Camera));
		m_Camera = cam.GetComponent<Camera>();
		m_Camera.transform.parent				= this.transform;
		m_Camera.transform.localPosition		= new Vector3(0.0f, 0.0f, 0.0f);
		m_Camera.transform.localScale			= Vector3.one;
		m_Camera.gameObject.layer				= LayerMask.NameToLayer("Default");
		m_Camera.cullingMask					= 1 << LayerMask.NameToLayer("Default");
		m_Camera.orthographic					= true;
		m_Camera.orthographicSize				= 1.0f;
		// With orthographic size 1 and clip planes -1 to 1, the camera captures a box two units
		// tall centred on the object, over a transparent background.
		m_Camera.nearClipPlane					= -1.0f;
		m_Camera.farClipPlane					= 1.0f;
		m_Camera.clearFlags						= CameraClearFlags.SolidColor;
		m_Camera.backgroundColor				= Color.clear;

		var tex = new GameObject("ParticleTexture", typeof(UITexture));
		m_UITexture = tex.GetComponent<UITexture>();
		m_UITexture.transform.parent			= this.transform;
		m_UITexture.transform.localPosition		= new Vector3(0.0f, 0.0f, 0.0f);
		m_UITexture.transform.localScale		= Vector3.one;
		// The UI texture takes the particle object's original layer before the particle is moved
		// to Default, so the image appears where the particle was, while the particle itself moves
		// to the only layer the private camera culls.
		m_UITexture.gameObject.layer			= m_Particle.gameObject.layer;
		m_UITexture.depth						= this.depth;

		m_Particle.gameObject.layer				= LayerMask.NameToLayer("Default");

		m_Camera.enabled						= false;
		m_UITexture.enabled						= false;
	}

	public void Play() {
		Play(false);
	}

	/// <summary>
	/// Each call takes a new temporary texture; calling again before the release coroutine ends
	/// gives back the previous texture first.
	/// </summary>
	public void Play(bool withChildren) {
		m_Camera.enabled						= true;
		m_UITexture.enabled						= true;

		// Stopping the coroutine first keeps a pending release from freeing the new texture; the
		// old texture is freed here instead.
		StopAllCoroutines();
		if(m_Camera.targetTexture != null) {
			RenderTexture.ReleaseTemporary(m_Camera.targetTexture);
		}

		// Width and height are truncated to int, and no depth buffer is requested.
		var texture = RenderTexture.GetTemporary(
			(int)textureSize.x, (int)textureSize.y, 0, RenderTextureFormat.ARGB32);
		m_Camera.targetTexture					= texture;

		m_UITexture.mainTexture					= texture;
		m_UITexture.width						= (int)textureSize.x;
		m_UITexture.height						= (int)textureSize.y;
		m_UITexture.Update();

		m_Particle.Play(withChildren);
		StartCoroutine(ReleaseTexuter());
	}

	/// <summary>
	/// Polls once per frame; clearing the camera target before the release leaves nothing for a
	/// later Play to free a second time.
	/// </summary>
	private IEnumerator ReleaseTexuter() {
		while(m_Particle.isPlaying) {
			yield return null;
		}

		var released = m_Camera.targetTexture;
		m_Camera.targetTexture					= null;
		RenderTexture.ReleaseTemporary(released);

		m_Camera.enabled						= false;
		m_UITexture.enabled						= false;
	}


	/// <summary>
	/// Draws the capture area in the editor, scaled by the object's world scale.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.DrawWireCube(this.transform.position, new Vector3(
			textureSize.x * this.transform.lossyScale.x,
			textureSize.y * this.transform.lossyScale.y));
	}
}
