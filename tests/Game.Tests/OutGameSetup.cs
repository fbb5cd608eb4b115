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

	/// <summary>A screen (UI/Prefabs/prefab) made under the system GUI parent.</summary>
	public static GameObject Open(string prefab)
	{
		GameObject go = Object.Instantiate(Resources.Load("UI/Prefabs/" + prefab)) as GameObject;
		go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		return go;
	}
}
