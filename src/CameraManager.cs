using UnityEngine;

/// <summary>
/// カメラ管理.
/// Holds the 2D (UI) and 3D (world) cameras and converts positions between them.
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
	//!< 2D(UI) カメラ.
	public Camera root2D;
	//!< 3D カメラ: the one a scene set, else the main camera (the Common scene's) once that scene's is gone.
	public Camera root3D { get { return m_Root3D != null ? m_Root3D : Camera.main; } set { m_Root3D = value; } }
	private Camera m_Root3D;

	//!< カメラに近いキャラのアウトライン幅.
	public float outlineMinDistanceSize = 0.003f;
	//!< カメラから遠いキャラのアウトライン幅.
	public float outlineMaxDistanceSize = 0.006f;

	/// <summary>
	/// 3D 座標を 2D カメラの座標に変換. Zero while either camera is missing.
	/// </summary>
	public Vector3 Get2DPosition(Vector3 position)
	{
		if (root3D == null || root2D == null)
		{
			return Vector3.zero;
		}
		return root2D.ScreenToWorldPoint(root3D.WorldToScreenPoint(position));
	}

	/// <summary>
	/// 画面座標から 3D カメラでレイを飛ばし、当たった位置を返す.
	/// </summary>
	public bool Get3DHitPositionAtRayCastfromScreen(Vector2 screenPosition, out Vector3 hitPosition, int layerMask)
	{
		hitPosition = Vector3.zero;
		if (root3D == null)
		{
			return false;
		}
		Ray ray = root3D.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			return false;
		}
		hitPosition = hit.point;
		return true;
	}
}
