/*
 * Drives account flows through the booted game against a canned server. Each test opens a
 * GameHarness, boots a player or sets up the managers, and queues replies with h.Reply before the
 * press or send that makes the request. It then runs frames until a condition holds and checks two
 * things: the request bodies the server recorded, and the player, tutorial and language state in
 * GlobalDataManager. Body and NameInput are shared helpers. Body reads what was sent; NameInput
 * reaches the name entry from the menu.
 */
using System;
using System.Linq;
using App.Network;
using UnityEngine;
using Xunit;

public class AccountTests
{
	/// <summary>
	/// Last with a predicate throws when no request for the path was recorded, so call this only
	/// after the request is known to have gone out; with several sends it returns the newest body.
	/// </summary>
	static string Body(GameHarness h, string path)
	{
		return h.Server.Received.Last(r => r.Key == path).Value;
	}

	// The area map from the menu: with the name not yet set, the area asks for it.
	static UI_InputUserName NameInput(GameHarness h)
	{
		// Opening the area asks the server for its lists, so those replies must already be queued
		// when the area button is pressed.
		ItemsPlayer.AreaReplies(h);
		OutGameSetup.Press(Singleton<OutGameManager>.I.Menu.gameObject, "BottomMenu/ButtonArea");
		// RunUntil reports a timeout as false, which this Assert turns into a failure rather than
		// a null return.
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_InputUserName>() != null));
		return ItemsPlayer.Find<UI_InputUserName>();
	}

	[Fact]
	public void AnAccountIsRegisteredNamedAndSet()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		GlobalDataManager g = Singleton<GlobalDataManager>.I;
		// Step 0 differs from the reply's tutorial value, so the check below proves the reply
		// overwrote it.
		g.m_Tutorial.step = 0;

		// register: the reply's tutorial step, server time and language are applied
		h.Reply("ajax/regist/create", new { result = new { userId = 7, userInfo = new { id = 7, name = UserInfoModel.SYS_DEFAULT_NAME } }, tutorial = 21, st = 1600000000, languageId = 2 });
		// Send posts the param and returns the parsed model; the create reply queued just above is
		// what it reads.
		UserRegisterModel reg = OutGameSetup.Send<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam { region = 3 });
		Assert.Contains("\"region\":3", Body(h, "ajax/regist/create"));
		// The reply carried tutorial 21, and the step must now equal Tutorial.Step.GuildQuestEnd.
		Assert.Equal((int)Tutorial.Step.GuildQuestEnd, g.m_Tutorial.step);
		// Frames run after the reply, so the clock only has to fall between 0 and 60 seconds past
		// the reply's st seconds after the Unix epoch.
		Assert.InRange((g.m_CurrentTime - GlobalDataManager.UnixEpoch.AddSeconds(1600000000)).TotalSeconds, 0, 60);
		// The test copies the returned user info onto the player. Its name is still the system
		// default, so the name does not count as registered yet.
		g.m_Player.info = reg.result.userInfo;
		Assert.Equal(2, g.PlayerLanguageId);
		Assert.False(g.IsNameRegistered());

		// user name: typed, confirmed, sent; the reply's user info becomes the player's
		GameObject nameInput = NameInput(h).gameObject;
		// The input's value is set directly, with no typing simulated.
		nameInput.transform.Find("Input Name").GetComponent<UIInput>().value = "Alice";
		h.Reply("ajax/user/updatename", new { result = new { userInfo = new { id = 7, name = "Alice" } } });
		// OK opens a confirmation. OnButtonYes accepts it, and that confirmation is what sends
		// updatename.
		OutGameSetup.Press(nameInput, "Button OK");
		OutGameSetup.Answer("OnButtonYes");
		// Unity's overloaded == reports a destroyed object as null, so this waits for the name
		// screen to close.
		Assert.True(GameHarness.RunUntil(() => nameInput == null));
		Assert.Contains("\"name\":\"Alice\"", Body(h, "ajax/user/updatename"));
		Assert.True(g.IsNameRegistered());

		// birthday, comment, password check and change
		h.Reply("ajax/user/birthday", new { result = new { id = 7, birthday = "2000-01-02" } });
		// The date goes out as separate year, month and day strings; the test reads back only the
		// reply's birthday string.
		Assert.Equal("2000-01-02", OutGameSetup.Send<UserRegisterBirthdaySendParam, UserBirthdayModel>(UserBirthdayModel.URL, new UserRegisterBirthdaySendParam { year = "2000", month = "1", day = "2" }).result.birthday);
		h.Reply("ajax/user/updatecomment", new { result = new { id = 7, comment = "hi" } });
		Assert.Equal("hi", OutGameSetup.Send<UserUpadateCommentSendParam, UserUpadateCommentModel>(UserUpadateCommentModel.URL, new UserUpadateCommentSendParam { comment = "hi" }).result.comment);
		h.Reply("ajax/user/checkpassword", new { result = new { bCorrect = true } });
		// bCorrect comes straight from the queued reply, and the typed password must appear in the
		// request body.
		Assert.True(OutGameSetup.Send<UserCheckPasswordSendParam, UserCheckPasswordModel>(UserCheckPasswordModel.URL, new UserCheckPasswordSendParam { password = "pw" }).result.bCorrect);
		Assert.Contains("\"password\":\"pw\"", Body(h, "ajax/user/checkpassword"));
		h.Reply("ajax/user/setpassword", new { result = new { success = 1 } });
		// The current password travels along with the new one and its confirmation.
		Assert.Equal(1, OutGameSetup.Send<UserSetPasswordSendParam, UserSetPasswordModel>(UserSetPasswordModel.URL, new UserSetPasswordSendParam { password = "pw", newPassword = "pw2", confirmPassword = "pw2" }).result.success);

		// stopper: set from the options once the server has confirmed it
		GameObject option = OutGameSetup.OpenOptions(h).gameObject;
		// Queued before the press, so the request sent from the confirmation's OK finds its
		// answer.
		h.Reply("ajax/user/setstopper", new { result = new { success = 1 } });
		OutGameSetup.Press(option, "Group Stopper/Button Stopper ON");
		OutGameSetup.Answer("OnButtonOK");
		Assert.True(g.m_Player.info.IsStopperSet);
		// After success, the ON button's collider is disabled so the stopper cannot be set twice.
		Assert.False(option.transform.Find("Group Stopper/Button Stopper ON").GetComponent<Collider>().enabled);

		// language: saved, then the game restarts from the empty scene
		h.Reply("ajax/user/setuserlanguage", new { result = new { success = true } });
		// This reference is held on purpose: the language change unloads the scene, and Unity's ==
		// null becomes true once this manager is destroyed.
		OutGameManager scene = Singleton<OutGameManager>.I;
		g.UpdateUserLanguage(3);
		Assert.True(GameHarness.RunUntil(() => scene == null));
		Assert.Equal("EmptyScene", Application.loadedLevelName);
		Assert.Contains("\"languageId\":3", Body(h, "ajax/user/setuserlanguage"));
		// The saved language must match the new id 3 sent in the request.
		Assert.Equal(3, SaveData.GetInt(SaveData.Key.Language));
		// Any exception recorded while frames ran fails the test here.
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void RepliesApplyOnlyWhatTheServerSent()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		GlobalDataManager g = Singleton<GlobalDataManager>.I;
		// These known non-default values let the test show that an error-only reply leaves the
		// tutorial and language alone.
		g.m_Tutorial.step = 4;
		g.m_Player.info.id = 7;
		g.PlayerLanguageId = 2;
		h.Reply("ajax/user/setstopper", new { error = (int)App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR });
		UserSetStopperModel ret = null;
		// The request is made directly with a callback. RunUntil pumps frames until the callback
		// stores the model, errors included.
		Singleton<NetworkManager>.I.Request<UserSetStopperModel>(UserSetStopperModel.URL, r => ret = r);
		Assert.True(GameHarness.RunUntil(() => ret != null));
		Assert.Equal(App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR, ret.Error);
		Assert.Equal(4, g.m_Tutorial.step);
		Assert.Equal(2, g.PlayerLanguageId);
	}

	[Fact]
	public void AStopperErrorLeavesTheStopperAsItWas()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		GameObject option = OutGameSetup.OpenOptions(h).gameObject;

		// the server's own refusal: told, nothing changes
		h.Reply("ajax/user/setstopper", new { error = (int)App.Network.Error.ERR_USER_SETSTOPPER_DB_ERROR });
		OutGameSetup.Press(option, "Group Stopper/Button Stopper ON");
		OutGameSetup.Answer("OnButtonOK");
		// The server's refusal leaves the flag false and keeps the ON collider enabled, so the
		// button can be pressed again.
		Assert.False(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet);
		Assert.True(option.transform.Find("Group Stopper/Button Stopper ON").GetComponent<Collider>().enabled);

		// no answer: asked to retry; Yes sends again, No leaves for the fatal screen
		System.IO.File.Delete(System.IO.Path.Combine(h.Server.Folder, "ajax/user/setstopper.json"));
		// Deleting the reply's file leaves this request unanswered, so the game asks whether to
		// retry.
		OutGameSetup.Press(option, "Group Stopper/Button Stopper ON");
		OutGameSetup.Answer("OnButtonYes");
		Assert.True(OutGameSetup.DialogOpen());
		// That makes three requests: the refused one, the first unanswered one, and the resend
		// after Yes.
		Assert.Equal(3, h.Server.Received.Count(r => r.Key == "ajax/user/setstopper"));
		// While the retry dialog waits, the frontal collider blocks the screen behind it.
		Assert.True(Singleton<UIManager>.I.CommonUI.FrontalCollider);
		OutGameSetup.Answer("OnButtonNo");
		Assert.True(OutGameSetup.GoesTo(OutGameManager.Scene.Fatal));
		Assert.False(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet);
	}

	[Fact]
	public void AFailedLanguageChangeKeepsTheLanguage()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		Singleton<GlobalDataManager>.I.m_Player.info.id = 7;
		// No reply is queued for setuserlanguage, so the change cannot succeed; OnButtonNo then
		// declines the retry.
		Singleton<GlobalDataManager>.I.UpdateUserLanguage(3);
		OutGameSetup.Answer("OnButtonNo");
		Assert.True(OutGameSetup.GoesTo(OutGameManager.Scene.Fatal));
		// GetInt's second argument is the default returned for an unsaved key. Reading 1 shows the
		// new language 3 was never saved.
		Assert.Equal(1, SaveData.GetInt(SaveData.Key.Language, 1));
	}

	[Fact]
	public void TheReservedNameIsRefused()
	{
		using var h = new GameHarness();
		// With the default name, the area still asks for a name, so NameInput opens the entry.
		ItemsPlayer.Boot().info.name = UserInfoModel.SYS_DEFAULT_NAME;
		GameObject nameInput = NameInput(h).gameObject;
		nameInput.transform.Find("Input Name").GetComponent<UIInput>().value = UserInfoModel.SYS_DEFAULT_NAME;
		OutGameSetup.Press(nameInput, "Button OK");
		// OK dismisses the refusal shown for the reserved name.
		OutGameSetup.Answer("OnButtonOK");
		// The condition is never true, so this simply runs 10 frames, giving a stray request time
		// to be sent before checking that none was.
		GameHarness.RunUntil(() => false, 10);
		Assert.False(h.Sent("ajax/user/updatename"));
	}

	[Fact]
	public void TheParentalLockNeedsThePasswordTwice()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		GameObject option = OutGameSetup.OpenOptions(h).gameObject;
		OutGameSetup.Press(option, "Group Parent/Button Parent ON");
		// The lock dialog is the first child of CommonUI's object layer 5.
		GameObject lockDialog = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform.GetChild(0).gameObject;
		lockDialog.transform.Find("Input Password").GetComponent<UIInput>().value = "1234";
		// The confirmation differs from the password, so the first OK must not send.
		lockDialog.transform.Find("Input Confirm").GetComponent<UIInput>().value = "1235";
		OutGameSetup.Press(lockDialog, "Button OK");
		GameHarness.RunUntil(() => false, 10);
		Assert.False(h.Sent("ajax/user/resetparentpass"));

		// A reply is queued only for the matching try. The confirm field is then corrected and
		// only it changes.
		h.Reply("ajax/user/resetparentpass", new { result = new { success = 1 } });
		lockDialog.transform.Find("Input Confirm").GetComponent<UIInput>().value = "1234";
		OutGameSetup.Press(lockDialog, "Button OK");
		Assert.True(GameHarness.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet));
		Assert.Contains("\"password\":\"1234\"", Body(h, "ajax/user/resetparentpass"));
	}

	// The menu's side buttons, once the tutorial is over: Menu opens the options out of battle (with
	// the account controls) and the login stamp calendar; Achievement lists the achievements.
	[Fact]
	public void TheMenuButtonsOpenTheOptionsTheLoginStampAndTheAchievements()
	{
		using var h = new GameHarness();
		ItemsPlayer.Boot();
		GameObject menu = Singleton<OutGameManager>.I.Menu.gameObject;
		OutGameSetup.OpenGacha(h);
		// The menu's side button only shows once the tutorial is over and the menu is up.
		Assert.True(menu.transform.Find("ButtonMenu").gameObject.activeSelf);

		OutGameSetup.Press(menu, "ButtonMenu");
		OutGameSetup.Press(menu, "MenuWindow/Button Option");
		UI_Option option = ItemsPlayer.Find<UI_Option>();
		// These are the account controls the options screen shows outside battle.
		foreach (string path in new[] { "Button Account", "Button Cache", "Group Parent", "Group Stopper" })
		{
			Assert.True(option.transform.Find(path).gameObject.activeSelf);
		}
		ItemsPlayer.Press(option, "Button Back");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_Option>() == null));

		// One stamp in the reply should produce exactly one child under StampList.
		h.Reply("ajax/loginstamp/info", new { result = new { totalStampCount = 1, loginStampList = new[] { new { number = 1, bonusType = 2, num = 100 } } } });
		OutGameSetup.Press(menu, "ButtonMenu");
		OutGameSetup.Press(menu, "MenuWindow/Button LoginStamp");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_LoginStamp>() != null && ItemsPlayer.Find<UI_LoginStamp>().transform.Find("StampList").childCount == 1));
		ItemsPlayer.Press(ItemsPlayer.Find<UI_LoginStamp>(), "Button Close");
		Assert.True(GameHarness.RunUntil(() => ItemsPlayer.Find<UI_LoginStamp>() == null));

		h.Reply("ajax/achievement/list", new { result = new { uploaded = new[] { new { id = 1, key = "first_quest" } }, notUploaded = new[] { new { id = 2, key = "gacha_10" } } } });
		OutGameSetup.Press(menu, "ButtonAchievement");
		Assert.True(OutGameSetup.DialogOpen());
		// The list label joins the uploaded key and then the not-uploaded key with a newline.
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<UILabel>(), l => l.text == "first_quest\ngacha_10");
		Assert.Empty(EngineLoop.exceptions);
	}

	[Fact]
	public void TheParentalLockGoesOffOnlyWithTheRightPassword()
	{
		using var h = new GameHarness();
		OutGameSetup.Managers();
		// With the lock already set, OFF opens the password check instead of the set dialog.
		Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = true;
		GameObject option = OutGameSetup.OpenOptions(h).gameObject;
		OutGameSetup.Press(option, "Group Parent/Button Parent OFF");
		UI_ParentalLock lockDialog = ItemsPlayer.Find<UI_ParentalLock>();

		h.Reply("ajax/user/checkpassword", new { result = new { bCorrect = false } });
		lockDialog.transform.Find("Input Password").GetComponent<UIInput>().value = "0000";
		ItemsPlayer.Press(lockDialog, "Button OK");
		// Wait first for the check to be sent, then run 10 more frames, so a wrong reset would
		// have had time to go out.
		Assert.True(GameHarness.RunUntil(() => h.Server.Received.Any(r => r.Key == "ajax/user/checkpassword")));
		GameHarness.RunUntil(() => false, 10);
		Assert.DoesNotContain(h.Server.Received, r => r.Key == "ajax/user/resetparentpass");
		Assert.True(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet);

		h.Reply("ajax/user/checkpassword", new { result = new { bCorrect = true } });
		// Both replies are queued before the press, because a correct check leads straight into
		// the reset.
		h.Reply("ajax/user/resetparentpass", new { result = new { success = 1 } });
		lockDialog.transform.Find("Input Password").GetComponent<UIInput>().value = "1234";
		ItemsPlayer.Press(lockDialog, "Button OK");
		Assert.True(GameHarness.RunUntil(() => !Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet));
		Assert.Contains("\"password\":\"1234\"", Body(h, "ajax/user/checkpassword"));
		// The reset sends an empty password, and that is what turns the lock off.
		Assert.Contains("\"password\":\"\"", Body(h, "ajax/user/resetparentpass"));
	}
}
