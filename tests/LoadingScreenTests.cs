/*
 * Checks the loading screen's tip counter, kept in PlayerPrefs under tipsNumber, its progress bar
 * against an async level load, its staying after a mission load until clicked, and that only one
 * screen survives. Place builds a screen while inactive and fills its textures and 18 tips before
 * activating it; Bar reads the private loadingIndex field by reflection.
 */
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class LoadingScreenTests : World
{
	static LoadingScreen Place()
	{
		GameObject g = new GameObject("LoadingScreen");
		// Activation waits until every texture is assigned, so the component's start-up code sees
		// a complete screen.
		g.SetActive(false);
		LoadingScreen screen = g.AddComponent<LoadingScreen>();
		screen.loadingTexture = new Texture2D(400, 300);
		screen.loadingTexture2 = new Texture2D(287, 96);
		screen.buttonTextureLeft = new Texture2D(40, 40);
		screen.buttonTextureRight = new Texture2D(40, 40);
		// 18 tips, indices 0 to 17, which is why 17 wraps to 0 in the second test.
		screen.tipsTexture = Enumerable.Range(0, 18).Select(i => (Texture)new Texture2D(600, 300)).ToArray();
		screen.textRect = Enumerable.Range(0, 18).Select(i => new Rect(100, 100, 400, 100)).ToArray();
		g.SetActive(true);
		return screen;
	}

	static float Bar(LoadingScreen screen)
	{
		// GetField returns null if the field is renamed, and the call then throws a
		// NullReferenceException.
		return (float)typeof(LoadingScreen).GetField("loadingIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
	}

	[Fact]
	public void ALevelLoadStepsTheTipShowsTheProgressAndTheScreenStaysForTheMission()
	{
		TextManager.LoadLanguage("en");
		PlayerPrefs.SetInt("tipsNumber", 16);
		LoadingScreen screen = Place();
		Host.RunFrame();
		// The first frame picks up the stored 16 unchanged.
		Assert.Equal(16, screen.i);

		screen.isLoadingMission = true;
		// Starting a load steps the tip once, to 17, and saves it back.
		LoadingScreen.operationStatus = Application.LoadLevelAsync("mission_01_Brest");
		Host.RunFrame();
		Assert.Equal(17, screen.i);
		Assert.Equal(17, PlayerPrefs.GetInt("tipsNumber"));
		Assert.Contains(TextManager.GetText("Tips17"), Host.GuiTexts);
		// The bar stays between 0.4 and 1 and is never behind the operation's progress.
		Assert.InRange(Bar(screen), 0.4f, 1f);
		Assert.True(Bar(screen) >= LoadingScreen.operationStatus.progress);

		while (!LoadingScreen.operationStatus.isDone) Host.RunFrame();
		// One more frame after isDone lets the level switch take effect.
		Host.RunFrame();
		Assert.Equal("mission_01_Brest", Application.loadedLevelName);
		// While isLoadingMission is set, the screen outlives the level load and keeps the same
		// tip.
		Assert.True(screen != null);
		Assert.Equal(17, screen.i);
		Assert.Contains("Click to continue", Host.GuiTexts);

		// Clicking the ClickToContinue text clears keepOnShowing, and two frames later no GUI text
		// is drawn.
		Host.ClickGUI("Click to continue");
		Host.RunFrame();
		Host.RunFrame();
		Assert.False(screen.keepOnShowing);
		Assert.Empty(Host.GuiTexts);
	}

	[Fact]
	public void TheTipWrapsAfterTheLastAndOnlyTheFirstScreenStays()
	{
		// 17 is the last of the 18 tips, so the next load wraps to 0.
		PlayerPrefs.SetInt("tipsNumber", 17);
		LoadingScreen screen = Place();
		LoadingScreen second = Place();
		Host.RunFrame();
		// The second screen is destroyed in the first frame, while the first one still steps its
		// tip when main_menu loads.
		Assert.True(second == null);
		Application.LoadLevel("main_menu");
		Host.RunFrame();
		Assert.Equal(0, screen.i);
		Assert.True(screen != null);
	}
}
