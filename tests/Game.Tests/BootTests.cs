using UnityEngine;
using Xunit;

public class BootTests
{
	// The player's start: Common (the managers) -> SceneManager -> the OutGame scene -> OutGameManager's
	// states -> the Title screen opened from UI/Prefabs/UI_Title.
	[Fact]
	public void BootReachesTheTitle()
	{
		using var h = new GameHarness();
		Host.Boot();
		Assert.True(GameHarness.RunUntil(Host.IsTitleShown));
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.True(Host.TitleView().gameObject.activeInHierarchy);
		Assert.True(Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.OutGame));
		Assert.NotNull(Singleton<OutGameManager>.I.Menu);
		Assert.Empty(EngineLoop.exceptions);
	}
}
