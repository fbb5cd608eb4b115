// Stand-in for the Unity engine (UnityEngine.Camera): keeps the settings the game sets and projects points with a plain
// perspective or orthographic projection; draws nothing. The camera looks along its transform's forward (+z).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		Matrix4x4? customProjection;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = Color.black;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		// The enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection.HasValue) return customProjection.Value;
				if (orthographic)
				{
					float w = orthographicSize * Aspect;
					return Matrix4x4.Ortho(-w, w, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, Aspect, nearClipPlane, farClipPlane);
			}
			set { customProjection = value; }
		}

		public void ResetProjectionMatrix() { customProjection = null; }

		// The pixel area drawn to: the viewport rect of the target texture or of the screen.
		Rect PixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		float Aspect
		{
			get
			{
				Rect p = PixelRect;
				return p.height != 0f ? p.width / p.height : 1f;
			}
		}

		// Half the view height at one unit of depth (perspective) or in all (orthographic).
		float HalfHeight(float depth)
		{
			return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * depth;
		}

		// x, y in 0..1 across the view, z the depth in world units in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(v.z);
			return new Vector3(0.5f + v.x / (2f * h * Aspect), 0.5f + v.y / (2f * h), v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 v = new Vector3((position.x - 0.5f) * 2f * h * Aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * v;
		}

		// x, y in pixels from the screen's lower left corner, z the depth in world units.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = PixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = PixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z));
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : start - transform.position;
			return new Ray(start, dir);
		}
	}
}
