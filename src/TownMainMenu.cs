/*
 * Drives the town screen's top menu: opening and closing it, sliding the brigade panel and scaling
 * the outing, walk and shop buttons in or out with iTween, and routing button clicks to
 * TownManager, the shop menu and a travel list. The shop badge counts shop buildings with status 2
 * that the save data does not mark as decoration, and it is refreshed on every screen transition
 * and shop-button toggle. Building tutorial steps run from ScreenIn through TutorialProc and from
 * the shop menu's callback. Both share the single m_SimpleTalk window and the finger pointer,
 * which Close tears down.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownMainMenu : UIController
{
	[SerializeField] private GameObject brigadeObject;
	[SerializeField] private GameObject odekakeObject;
	[SerializeField] private GameObject shopObject;
	[SerializeField] private GameObject shopBatchObject;
	[SerializeField] private UILabel shopBatchNumLabel;
	[SerializeField] private GameObject walkObject;
	[SerializeField] private GameObject walkItemObject;
	[SerializeField] private GameObject viewItemObject;
	/// <summary>
	/// Shop panel opened by OnClickShop; a false result brings this menu back in, and a true result
	/// may start the placement tutorial talk.
	/// </summary>
	[SerializeField] private ShopMenu shopMenu;
	/// <summary>
	/// Button the finger points at once the placement tutorial talk closes.
	/// </summary>
	[SerializeField] private GameObject m_decideButton;

	/// <summary>
	/// Set while the travel list prefab is open; cleared when the list reports back or when Close
	/// destroys it.
	/// </summary>
	private TravelListMenu travelListMenu;
	/// <summary>
	/// The only tutorial talk window this menu holds; CreateSimpleTalk destroys any previous one
	/// before making a new one.
	/// </summary>
	private UI_SimpleTalk m_SimpleTalk;

	//=========================================================================
	public void Open()
	{
		// Runs the base Open with no argument, then Close to drop any travel list, talk window and
		// finger left over. Close deactivates the object, so SetActive(true) has to come after it.
		Open(null);

		Close();

		gameObject.SetActive(true);

		ShowShopButton(true);
		ShowWalkButton(true,true);
	}

	public void Close()
	{
		gameObject.SetActive(false);

		if (travelListMenu != null) {
			Destroy(travelListMenu.gameObject);
		}
		travelListMenu = null;

		DestroySimpleTalk ();
		DestroyFinger (true);

		// Unloads the town atlas material only after the child UI built by this menu has been
		// destroyed.
		Util.UnloadAtlasMaterial("Town Atlas");
	}

	public void Destroy(){
		Close();

		// Close leaves the shop menu alone, so it is released separately here.
		shopMenu.Destroy();
	}

	public void ScreenIn(float time=1f) {
		UpdateShopBatch();

		// A time of exactly 0 snaps to the shown layout with no tween. Any other time starts from
		// the hidden layout, with the brigade panel at x=200 and the buttons at scale 0, and eases
		// in over that many seconds.
		if (time == 0f)
		{
			brigadeObject.transform.localPosition = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;
		}
		else
		{
			brigadeObject.transform.localPosition = new Vector3(200f,0f);
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;

			iTween.MoveTo(brigadeObject.gameObject,iTween.Hash("position", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(odekakeObject.gameObject,iTween.Hash("scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(walkObject.gameObject,iTween.Hash("scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(shopObject.gameObject,iTween.Hash("scale", Vector3.one, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
		}

		// Re-evaluated every time the menu comes in, so tutorial flags changed while the shop was
		// open take effect here.
		TutorialProc ();
	}

	public void ScreenOut(float time=1f) {
		UpdateShopBatch();

		// Mirror of ScreenIn: 0 snaps to hidden. Otherwise the shown layout is forced first so the
		// tween always starts from it, then eases to the brigade at x=200 and the buttons at scale
		// 0.
		if (time == 0f)
		{
			brigadeObject.transform.localPosition = new Vector3(200f,0f);
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;
		}
		else
		{
			brigadeObject.transform.localPosition = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;

			iTween.MoveTo(brigadeObject.gameObject,iTween.Hash("position", new Vector3(200f,0f), "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(odekakeObject.gameObject,iTween.Hash("scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(walkObject.gameObject,iTween.Hash("scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(shopObject.gameObject,iTween.Hash("scale", Vector3.zero, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	public void UpdateDisplay() {
		UpdateShopBatch();

		shopMenu.UpdateDisplay();
	}

	//=========================================================================
	// イベント、リスナ

	// ボタンイベント
	private void OnBackScene( GameObject buttonObj ) {
		Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.OutGame);
	}

	private void OnClickShop( GameObject buttonObj ) {
		// Hides the town buttons while the shop is up; the callback restores them only when result
		// is false.
		ScreenOut(1f);

		// The shop runs in tutorial mode during either the build-start or the build-position step.
		shopMenu.SetTutorial(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial());
		shopMenu.Open(
			delegate(bool result){
				if(result == false){
					// ショップメニュー閉じたら
					ScreenIn(1f);
				}else{
					// 建物配置チュートリアル
					if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("town_build_start") && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("town_build_position")) {
						m_SimpleTalk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
						UI_SimpleTalk.OpenInfo open_info = new UI_SimpleTalk.OpenInfo ();
						{
							UI_SimpleTalk.PageInfo page_info = new UI_SimpleTalk.PageInfo ();
							page_info.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_TOWN_BUILD_4);
							page_info.SetCharacter (20600000);
							open_info.m_PageInfos.Add (page_info);
						}
						m_SimpleTalk.Open (open_info, delegate() {
							Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("town_build_position");
							// Destroys the talk directly rather than through DestroySimpleTalk,
							// then points the finger at the decide button.
							UnityEngine.Object.Destroy (m_SimpleTalk.gameObject);
							m_SimpleTalk = null;
							CreateFinger (m_decideButton, true, true, false, 60f, 0f, string.Empty);
						});
					}
				}
			}
		);
	}

	public void ShowShopButton(bool bShow) {
		// The outing button needs both bShow and a nonzero enableFriendCity; the shop button
		// follows bShow alone.
		odekakeObject.SetActive ((bShow && (0 != Singleton<GlobalDataManager>.I.m_Player.town.enableFriendCity)));
		shopObject.SetActive(bShow);
		UpdateShopBatch();
	}

	private void UpdateShopBatch( ) {
		// Example: three status-2 buildings, where one has no master entry, one is a decorated
		// shop and one is an undecorated shop, give count 1, so the badge shows and reads "1".
		// With count 0 the badge hides but its label is still set to "0".
		List<TownModel.BuiltBuildingInfo> shop_builds = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o => o.status == 2);
		int count = 0;
		foreach (TownModel.BuiltBuildingInfo storage in shop_builds) {
			// Linear search of the master list for each building; buildings missing from the
			// master are skipped rather than counted.
			BuildingModel.Param building_master = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find (o => o.bId == storage.bId);
			if (null == building_master) {
				continue;
			}
			if (building_master.category != (int)Literal.BUILD_CATEGORY.SHOP) {
				continue;
			}
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownDecoration (storage.ubId)) {
				count++;
			}
		}
		shopBatchObject.SetActive(0 < count);
		shopBatchNumLabel.text = count.ToString ();
	}

	/// <summary>
	/// bWalk picks which inner icon shows; when the button is hidden, the inner icons keep their
	/// previous state.
	/// </summary>
	public void ShowWalkButton(bool bShow, bool bWalk) {
		if(bShow){
			walkObject.SetActive(true);
			walkItemObject.SetActive(bWalk);
			viewItemObject.SetActive(!bWalk);
		}else{
			walkObject.SetActive(false);
		}
	}

	private void OnClickWalk( GameObject buttonObj ) {
		// Toggles walking by whether a player character exists. With none, walking starts and the
		// shop and outing buttons hide; otherwise walking ends and they return.
		if (null == Singleton<CharacterManager>.I.myChara) {
			Singleton<TownManager>.I.SetupWalkingMode ();
			ShowShopButton (false);
		} else {
			Singleton<TownManager>.I.CleanupWalkingMode ();
			ShowShopButton (true);
		}
	}

	private void OnClickOdekake( GameObject buttonObj ) {
		// The building menu is hidden before the travel list is created and is not re-shown here
		// when the list closes.
		Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive (false);

		travelListMenu = ((GameObject)GameObject.Instantiate (Resources.Load ("UI/Prefabs/Town/UI_TravelList"))).GetComponent<TravelListMenu>();

		// Parented under the town panel, then the local transform is reset so the prefab sits at
		// the panel origin, unrotated and at scale 1.
		travelListMenu.transform.parent = Singleton<TownManager>.I.TownPanel.transform;
		travelListMenu.transform.localPosition = Vector3.zero;
		travelListMenu.transform.localRotation = Quaternion.identity;
		travelListMenu.transform.localScale = Vector3.one;

		travelListMenu.Open(
			delegate(bool result, FriendInfo info){
				// A chosen friend is stored on TownManager before the scene change. In every case
				// the list is destroyed and the field cleared.
				if(result){
					Singleton<TownManager>.I.OdekakeFriendInfo = info;
					Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.Odekake);
				}

				Destroy(travelListMenu.gameObject);
				travelListMenu = null;
			}
		);
	}

	private void OnButtonBrigade () {
		Singleton<OutGameManager>.I.Menu.OpenBrigadeInfo(Singleton<GlobalDataManager>.I.m_Player);
	}

	private void OnClickSave( GameObject buttonObj ) {
		Singleton<TownManager>.I.Save();
	}

	private void OnClickLoad( GameObject buttonObj ) {
		Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.ResetSaveData);
	}

	// ボタンイベント
	public void OnButton( GameObject buttonObj ) {
		// Only the top back button is handled; any other name does nothing.
		switch (buttonObj.name) {
		case "Button Top Back":
			SceneManager.ChangeOutGame (OutGameManager.Scene.Area);
			break;
		}
	}

	private UI_SimpleTalk CreateSimpleTalk( GameObject parent ) {
		// Removes any existing talk first so only one exists; the new window gets scale 1 under
		// the given parent.
		DestroySimpleTalk();
		GameObject obj = GameObject.Instantiate (Resources.Load ("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk> ();
		return m_SimpleTalk;
	}

	private void DestroySimpleTalk() {
		if ( m_SimpleTalk != null ) {
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	public void TutorialProc() {

		// With at most one building during the wait step, both build tutorial flags are cleared
		// before the checks below.
		if (1 >= Singleton<TownManager>.I.Buildings.Count && Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial ()) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial ("town_build_start");
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial ("town_build_position");
		}

		// 建物建築チュートリアル（開始／位置確認）
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial () || Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial ()) {
			// Built as a delegate and called at once, so the same body runs in place.
			System.Action func = delegate() {
				// 配置されている建物が1つの場合はSimpleTalkを起動する
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("town_build_start") && Singleton<TownManager>.I.Buildings.Count <= 1) {
					m_SimpleTalk = CreateSimpleTalk (Singleton<UIManager>.I.SystemGUIParent);
					UI_SimpleTalk.OpenInfo open_info = new UI_SimpleTalk.OpenInfo ();
					{
						UI_SimpleTalk.PageInfo page_info = new UI_SimpleTalk.PageInfo ();
						page_info.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_TOWN_BUILD_1);
						page_info.SetCharacter (20600000);
						open_info.m_PageInfos.Add (page_info);
					}
					{
						UI_SimpleTalk.PageInfo page_info = new UI_SimpleTalk.PageInfo ();
						page_info.m_Body = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TUTO_TALK_TOWN_BUILD_2);
						page_info.SetCharacter (20600000);
						// The finger appears when the second page starts, not when the talk opens.
						page_info.m_OnStart = delegate() {
							CreateFinger (shopObject);
						};
						open_info.m_PageInfos.Add (page_info);
					}
					m_SimpleTalk.Open (open_info, delegate() {
						// Closing the talk sets town_build_start, so later calls take the else
						// branch and only show the finger.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial ("town_build_start");
						UnityEngine.Object.Destroy (m_SimpleTalk.gameObject);
						m_SimpleTalk = null;
					});
				} else {
					CreateFinger (shopObject);
				}
			};
			func ();
		} else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial ()) {
			// In the wait step every button under this menu is disabled and the finger removed;
			// ChangeStatusBuildButtons is what sets them again.
			UIButton[] buttons = GameObjectHelper.GetComponentsInChildrenRecursively<UIButton>(this);
			foreach (UIButton button in buttons) {
				button.isEnabled = false;
			}
			DestroyFinger (false);
		}

	}

	/// <summary>
	/// Sets every child button's enabled state to the given value, then removes the finger, passing
	/// true where TutorialProc's wait step passes false.
	/// </summary>
	public void ChangeStatusBuildButtons(bool state) {
		UIButton[] buttons = GameObjectHelper.GetComponentsInChildrenRecursively<UIButton>(this);
		foreach (UIButton button in buttons) {
			button.isEnabled = state;
		}
		DestroyFinger ( true );
	}
}
