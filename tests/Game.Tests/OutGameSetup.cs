using System.Reflection;
using App.Network;
using UnityEngine;
using Xunit;

/// <summary>
/// The out-game jobs' world for tests, as the Common scene holds it: the managers, and the UI root
/// with the common UI (the message dialog the error paths open, the input blocker, the layers).
/// They stay when a scene is loaded (e.g. the fatal screen's). Save data, registered local notifications and store replies start empty.
/// </summary>
public static class OutGameSetup
{
	public static UILabel DialogBody;	//!< the common dialog's text

	public static void Managers()
	{
		SaveData.DeleteAll();
		Native.LocalNotifications.Clear();
		Native.Replies.Clear();
		GameObject managers = GameHarness.Create("Common", typeof(NetworkManager), typeof(GlobalDataManager), typeof(ResourceManager), typeof(MessageManager),
			typeof(SoundManager), typeof(TimeManager), typeof(NativeReceiver), typeof(PurchaseListManager));
		GameObject root = new GameObject("UIRoot");
		// The Common scene stays under every scene loaded after it.
		Object.DontDestroyOnLoad(managers);
		Object.DontDestroyOnLoad(root);
		UIManager ui = root.AddComponent<UIManager>();
		UI_Common common = root.AddComponent<UI_Common>();
		Set(ui, "m_CommonUI", common);
		Set(ui, "m_UIParent", Child(root, "UIParent"));
		Set(ui, "m_SystemGUIParent", Child(root, "SystemGUIParent"));
		Set(ui, "m_SystemGUICamera", Child(root, "SystemGUICamera").AddComponent<UICamera>());
		common.m_ObjectLayer = new GameObject[7];	// UI_Option puts the parental lock on [5], UI_Area.4 a dialog on [6]
		for (int i = 0; i < common.m_ObjectLayer.Length; i++) common.m_ObjectLayer[i] = Child(root, "Layer" + i);
		Set(common, "m_Dialog", NewDialog(root, "Dialog", out DialogBody));
		Set(common, "m_ScrollDialog", NewDialog(root, "ScrollDialog", out _));
		GameObject frontal = Child(root, "FrontalCollider");
		frontal.SetActive(false);
		Set(common, "m_FrontalCollider", frontal);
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

	static Dialog NewDialog(GameObject root, string name, out UILabel body)
	{
		GameObject go = Child(root, name);
		go.SetActive(false);
		Dialog dialog = go.AddComponent<Dialog>();
		body = Child(go, "Label Body").AddComponent<UILabel>();
		Set(dialog, "m_LabelBody", body);
		Set(dialog, "m_ButtonOK", Child(go, "Button OK"));
		Set(dialog, "m_ButtonYes", Child(go, "Button Yes"));
		Set(dialog, "m_ButtonNo", Child(go, "Button No"));
		return dialog;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
