using App.Network;
using UnityEngine;
using Xunit;

/// <summary>
/// The out-game jobs' world for tests: the game booted to the title (example/Host.cs builds the
/// Common scene: the managers, and the UI root with the common UI, its dialogs and layers). They
/// stay when a scene is loaded (e.g. the fatal screen's). Save data, registered local notifications and store replies start empty.
/// </summary>
public static class OutGameSetup
{
	public static void Managers()
	{
		SaveData.DeleteAll();
		Native.LocalNotifications.Clear();
		Native.Replies.Clear();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
	}

	/// <summary>Sends a request through NetworkManager and runs frames until the reply is in.</summary>
	public static T Send<TParam, T>(string url, TParam param) where T : BaseModel, new()
	{
		T reply = null;
		Singleton<NetworkManager>.I.Request<TParam, T>(url, param, r => reply = r);
		Assert.True(GameHarness.RunUntil(() => reply != null));
		return reply;
	}

	/// <summary>Whether the common dialog is open (frames run until it is, or a while).</summary>
	public static bool DialogOpen()
	{
		return GameHarness.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog(), 300);
	}

	/// <summary>Whether the out-game goes on to the screen (frames run until it does, or a while).</summary>
	public static bool GoesTo(OutGameManager.Scene scene)
	{
		return GameHarness.RunUntil(() => Singleton<OutGameManager>.I.GetCurrentScene() == scene, 300);
	}

	/// <summary>Presses a button of the open common dialog: "OnButtonOK", "OnButtonYes" or "OnButtonNo".</summary>
	public static void Answer(string button)
	{
		Assert.True(DialogOpen());
		Singleton<UIManager>.I.CommonUI.CurrentDialog.gameObject.SendMessage(button);
	}

	/// <summary>Presses a button of a screen: the click NGUI sends to the object under the touch.</summary>
	public static void Press(GameObject screen, string path)
	{
		screen.transform.Find(path).gameObject.SendMessage("OnClick");
	}

	/// <summary>The gacha from the menu's bottom Gacha button (the tutorial over), once it is up.</summary>
	public static UI_Gacha OpenGacha(GameHarness h)
	{
		Singleton<GlobalDataManager>.I.m_Tutorial.step = (int)Tutorial.Step.GuildQuestEnd;
		h.Reply("ajax/gacha/info", new { result = new { gachaMasterList = new object[0] } });
		h.Reply("ajax/gacha/weaponinfo", new { result = new { gachaMasterList = new object[0] } });
		Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonGacha");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Gacha>() != null && h.Sent("ajax/gacha/info") && !Singleton<UIManager>.I.CommonUI.FrontalCollider));
		EngineLoop.RunFrames(30);	// it fades in
		return ItemsPlayer.Find<UI_Gacha>();
	}

	/// <summary>
	/// Presses a button of the out-game menu's window ("Button Option", "Button LoginStamp"): its Menu
	/// button is up on a screen past the title once the tutorial is over (the gacha, if none is on yet).
	/// </summary>
	public static void PressMenu(GameHarness h, string button)
	{
		GameObject menu = Singleton<OutGameManager>.I.Menu.gameObject;
		if (!menu.transform.Find("ButtonMenu").gameObject.activeSelf) OpenGacha(h);
		Press(menu, "ButtonMenu");
		Press(menu, "MenuWindow/" + button);
	}

	/// <summary>The options as a user opens them: the menu's Menu button, then Option.</summary>
	public static UI_Option OpenOptions(GameHarness h)
	{
		PressMenu(h, "Button Option");
		return ItemsPlayer.Find<UI_Option>();
	}

	/// <summary>The area screen between transitions: its input blocker (OverAll) is down.</summary>
	public static bool AreaIdle()
	{
		UI_Area area = ItemsPlayer.Find<UI_Area>();
		return area != null && !area.transform.Find("OverAll").gameObject.activeSelf;
	}

	/// <summary>
	/// The helper list of a quest, with taps from the title (the server's replies stored): the menu's
	/// Area button, the first location, its first quest.
	/// </summary>
	public static void HelperList()
	{
		Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonArea");
		Assert.True(GameHarness.RunUntil(() => AreaIdle() && ItemsPlayer.Find<UI_AreaLocation>() != null));
		ItemsPlayer.Find<UI_AreaLocation>().gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => AreaIdle() && ItemsPlayer.Find<UI_QuestListItem>() != null));
		ItemsPlayer.Find<UI_QuestListItem>().gameObject.SendMessage("OnClick");
		Assert.True(GameHarness.RunUntil(() => AreaIdle() && ItemsPlayer.Find<UI_FriendListItem>() != null));
	}
}
