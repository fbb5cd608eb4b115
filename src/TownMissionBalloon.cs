/*
 * Keeps a town mission balloon pinned above a building and fades it in or out. Each LateUpdate
 * projects the building's position through the 3D camera's viewport into the 2D camera's world
 * space and picks an icon from the player's mission flags. While bProcess is set, it steps the
 * sprites' alpha by 0.2. Show starts a fade, and OnButton opens the mission menu for the building.
 */
using UnityEngine;

public class TownMissionBalloon : MonoBehaviour
{
	//=========================================================================
	// メンバ変数

	// -------------------------------------
	// private
	[SerializeField] private GameObject inprogressIconObject;
	[SerializeField] private GameObject newIconObject;
	[SerializeField] private GameObject clearIconObject;

	/// <summary>
	/// Set by Show only when a target is passed; cleared when a fade-out finishes.
	/// </summary>
	private Building targetBuilding;
	private float alphaValue;
	/// <summary>
	/// bShow is the requested visibility; bProcess stays true while a fade is running.
	/// </summary>
	private bool bShow;
	private bool bProcess;
    //アイコンのモードタイプ
    private IconMode iconMode;

	enum IconMode
    {
		None,
        Default,
        New,
        Clear,
        MAX
    }

	void LateUpdate(){
		//=========================================================================
		// ターゲット位置と紐付け

		Vector3 targetPos;
		Vector3 worldPos;

		{
			if (null != targetBuilding && null != targetBuilding.ModelObject) {
				targetPos = targetBuilding.ModelObject.transform.position;
				// Anchors the balloon 3 world units above the model's origin.
				targetPos.y += 3f;

				worldPos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( targetPos );
				worldPos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(worldPos);
				worldPos.z = 0;

				transform.position = worldPos;
			}
		}

		IconMode cmdIconMode = IconMode.None;

		// Clear outranks New, which outranks the in-progress icon; only a flag value of exactly 1
		// counts.
		if (Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == 1)
        {
			clearIconObject.SetActive (true);
			inprogressIconObject.SetActive (false);
			newIconObject.SetActive (false);
			cmdIconMode = IconMode.Clear;
		} else if (Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew == 1)
        {
			newIconObject.SetActive(true);
			inprogressIconObject.SetActive(false);           
			clearIconObject.SetActive(false);
			cmdIconMode = IconMode.New;
		} else
        {
			inprogressIconObject.SetActive(true);
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
			cmdIconMode = IconMode.Default;
		}

		// A new icon restarts the fade from 0. During a fade-out, this hides the balloon in the
		// same frame.
		if (cmdIconMode != iconMode)
        {
            //次のアイコンが違っていた場合はフェードは０から
            alphaValue = 0;
			bProcess = true;
			iconMode = cmdIconMode;
		}

		// 処理しない？
		if (!bProcess) {
			return;
		}

        //更新のたびにアルファ値を更新しています
        UpdateSpriteAlpha();

		//=========================================================================
		// 表示

		if (bShow)
        {
            //アルファー値をプラスする
			if (1f <= alphaValue) {
				bProcess = false;
			} else {
				alphaValue += 0.2f;
			}
		} else {
            //非アクティブでなければ
			if (gameObject.activeInHierarchy) {
                //非表示
				if (0f >= alphaValue) {
					// Once faded to 0, the object deactivates, which halts LateUpdate until Show
					// reactivates it.
					gameObject.SetActive (false);
					targetBuilding = null;
					bProcess = false;
				} else {
                    //アルファー値を下げる
					alphaValue -= 0.2f;
				}
			}
		}
	}

    //共通化のために作っている裏処理
	void UpdateSpriteAlpha() {
		UISprite[] sprites = GetComponentsInChildren<UISprite>();

		foreach (UISprite s in sprites) {
			s.alpha = alphaValue;
		}
	}

	public void Show( bool show, Building target = null ) {
        //同じなら処理を行わない
		if (show == bShow) {
			return;
		}


        //アクティブにする
		gameObject.SetActive( true );

        //紐づく建物を変更
		if( null != target ){
			// A null target keeps the current one.
			targetBuilding = target;
		}

        //進行中フラグをON
		bProcess = true;
        //表示するかどうか変更
		bShow = show;

        //表示するならアルファーは0に
		if (show) {
			alphaValue = 0f;
		} else {
            //非表示ならアルファーは不透明に
			alphaValue = 1f;
		}
	}

    //クリックした時の処理
	void OnButton() {
		if( null == targetBuilding ){
			return;
		}
        
		Building m_buiding = Singleton<TownManager>.I.GetTargetBuilding ();

		bool check_val = false;

        //ターゲットする建物がいなければ
		if (null == m_buiding) {
			// The mission menu opens only when TownManager has no target building or that building
			// is in STANDBY.
			check_val = true;
		} else if (m_buiding.MoveStateMode == Building.MOVE_STATE.STANDBY) { 
            //建物がスタンバイだったら
			check_val = true;
		}

        //タウンミッションを開く
		if (check_val) {
			Singleton<OutGameManager>.I.Menu.OpenTownMission (targetBuilding);
		}
	}

	public bool IsShow()
	{
		return bShow;
	}
}
