/*
 * Coroutine-driven banner shown over a building when its construction or level-up finishes.
 * PlayLogo hides the banner and waits for the main camera's position lerp. It then picks the logo,
 * jingle and level digits, and shows the banner until the animation stops. LateUpdate keeps the
 * banner pinned above the building every frame. UpdatePosition dereferences targetBuilding, so
 * PlayLogo must set it before the object is active.
 */
using UnityEngine;
using System.Collections;

public class CompleteLogo : MonoBehaviour {
	[SerializeField]
	Logo				upgradeLogo;
	
	[SerializeField]
	Logo				completeLogo;
	
	[SerializeField]
	UISprite numSprite1;
	
	[SerializeField]
	UISprite numSprite2;

	Building			targetBuilding;
	
	public IEnumerator PlayLogo(Building target)
	{
		gameObject.SetActive (false);
		targetBuilding = target;
		
		// "建設完了!"の表示位置決めた後アニメーションが見えてしまうので、完全に見えなくしておく
		UpdatePosition ();
		yield return new WaitForSeconds (Singleton<TownManager>.I.MainCamera.posLerpTime);
						
		Animation playAnimation = null;
		// At level 1 the complete logo plays; any other level uses the upgrade logo.
		if( 1 == target.Info.bLevel )
		{
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
			upgradeLogo.animation.gameObject.SetActive(false);
			completeLogo.animation.gameObject.SetActive(true);
			playAnimation = completeLogo.animation;
		}
		else
		{
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_done, false);
			upgradeLogo.animation.gameObject.SetActive(true);
			completeLogo.animation.gameObject.SetActive(false);
			playAnimation = upgradeLogo.animation;
		}
		playAnimation.Play(playAnimation.clip.name);
		
		// Levels below 10 use one digit sprite and higher levels use two; for example, level 12
		// gives townfont_01 and townfont_02.
		if (10 > target.Info.bLevel)
		{
			numSprite1.gameObject.SetActive(true);
			numSprite2.gameObject.SetActive(false);
			numSprite1.spriteName = "townfont_0" + target.Info.bLevel.ToString();
		}
		else
		{
			numSprite1.gameObject.SetActive(true);
			numSprite2.gameObject.SetActive(true);
			numSprite1.spriteName = "townfont_0" + (target.Info.bLevel/10).ToString();
			numSprite2.spriteName = "townfont_0" + (target.Info.bLevel%10).ToString();
		}
		
		// The banner is positioned again just before activation so that its first visible frame is
		// already in place.
		UpdatePosition ();
				
		gameObject.SetActive (true);

		while (playAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		// 座標合わせ
		UpdatePosition ();
	}

	void UpdatePosition()
	{
		Vector3 targetPos = targetBuilding.ModelObject.transform.position;
		// The anchor sits the model's box collider height plus 2 units above the model origin. It
		// is projected from the 3D camera into the 2D UI camera through viewport coordinates.
		targetPos.y += targetBuilding.ModelObject.GetComponent<BoxCollider>().size.y + 2.0f;
		
		Vector3 viewPoint = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(targetPos);
		Vector3 worldPoint = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewPoint);
		worldPoint.z = 0f;
		transform.position = worldPoint;
	}
}
