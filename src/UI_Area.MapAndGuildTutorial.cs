/*
 * Drives the area screen's map camera zoom and centring, and walks the map character between
 * locations along their prev-location links. It also keeps the deck arrows and page icons in step
 * with the centred deck, and opens the unit edit list and the tutorial talks. The deck-update and
 * reward requests share one error path for most errors: a Yes on the dialog repeats the same
 * request, and No leaves for the Fatal scene. MapInAnimation and MapOutAnimation share
 * m_hasCompletedZoom, so a zoom requested while another is running is dropped. ScreenOut hides the
 * area screen while the unit edit list is open, and ScreenIn restores it when the list closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;
using App.CutScene;

public partial class UI_Area : UIController
{
    /// <summary>
    /// Zooms the map camera in and lowers the horizon over sec seconds. The camera-move oncomplete
    /// runs the caller's onComplete first and then reopens the m_hasCompletedZoom gate. The
    /// rotation tween reports each frame to OnUpdateCameraMove, so the sunlight fades as the tilt
    /// changes.
    /// </summary>
    void MapInAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear, Action onComplete = null)
    {
        // While a zoom is in progress, this call does nothing and onComplete is never invoked.
        if (m_hasCompletedZoom == false)
        {
            return;
        }
        m_hasCompletedZoom = false;

        Action onComplete_ = () =>
        {
            if (onComplete != null)
                onComplete();
            m_hasCompletedZoom = true;
        };

        // There are two target sets. IsSpecifyArea picks y -250, z -520, x 340; otherwise the
        // targets are y -450, z -400, x -45. All are local values, because every tween passes
        // islocal.
        int n1 = -450, n2 = -400, n3 = -45;
        int meti1 = -250, meti2 = -520, meti3 = 340;
        bool b = m_MapInfo.IsSpecifyArea;
        int y = b ? meti1 : n1;
        int z = b ? meti2 : n2;
        int rotX = b ? meti3 : n3;
        iTween.MoveTo(
            m_MapInfo.m_3DCamera.gameObject,
            iTween.Hash("y", y, "z", z, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "oncomplete", onComplete_)
        );
        iTween.RotateTo(
            m_MapInfo.m_3DCamera.gameObject,
            iTween.Hash("x", rotX, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject)
        );
        iTween.MoveTo(
            m_MapInfo.m_Holizon.gameObject,
            iTween.Hash("y", 0, "islocal", true, "easetype", easetype, "delay", delay, "time", sec)
        );
    }

    /// <summary>
    /// Reverses the zoom: the camera returns to y 0, z -800 with no tilt, and the horizon rises to
    /// y 256. It shares the m_hasCompletedZoom gate with MapInAnimation, so an in-zoom and an
    /// out-zoom never overlap.
    /// </summary>
    void MapOutAnimation(float sec = 1, float delay = 0, iTween.EaseType easetype = iTween.EaseType.linear)
    {
        if (m_hasCompletedZoom == false)
        {
            return;
        }
        m_hasCompletedZoom = false;

        Action onComplete = () =>
        {
            m_hasCompletedZoom = true;
        };

        iTween.MoveTo(
            m_MapInfo.m_3DCamera.gameObject,
            iTween.Hash("y", 0, "z", -800, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "oncomplete", onComplete)
        );
        iTween.RotateTo(
            m_MapInfo.m_3DCamera.gameObject,
            iTween.Hash("x", 0, "islocal", true, "easetype", easetype, "delay", delay, "time", sec, "onupdate", "OnUpdateCameraMove", "onupdatetarget", gameObject)
        );
        iTween.MoveTo(
            m_MapInfo.m_Holizon.gameObject,
            iTween.Hash("y", 256, "islocal", true, "easetype", easetype, "delay", delay, "time", sec)
        );
    }

    /// <summary>
    /// Polls once per frame until the location image has a texture, then calls onComplete. If no
    /// texture is ever assigned, the coroutine never finishes. It must be run with StartCoroutine.
    /// </summary>
    public IEnumerator WaitLocationTextureLoad(Action onComplete)
    {
        while (m_LocationInfo.m_TextureImage.mainTexture == null)
        {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
    }

    /// <summary>
    /// Defers onComplete until the end of the current frame.
    /// </summary>
    IEnumerator WaitOneFrame(Action onComplete)
    {
        yield return new WaitForEndOfFrame();
        onComplete();
    }

    void MoveCameraToCurrentLocation(Action onComplete)
    {
        StartCoroutine(MoveCameraToPosition(m_AreaLocations[m_CurrentLocationNo].transform.localPosition, onComplete));
    }

    /// <summary>
    /// Centres the map on pos by moving m_3DRoot the opposite way, measured from m_Ofs. Example:
    /// pos (100, 50, 0) with m_Ofs (20, 10, 0) gives a target of (-80, -40, 0).
    /// </summary>
    IEnumerator MoveCameraToPosition(Vector3 pos, Action onComplete = null)
    {
        Vector3 tpos = (pos - m_Ofs) * -1;
        iTween.MoveTo(
            m_MapInfo.m_3DRoot.gameObject,
            iTween.Hash(
                "position", tpos,
                "islocal", true,
                "time", m_CameraTime,
                "delay", m_CameraDelay,
				"onupdate", (Action<float>)((float rate) => {
					// The clip offset is set to the negated root position on every update and
					// again at the end. This keeps the clipping region where it was on screen
					// while the root slides.
					m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
				}),
				"oncomplete", (Action)(()=>{
					m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
				})
            )
        );
        // Completion is timed by the same time plus delay given to the tween, not by the tween's
        // oncomplete, so onComplete runs once that span has passed.
        yield return new WaitForSeconds(m_CameraTime + m_CameraDelay);
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Maps camera pitch to sunlight alpha. DeltaAngle turns the Euler x into a signed angle, and
    /// its magnitude is divided by 45. At -45 the alpha is 1 and at 0 it is 0; 340 becomes -20,
    /// giving about 0.44. Does nothing when m_Sunlight is missing.
    /// </summary>
    void OnUpdateCameraMove()
    {
        if (m_Sunlight == null)
        {
            return;
        }
        float rot = Mathf.DeltaAngle(0f, m_MapInfo.m_3DCamera.transform.localRotation.eulerAngles.x);
        m_Sunlight.GetComponent<Sunlight>().alpha = Mathf.Abs(rot) / 45f;
    }

	/// <summary>
	/// Builds the list of m_AreaLocations indices the character passes on the way from startNo to
	/// endNo. Each location points to its parent through prevLocationId. Both ends walk up those
	/// links toward the root, and the two chains are joined at the nearest shared entry.
	/// </summary>
	IList GetLocationPath(int startNo, int endNo) {
		List<int> startPath = new List<int> (); 
		List<int> endPath = new List<int> ();
		Dictionary<int, int> dic = new Dictionary<int, int> ();
		// Maps each locationId to its index in m_AreaLocations. Entries without a m_Location are
		// skipped, and two entries with the same locationId make Add throw.
		foreach(var d in m_AreaLocations.Select((v,i)=>new tk<UI_AreaLocation, int>(v, i))) {
            if (d.v.m_Location == null)
                continue;
			dic.Add (d.v.m_Location.locationId, d.i);
		}
		// Each step adds the current index, then stops at a location without data or one whose
		// prevLocationId is not on this map. The counter caps the walk at startNo + 1 steps, so a
		// loop in the links cannot run forever.
		for(int i = startNo, n = 0; n <= startNo; ++n) {
			startPath.Add (i);
            if (m_AreaLocations[i].m_Location == null)
                break;
			int prev = m_AreaLocations[i].m_Location.prevLocationId;
			if(!dic.ContainsKey(prev)) {
				break;
			}
			i = dic [prev];
		}
		for(int i = endNo, n = 0; n <= endNo; ++n) {
			endPath.Add (i);
            if (m_AreaLocations[i].m_Location == null)
                break;
			int prev = m_AreaLocations[i].m_Location.prevLocationId;
			if(!dic.ContainsKey(prev)) {
				break;
			}
			i = dic [prev];
		}
		// Reversed so endPath reads root first and ends at endNo.
		endPath.Reverse ();
		int head = 0, tail = startPath.Count - 1, head2 = 0, tail2 = endPath.Count - 1;
		// The first entry of startPath that is also in endPath is the nearest shared ancestor. Example:
		// links 2→1→0 and 3→1→0, start 2, end 3: startPath is [2,1,0] and endPath is [0,1,3]. The shared
		// entry is 1, giving [2,1] + [1,3], and Distinct makes that [2,1,3]. With no shared entry,
		// all of startPath is followed by all of endPath.
		foreach (var e in startPath) {
			if (endPath.Contains(e)) {
				tail = startPath.IndexOf (e);
				head2 = endPath.IndexOf (e);
				break;
			}
		}
		// head stays 0 and tail2 stays at the last index, so only tail and head2 move. When no
		// entry is shared, tail is the last index of startPath and head2 is 0.
		var pathList = startPath.GetRange (head, tail - head + 1).Concat (endPath.GetRange (head2, tail2 - head2 + 1)).Distinct().ToList();
		return pathList;
	}

	/// <summary>
	/// Walks m_CharacterAdjust along the location path at m_TestCharaWalkSpeed, playing the run
	/// motion at the start and the idle motion at the end. Equal indices do nothing. A negative
	/// startNo means there is no start location, so the path is the end location given twice.
	/// </summary>
	void WalkCharacter(int startNo, int endNo) {
		if (startNo == endNo) {
			return;
		}
		m_MapInfo.m_TweenPath.nodes = new List<Vector3>();
		// With movetopath false, the tween does not insert the current position as a first node.
		// Here the character is therefore placed at the end location rather than walking to it.
		if(startNo < 0) {
			m_MapInfo.m_TweenPath.nodes.Add ( m_AreaLocations [endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
			m_MapInfo.m_TweenPath.nodes.Add ( m_AreaLocations [endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
		} else {
			var list = GetLocationPath(startNo, endNo);
			foreach(int e in list) {
				var p = m_AreaLocations [e].transform.localPosition;
				// Only the two endpoints get m_TestCharaPosAdjust; locations passed in between use
				// their raw positions.
				if(e == startNo || e == endNo) {
					p += m_MapInfo.m_TestCharaPosAdjust;
				}
				m_MapInfo.m_TweenPath.nodes.Add (p);
			}
		}
		Vector3 oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
		// The tween reads its nodes back by the name "Path", so it follows the list filled above
		// only if m_TweenPath carries that name.
		iTween.MoveTo(m_MapInfo.m_CharacterAdjust.gameObject, iTween.Hash("path", iTweenPath.GetPath("Path"),
			"speed", m_TestCharaWalkSpeed,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", (Action)(() => {
				Motion.CrossFadeRun(m_MapInfo.m_Character.animation, (int)m_MapInfo.m_Character.unit.Card.motionType, m_MapInfo.m_Character.EquipWeapon.type, m_MapInfo.m_Character.jobStyleScene, ref m_MapInfo.m_Character.currentAnimationName);
			}),
			"onupdate", (Action)(()=>{
				// Facing comes from this frame's movement. Frames with no movement are skipped,
				// because Atan2(0, 0) would give 0 and snap the facing. Example: moving along +y
				// gives 90 degrees, so rangX is 0; moving along +x gives 0, so rangX is -90.
				Vector3 night = m_MapInfo.m_CharacterAdjust.transform.localPosition - oldPosition;
				if(night.sqrMagnitude <= 0) {
					return;
				}
				float ang = Mathf.Atan2( night.y, night.x) * Mathf.Rad2Deg;
				float rangX = ang - 90;
				m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(rangX, Vector3.down);
				oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
			}),
			"oncomplete", (Action)(()=>{
				// At the end the character turns to 180 about the down axis, keeping the same
				// m_CharaSlant tilt it had while walking.
				float rangX = 180;
				m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(rangX, Vector3.down);
				Motion.CrossFadeIdleForInn(0, m_MapInfo.m_Character.animation, (int)m_MapInfo.m_Character.unit.Card.motionType, m_MapInfo.m_Character.EquipWeapon.type, m_MapInfo.m_Character.jobStyleScene, ref m_MapInfo.m_Character.currentAnimationName);
			})
		));

	}

    /// <summary>
    /// Runs when a deck list item is centred. The deck number is the object's name with
    /// "UI_DeckListItem" removed, so "UI_DeckListItem3" gives deck 3. Other names, or a suffix that
    /// is not a number, change nothing.
    /// </summary>
    void OnCenterOfChild(GameObject centeredObject)
    {
        if (centeredObject.name.Contains("UI_DeckListItem"))
        {
            string name_ = centeredObject.name.Replace("UI_DeckListItem", string.Empty);
            int deckNo = 0;
            if (Int32.TryParse(name_, out deckNo) == true)
            {
                m_DeckInfo.m_CurrentDeckNo = deckNo;

                //左矢印
                iTween.StopByName(m_DeckInfo.m_SpriteArrowL.gameObject, "ArrowLAnimation");
                // The looping arrow tween is stopped by name before it is restarted, so repeated
                // centring does not stack tweens. The left arrow hides on deck 0; otherwise it
                // slides from -10 to 0 every 2 seconds.
                if (deckNo <= 0)
                {
					m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(false);
                }
                else
                {
					m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(true);
                    Vector3[] path = new Vector3[2];
                    path[0] = new Vector3(-10f, 0f);
                    path[1] = Vector3.zero;
                    iTween.MoveTo(m_DeckInfo.m_SpriteArrowL.gameObject, iTween.Hash(
                        "name", "ArrowLAnimation",
                        "path", path,
                        "islocal", true,
                        "time", 2f,
                        "easetype", iTween.EaseType.linear,
                        "looptype", iTween.LoopType.loop
                    ));
                }

                //右矢印
                iTween.StopByName(m_DeckInfo.m_SpriteArrowR.gameObject, "ArrowRAnimation");
                // The right arrow hides on the last page; with five page icons, deck 4 hides it.
                if (deckNo >= m_DeckInfo.m_SpritePageIcons.Count - 1)
                {
					m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(false);
                }
                else
                {
					m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(true);
                    Vector3[] path = new Vector3[2];
                    path[0] = new Vector3(10f, 0f);
                    path[1] = Vector3.zero;
                    iTween.MoveTo(m_DeckInfo.m_SpriteArrowR.gameObject, iTween.Hash(
                        "name", "ArrowRAnimation",
                        "path", path,
                        "islocal", true,
                        "time", 2f,
                        "easetype", iTween.EaseType.linear,
                        "looptype", iTween.LoopType.loop
                    ));
                }

                //ページ番号
                foreach(var e in m_DeckInfo.m_SpritePageIcons.Select((v,i)=>new tk<UISprite, int>(v, i))) {
					// Only the icon whose index equals deckNo shows the "on" sprite.
					e.v.spriteName = e.i == deckNo ? "quest_deck_on" : "quest_deck_off";
                }
				m_DeckInfo.SetQuestRestricted(deckNo);
            }
        }
    }

    void InputUserName()
    {
    }

	void OpenCutScene(UI_Talk talk) {
		talk.Next();
	}

	/// <summary>
	/// Shows the unit edit list on the UI camera, adds a background camera, and hides the area
	/// screen with ScreenOut. When the list returns, the deck is sent to the server only if it
	/// changed. In every case except a failed update, the area screen comes back,
	/// onCloseUnitEditList runs and both created objects are destroyed; a failed update leads to
	/// the Fatal scene instead.
	/// </summary>
	public void OpenUnitEditList(Action onCloseUnitEditList) {
		var srcUnitEditList = Resources.Load ("UI/Prefabs/UI_UnitEditList") as GameObject;
		var goUnitEditList = Instantiate (srcUnitEditList) as GameObject;
		goUnitEditList.transform.parent = UIManager.I.UICamera.transform;
		goUnitEditList.transform.localScale = Vector3.one;
		goUnitEditList.transform.localPosition = Vector3.zero;
		m_UnitEditList = goUnitEditList.GetComponent<UI_UnitEditList>();
		
		var srcAreaBGCamera = Resources.Load ("UI/Prefabs/AreaBGCamera") as GameObject;
		m_AreaBGCamera = Instantiate (srcAreaBGCamera) as GameObject;
		m_AreaBGCamera.transform.localScale = Vector3.one;
		m_AreaBGCamera.transform.localPosition = Vector3.zero;
		ScreenOut ();

		m_UnitEditList.gameObject.SetActive (true);
		// The saved deck number is kept so that an unchanged edit can restore it, and so that a
		// deck switch made inside the list counts as a change.
		int deckBackup = GlobalDataManager.I.m_CommonSaveData.deckNo;
		m_UnitEditList.Open (GlobalDataManager.I.m_Player.CurrentDeck.units, true, (based, units) => {
            var handUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
			// An update is needed when 1 to 4 units come back and the count differs, any slot
			// holds a different object, or the saved deck number moved. The count test comes
			// first, so units[u.i] is read only when both arrays have the same length.
			bool update = units != null 
				&& units.Length <= 4
				&& units.Length > 0
				&& (handUnits.Count != units.Length || handUnits.Select((v,i)=>new tk<UnitModel.Param, int>(v, i)).Where(u => u.v != units[u.i]).Count() > 0
                || deckBackup != GlobalDataManager.I.m_CommonSaveData.deckNo);
			if (update) {
				// FrontalCollider is raised for the duration of the request and lowered in its
				// callback.
				UIManager.I.CommonUI.FrontalCollider = true;
				RequestDeckUpdate (units, (ret)=>{
					UIManager.I.CommonUI.FrontalCollider = false;
					if(ret) {
						ScreenIn ();
						onCloseUnitEditList();
						Destroy (m_UnitEditList.gameObject);
						Destroy (m_AreaBGCamera);
					} else {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
				});
			} else {
                GlobalDataManager.I.m_CommonSaveData.deckNo = deckBackup;
				ScreenIn ();
				onCloseUnitEditList();
				Destroy (m_UnitEditList.gameObject);
				Destroy (m_AreaBGCamera);
			}
		});
	}
    
    /// <summary>
    /// Fetches the elite ranking rewards for userId into m_EliteRankingRewards, then calls
    /// onComplete. Any error opens a Yes/No dialog: Yes repeats the request with the same
    /// arguments, and No leaves for the Fatal scene. onComplete therefore runs only after a
    /// success.
    /// </summary>
    void RequestEliteRewards(int userId, Action onComplete)
    {
        EliteRankingRewardSendParam param = new EliteRankingRewardSendParam();
        param.userId = userId;
        NetworkManager.I.Request<EliteRankingRewardSendParam, EliteRankingRewardModel>(EliteRankingRewardModel.URL, param, (ret) =>
        {
            App.Network.Error error = ret.Error;
            switch (error)
            {
                case Error.None:
                    m_EliteRankingRewards = ret.result;
                    onComplete();
                    break;
                default:
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            RequestEliteRewards(userId, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

	/// <summary>
	/// Sends units as the hand of the currently saved deck number. On success, the player's stock
	/// cards and decks are replaced by the server's copies and RefreshDecks runs before
	/// onComplete(true). A missing-equipment error reports false after an OK dialog; other errors
	/// offer a retry or the Fatal scene.
	/// </summary>
	void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete) {
		var param = new DeckUpdateDeckSendParam ();
		param.dn = GlobalDataManager.I.m_CommonSaveData.deckNo;
        param.SetUeids(units);
		NetworkManager.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, param, (ret) => {
			switch(ret.Error) {
			case Error.None:
				GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
				GlobalDataManager.I.m_Player.decks = ret.result.decks;
                GlobalDataManager.I.m_Player.RefreshDecks();
				if(onComplete != null)
					onComplete(true);
				break;
			case Error.ERR_DECK_NO_SET_EQUIPMENT:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (s) => {
					if(onComplete != null)
						onComplete(false);
				});
				break;
			default:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => {
					if(s == Dialog.Result.Yes) {
						RequestDeckUpdate(units, onComplete);
					} else {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
				});
				break;
			}
		});
	}

	/// <summary>
	/// Hides the top menu with no transition time and turns off the coop area, map, common
	/// background and screen effect. ScreenIn turns the same four back on and then shows the top
	/// menu.
	/// </summary>
	void ScreenOut() {
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu (0f);
		m_PlaceCoop.SetActive (false);
		m_PlaceMap.SetActive (false);
		m_CommonBG.SetActive (false);
		UIManager.I.UIEnvironmentScreenEffect.SetActive (false);
	}

	void ScreenIn() {
		m_PlaceCoop.SetActive (true);
		m_PlaceMap.SetActive (true);
		m_CommonBG.SetActive (true);
		UIManager.I.UIEnvironmentScreenEffect.SetActive (true);
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu ();
	}

	/// <summary>
	/// Shows the coop location background. Event locations load a plain texture into
	/// m_TextureImage, which stays hidden until the load finishes. Other locations instantiate a
	/// prefab whose BGCamera renders into m_RenderTexture, and the image then shows that texture
	/// with m_RenderShader. Both load callbacks recheck m_LocationInfo, so a load that ends after
	/// it is gone changes nothing.
	/// </summary>
	public void SetCoopLocation(LocationModel.Param location) {
		if (location.IsEventBgImage ()) {
			if(m_LocationInfo != null && m_LocationInfo.m_TextureImage != null) {
				m_LocationInfo.m_TextureImage.gameObject.SetActive (false);
			}
			ResourceManager.I.LoadAsyncRequest (location.GetImageAssetPath (), this, (asset) => {
				if(m_LocationInfo != null && m_LocationInfo.m_TextureImage != null) {
					m_LocationInfo.LocationPrefabObject = null;	// 吹っ飛んでるので参照を切る
					m_LocationInfo.m_TextureImage.gameObject.SetActive (true);
					m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
				}
			});
		} else {
			ResourceManager.I.LoadAsyncRequest (location.GetPrefabAssetPath (), this, (asset) => {
				if(m_LocationInfo != null) {
					m_LocationInfo.LocationPrefabObject = Instantiate (asset.asset as GameObject) as GameObject;
					m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
					m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
					m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;
					Camera cam = m_LocationInfo.LocationPrefabObject.transform.FindChild ("BGCamera").GetComponent<Camera> ();
					if (cam != null) {
						// The camera's viewport rect is read before targetTexture is assigned and
						// written back afterwards, so it stays as the prefab set it.
						Rect rect = cam.rect;
						cam.targetTexture = m_LocationInfo.m_RenderTexture;
						cam.rect = rect;
					}
					// Textureを更新
					m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
					m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
				}
			});
		}
	}

    /// <summary>
    /// Makes the deck chosen in the list the saved deck by sending that deck's current hand units.
    /// If it is already the saved deck, this only lowers FrontalCollider and reports true.
    /// onComplete is called on that path without a null check, so callers must pass one.
    /// </summary>
    void RequestDeckNoUpdate(Action<bool> onComplete)
    {
        if (GlobalDataManager.I.m_CommonSaveData.deckNo == m_DeckInfo.m_CurrentDeckNo)
        {
            UIManager.I.CommonUI.FrontalCollider = false;
            onComplete(true);
            return;
        }

        App.Network.DeckUpdateDeckSendParam param = new App.Network.DeckUpdateDeckSendParam();
        int deckNo = m_DeckInfo.m_CurrentDeckNo;
        param.dn = deckNo;
        UnitModel.Param[] units = GlobalDataManager.I.m_Player.decks[deckNo].HandUnits.ToArray();
        param.SetUeids(units);
        UIManager.I.CommonUI.FrontalCollider = true;
        App.Network.NetworkManager.I.Request<App.Network.DeckUpdateDeckSendParam, App.Network.DeckUpdateDeck>(App.Network.DeckUpdateDeck.URL, param, (ret) => {
            switch (ret.Error)
            {
                case Error.None:
                    GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                    GlobalDataManager.I.m_Player.decks = ret.result.decks;
                    GlobalDataManager.I.m_Player.RefreshDecks();
                    // The saved deck number changes only after the server accepts the update.
                    GlobalDataManager.I.m_CommonSaveData.deckNo = deckNo;
                    UIManager.I.CommonUI.FrontalCollider = false;
                    if (onComplete != null)
                        onComplete(true);
                    break;
                // Both errors show the cost-over message and then go to the Inn scene; onComplete
                // is not called on this path.
                case Error.ERR_DECK_NOT_UPDATE:
                case Error.ERR_DECK_NO_SET_EQUIPMENT:
                    string message = MessageManager.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                    UIManager.I.CommonUI.FrontalCollider = false;
                    UIManager.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        message,
                        (sel) => {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                        }
                        , false
                    );
                    break;
                default:
                    // On Yes the request repeats with FrontalCollider still raised; on No it is
                    // lowered before moving to the Fatal scene.
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            RequestDeckNoUpdate(onComplete);
                        }
                        else
                        {
                            UIManager.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Opens the user-name input, destroying any earlier one first so only one exists. Closing it
    /// destroys the input and shows a one-page talk; when that talk ends, the achievement screen is
    /// created.
    /// </summary>
    void popInputUserName()
    {
        if (m_InputUserName != null)
        {
            GameObject.Destroy(m_InputUserName.gameObject);
            m_InputUserName = null;
        }
        GameObject srcInputUserName = Resources.Load("UI/Prefabs/UI_InputUserName") as GameObject;
        GameObject goInputUserName = Instantiate(srcInputUserName) as GameObject;
        goInputUserName.transform.parent = UIManager.I.SystemGUIParent.transform;
        goInputUserName.transform.localScale = Vector3.one;
        goInputUserName.transform.position = Vector3.zero;
        m_InputUserName = goInputUserName.GetComponent<UI_InputUserName>();
        m_InputUserName.m_OnClose = () =>
        {
            // The null check makes a second close call do nothing, because the first call clears
            // m_InputUserName.
            if (m_InputUserName != null)
            {
                GameObject.Destroy(m_InputUserName.gameObject);
                m_InputUserName = null;

                UI_SimpleTalk st = CreateSimpleTalk(UIManager.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
                page.m_Body = MessageManager.I.GetMessage(Message.Common_msg.TUTO_TALK_ACHIEVEMENT);
                page.SetCharacter(20600000);
                info.m_PageInfos.Add(page);

                st.Open(info, () =>
                {
                    DestroySimpleTalk();
                    Singleton<OutGameManager>.I.Menu.createAchievement();
                });
            }
        };
    }

    /// <summary>
    /// Starts the guild tutorial with a one-page talk, then points a finger at the guild button.
    /// The guild close callback is set first; it turns the guild button on and records
    /// "guild_quest_call", which GuildQuestTutorial checks.
    /// </summary>
    void GuildTutorial()
    {
        Singleton<OutGameManager>.I.Menu.m_GuildCloseCallBack = () =>
        {
            Singleton<OutGameManager>.I.Menu.GuildButtonStatusChange(true);
            GlobalDataManager.I.m_CommonSaveData.read.SetTutorial("guild_quest_call");
        };

        UI_SimpleTalk st = CreateSimpleTalk(UIManager.I.SystemGUIParent);
        UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
        UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
        page.m_Body = MessageManager.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD1);
        page.SetCharacter(10500150);
        info.m_PageInfos.Add(page);

        st.Open(info, () =>
        {
            DestroySimpleTalk();
            Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(Singleton<OutGameManager>.I.Menu.GuildButton, true, true, true, 0f, 0f, string.Empty);
        });
    }

    public void GuildQuestTutorial()
    {
        // Shows the guild quest talk in two cases. The first is when the guild tutorial is done,
        // the guild quest tutorial is not, and "guild_quest_start" is not yet recorded. The second
        // is whenever "guild_quest_call" is recorded. "guild_quest_start" is recorded only when
        // the talk closes.
        if ( (GlobalDataManager.I.m_Tutorial.IsGuildQuestEnd() == false && GlobalDataManager.I.m_Tutorial.IsGuildEnd() == true && GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("guild_quest_start") == false)
            || GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("guild_quest_call") == true)
        {
            CreateSimpleTalk(UIManager.I.SystemGUIParent.gameObject);
            UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
            page.m_Body = MessageManager.I.GetMessage(Message.Common_msg.TUTO_TALK_GUILD6);
            page.SetCharacter(10500150);
            info.m_PageInfos.Add(page);

            m_SimpleTalk.Open(info, () =>
            {
                DestroySimpleTalk();
                GlobalDataManager.I.m_CommonSaveData.read.SetTutorial("guild_quest_start");
            });
        }
    }

    void GuildTutorialMapFinger()
    {
    }

    /// <summary>
    /// After "guild_quest_start" and before the guild quest tutorial ends, points a finger at the
    /// first quest item, replacing any earlier finger. With no quest items, the old finger is only
    /// removed.
    /// </summary>
    void GuildTutorialLocationFinger()
    {
        if (GlobalDataManager.I.m_Tutorial.IsGuildQuestEnd() == false && GlobalDataManager.I.m_Tutorial.IsGuildEnd() == true && GlobalDataManager.I.m_CommonSaveData.read.IsTutorial("guild_quest_start") == true)
        {
            if (m_FingerObjLocation != null)
            {
                Destroy(m_FingerObjLocation);
                m_FingerObjLocation = null;
            }

            if (m_LocationInfo.m_QuestListItems.Count > 0)
            {
                m_FingerObjLocation = CreateFinger(m_LocationInfo.m_QuestListItems[0].gameObject);
            }
        }
    }
}
