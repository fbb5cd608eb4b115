/*
 * Draws an edge-of-screen marker for a warp box that is off screen. Start moves the sprite under
 * the radar root and adds a pulsing cyan-to-transparent tween. Each frame, Update projects the
 * warp position onto the screen and clamps it to the screen border. It then rotates the marker to
 * follow the warp's forward direction.
 */
using UnityEngine;

public class WarpPosCursor : MonoBehaviour
{
	TouchWarpBox parentWarp;
	public TouchWarpBox ParentWarp {
		get { return parentWarp; }
		set { parentWarp = value; }
	}
	UISprite spr;
	float maxSize;

	// Use this for initialization
	void Start ()
	{
		spr = GetComponent<UISprite>();
		transform.parent = Singleton<InGameManager>.I.InGameUI.radarRoot.transform;
		transform.localScale = Vector3.one;
		// This is half the sprite's larger side, so a 64x32 sprite gives 32, and it is used as the
		// margin that keeps the sprite fully on screen.
		maxSize = Mathf.Max(spr.width, spr.height) * 0.5f;
		
		TweenColor tween = gameObject.AddComponent<TweenColor>();
		tween.from = Color.cyan;
		tween.to = new Color(tween.from.r, tween.from.g, tween.from.b, 0);
		tween.duration = 0.5f;
		tween.style = UITweener.Style.PingPong;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 vec = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position);
		// The marker is hidden when the warp lies inside the margin, or when z is negative, which
		// means the warp is behind the 3D camera.
		if((0 + maxSize < vec.x && vec.x < Screen.width - maxSize && 0 + maxSize < vec.y && vec.y < Screen.height - maxSize)
		|| vec.z < 0)
		{
			spr.enabled = false;
			return;
		}
		vec.z = 0;
		Vector3 center = vec;
		// Each axis is clamped on its own, so a warp off a corner puts the marker at that corner.
		if(center.x > Screen.width - maxSize)
			center.x = Screen.width - maxSize;
		else if(center.x < 0 + maxSize) 
			center.x = 0 + maxSize;
		
		if(center.y < 0 + maxSize)
			center.y = 0 + maxSize;
		else if(center.y > Screen.height - maxSize)
			center.y = Screen.height - maxSize;
		
		if(Singleton<CameraManager>.I.root2D != null)
		{
			spr.transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(center);
			Vector3 sscenter = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position + parentWarp.transform.forward);
			sscenter.z = 0;
			
			Vector3 pp = sscenter - vec;
			spr.enabled = true;
			// The angle from atan2(-x, y) turns the sprite's up axis toward the screen-space
			// direction of the warp's forward vector.
			spr.transform.rotation = Quaternion.Euler(0, 0, (Mathf.Rad2Deg * Mathf.Atan2(-pp.x, pp.y)));
		}
	}
	
	void LateUpdate()
	{
	}
}
