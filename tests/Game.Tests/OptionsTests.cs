using System;
using System.Collections;
using System.Reflection;
using App.Network;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	[Fact]
	public void OptionsAreSavedAndComeBackAfterARestart()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		GlobalDataManager g = Singleton<GlobalDataManager>.I;
		GameObject option = OutGameSetup.OpenOptions(h).gameObject;

		// screen: left-handed puts the mini map, friend icon and skill buttons on the left
		OutGameSetup.Press(option, "Button Screen");
		OutGameSetup.Press(option, "SubOptionScreen/Group Handedness/Button Handedness L");
		Assert.Equal(ConfigModel.Param.HandednessType.L, g.m_Config.handednessType);
		Assert.True(g.m_Config.IsMiniMapLeft && g.m_Config.IsFriendIconLeft && g.m_Config.IsSkillButtonLeft);
		Assert.Equal(-100f, option.transform.Find("SubOptionScreen/Group MiniMap/Cursor").localPosition.x);
		// sound and camera
		OutGameSetup.Press(option, "Button Sound");
		// The voice volume is set straight on the slider; after the restart config.volumeVoice
		// must read the same 0.
		option.transform.Find("SubOptionSound/Slider Voice").GetComponent<UISlider>().value = 0f;
		OutGameSetup.Press(option, "Button Camera");
		OutGameSetup.Press(option, "SubOptionCamera/Toggle CameraShake");
		Assert.Equal(ConfigModel.Param.CameraShakeType.None, g.m_Config.CameraShake);
		Assert.False(option.transform.Find("SubOptionCamera/Toggle CameraShake/On").gameObject.activeSelf);
		// A value of 1, the slider's top, must take effect at once as 60 frames a second.
		option.transform.Find("SubOptionQuality/Slider Quality FPS").GetComponent<UISlider>().value = 1f;
		Assert.Equal(60, Application.targetFrameRate);
		OutGameSetup.Press(option, "Button Back");
		// Leaving the screen takes frames, so the test waits until no UI_Option remains.
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Option>() == null));

		// the game is suspended (saved), then started again: the options come back
		g.gameObject.SendMessage("OnApplicationPause", true, SendMessageOptions.RequireReceiver);
		EngineLoop.Reset();
		// The frame rate is cleared so that the later 60 can only come from the loaded config.
		Application.targetFrameRate = -1;
		// a new process: the save data holds nothing in memory, the prefs hold what they read from their file
		foreach (string cache in new[] { "m_SaveDataInt", "m_SaveDataFloat", "m_SaveDataString" })
		{
			((IDictionary)typeof(SaveData).GetField(cache, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		}
		// CryptoPrefs' in-memory values are replaced with what its Load reads back from the prefs
		// file, as a new process would start.
		typeof(CryptoPrefs).GetField("m_Values", BindingFlags.Static | BindingFlags.NonPublic)
			.SetValue(null, typeof(CryptoPrefs).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		Assert.Equal(ConfigModel.Param.HandednessType.L, config.handednessType);
		Assert.Equal(ConfigModel.Param.CameraShakeType.None, config.CameraShake);
		Assert.Equal(0f, config.volumeVoice);
		Assert.Equal(60, Application.targetFrameRate);
		// and the options screen shows them
		option = OutGameSetup.OpenOptions(h).gameObject;
		Assert.Equal(0f, option.transform.Find("SubOptionSound/Slider Voice").GetComponent<UISlider>().value);
		// With the skill buttons already on the left, that button's collider is expected to be
		// off.
		Assert.False(option.transform.Find("SubOptionScreen/Group Handedness/Button SkillButton L").GetComponent<Collider>().enabled);
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void InBattleTheAccountControlsAreHidden()
	{
		using var h = new GameHarness();
		InGameSetup.Managers();
		InGameSetup.Start(InGameSetup.Quest(InGameSetup.MonsterId), InGameSetup.Unit(InGameSetup.SwordCardId, 0));
		// The options are reached as a player reaches them in battle: the pause button first, then
		// the pause menu's option button.
		InGameSetup.Click(Singleton<InGameManager>.I.InGameUI.pauseButton.transform.Find("Button (btn_pause)").gameObject);
		InGameSetup.Click(ItemsPlayer.Find<UI_InGamePauseMenu>().transform.Find("OptionButton").gameObject);
		GameObject option = ItemsPlayer.Find<UI_Option>().gameObject;
		foreach (string path in new[] { "Button Account", "Button Cache", "Group Parent", "Group Stopper" })
		{
			Assert.False(option.transform.Find(path).gameObject.activeSelf);
		}
		// while the stage is played the layout can still be changed
		Assert.True(option.transform.Find("SubOptionScreen/Group Handedness").gameObject.activeSelf);
	}

	[Fact]
	public void SaveDataReachesStorageOnlyOnSave()
	{
		using var h = new GameHarness();
		// The prefs file is shared by every test of the run, so it is emptied before checking
		// which keys exist.
		SaveData.DeleteAll();
		SaveData.SetData(SaveData.Key.Account, new GlobalDataManager.Account { token = "t" });
		// SetData alone keeps the value in memory and writes nothing to CryptoPrefs.
		Assert.False(CryptoPrefs.HasKey("Account"));
		SaveData.Save();
		Assert.Equal("t", SaveData.GetData<GlobalDataManager.Account>(SaveData.Key.Account).token);
		SaveData.DeleteKey(SaveData.Key.Account);
		// DeleteKey removes the key from storage as well as from memory.
		Assert.False(CryptoPrefs.HasKey("Account"));
		// a key never saved gives a fresh object, never null
		Assert.Equal(string.Empty, SaveData.GetData<GlobalDataManager.Account>(SaveData.Key.Account).token);
	}

	[Fact]
	public void ANewInstallStartsFromDefaults()
	{
		using var h = new GameHarness();
		SaveData.DeleteAll();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		Assert.Equal(new ConfigModel.Param().handednessType, Singleton<GlobalDataManager>.I.m_Config.handednessType);
		// The boot writes these three keys even though none of them was stored before.
		Assert.True(CryptoPrefs.HasKey("Account") && CryptoPrefs.HasKey("Config") && CryptoPrefs.HasKey("CommonSaveData"));
	}

	[Fact]
	public void TheTownNotificationIsRegisteredOnSuspendAndCancelledOnResume()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		GlobalDataManager g = Singleton<GlobalDataManager>.I;
		// a construction already done: nothing to tell
		g.SetTownConstructLocalNotification(DateTime.Now.AddMinutes(-1));
		g.gameObject.SendMessage("OnApplicationPause", true, SendMessageOptions.RequireReceiver);
		Assert.Empty(Native.LocalNotifications);

		g.SetTownConstructLocalNotification(DateTime.Now.AddHours(1));
		g.gameObject.SendMessage("OnApplicationPause", true, SendMessageOptions.RequireReceiver);
		var registered = Assert.Single(Native.LocalNotifications);
		Assert.Equal((int)GlobalDataManager.LocalNotificationType.ALL_TOWN_CONSTRUCT, registered.Key);
		// The third value is the delay in seconds: one hour ahead gives 3600, and the range allows
		// up to ten seconds to pass before it is taken.
		Assert.InRange(int.Parse(registered.Value[2]), 3590, 3600);
		// Resuming cancels what the suspend registered.
		g.gameObject.SendMessage("OnApplicationPause", false, SendMessageOptions.RequireReceiver);
		Assert.Empty(Native.LocalNotifications);
	}

	[Fact]
	public void TheNewsPageGoesWhereItsMessageSays()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		ItemsPlayer.AreaReplies(h);
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = -1;	// the news not read yet: the area map opens it
		NotificationManager news = Singleton<NotificationManager>.I;
		GameObject view = news.transform.Find("NotificationUI").gameObject;
		OutGameSetup.Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonArea");
		Assert.True(GameHarness.RunUntil(() => view.activeSelf));
		WebViewObject page = news.GetComponent<WebViewObject>();
		Assert.Equal(NetworkManager.APP_HOST + "news?purchasetype=0", page.Url);

		page.SendPageMessage("goto:gacha");
		// Following the page's message marks the news as read: lastNewsId goes from -1 to 0.
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId);	// read
		Assert.False(view.activeSelf);
		Assert.True(OutGameSetup.GoesTo(OutGameManager.Scene.Gacha));
	}
}
