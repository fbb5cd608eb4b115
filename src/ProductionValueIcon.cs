/*
 * Gold icon that floats above a building and fades in and out in alpha steps of 0.2 per frame.
 * Show starts a fade, and LateUpdate follows the building and steps the alpha. When a fade-out
 * reaches zero, the icon deactivates and forgets its building.
 */
using UnityEngine;

public class ProductionValueIcon : MonoBehaviour {
	
	[SerializeField]
	GameObject				goldObject;

	Building 				targetBuilding;
	
	bool bShow = false;
	bool bProcess = false;
	
	float alphaValue = 1.0f;
	
	void LateUpdate()
	{
		// 座標合わせ
		if (null != targetBuilding && null != targetBuilding.ModelObject)
		{
			Vector3 targetPos = targetBuilding.ModelObject.transform.position;			
			// The icon sits a fixed 4 units above the model origin, mapped from the 3D camera to
			// the 2D camera.
			targetPos.y += 4.0f;
			
			Vector3 viewPoint = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(targetPos);
			Vector3 worldPoint = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewPoint);
			worldPoint.z = 0f;
			transform.position = worldPoint;
		}
		
		if (!bProcess)
		{
			return;
		}

		// Sprites receive the alpha from before this frame's step, so a fade from 0 reaches 1
		// after about five frames.
		UpdateSpriteAlpha ();

		if (bShow)
		{	
			if (1.0f <= alphaValue)
			{
				bProcess = false;
				return;
			}
			alphaValue += 0.2f;			
		}
		else
		{
			if (gameObject.activeInHierarchy)
			{
				if (0 >= alphaValue)
				{
					gameObject.SetActive (false);
					targetBuilding = null;
					bProcess = false;
				}
				else
				{
					alphaValue -= 0.2f;
				}
			}
		}
	}

	void UpdateSpriteAlpha()
	{
		foreach (UISprite sprite in GetComponentsInChildren<UISprite> ())
		{
			sprite.alpha = alphaValue;
		}
	}
	
	public void Show(bool show, Building target = null)
	{
		// A call that repeats the current state is ignored, and a null target keeps the previous
		// building.
		if (show == bShow)
		{
			return;
		}
		gameObject.SetActive (true);
		
		if (null != target)
		{
			targetBuilding = target;
		}

		bProcess = true;
		bShow = show;
		if (show)
		{
			alphaValue = 0.0f;
		}
		else
		{
			alphaValue = 1.0f;
		}
	}
	
	void OnButton()
	{
		if (null == targetBuilding)
		{
			return;
		}
		
		targetBuilding.PickingProductionValue ();
	}
	
	public bool IsShow()
	{
		return bShow;
	}
}
