/*
 * Covers menu text and the main menu. LanguageTests loads tables through TextManager and checks
 * lookups, the saved choice in PlayerPrefs loadedLanguage, what a failed load leaves behind, and
 * that every key the menus use has English text. MainMenuTests builds the main_menu scene in its
 * constructor, which xUnit runs again for each test. It drives the scene's tk2dUIItem buttons
 * through Host.Click and checks labels, page slides, difficulty, sound, profile reset, resolution,
 * scene loads and Escape.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class LanguageTests : World
{
	[Fact]
	public void TextsComeFromTheChosenLanguageWhichIsKept()
	{
		// LoadLanguage returns true when the file is found and read.
		Assert.True(TextManager.LoadLanguage("de"));
		Assert.Equal("Feldzug", TextManager.GetText("Button.Campaign"));
		// Multi-line entries keep a newline after each line, the last one included.
		Assert.Equal("Erste\nZweite\n", TextManager.GetText("Two.Lines"));
		// A key whose German text is empty and a null key both give an empty string rather than an
		// exception.
		Assert.Equal("", TextManager.GetText("Button.Credits"));
		Assert.Equal("", TextManager.GetText(null));
		Assert.Equal("de", PlayerPrefs.GetString("loadedLanguage"));

		Assert.True(TextManager.LoadLanguage("en"));
		Assert.Equal("Campaign", TextManager.GetText("Button.Campaign"));
		Assert.Equal("Reset the profile?\nAll progress will be lost.\n", TextManager.GetText("Button.ConfirmLong"));
	}

	[Fact]
	public void AMissingLanguageLogsItsErrorAndKeepsTheTable()
	{
		TextManager.LoadLanguage("en");
		List<string> errors = new List<string>();
		// Only Error entries are collected, so other log output does not affect the exact match
		// below.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };

		// The failed load returns false, logs exactly one error and leaves both the English table
		// and the saved choice as they were.
		Assert.False(TextManager.LoadLanguage("xx"));

		Assert.Equal(new[] { "[TextManager] Languages/xx file not found." }, errors);
		Assert.Equal("Campaign", TextManager.GetText("Button.Campaign"));
		Assert.Equal("en", PlayerPrefs.GetString("loadedLanguage"));
	}

	[Fact]
	public void TheLastEntryIsTakenWithNoLineAfterIt()
	{
		TextManager.LoadLanguage("de");
		Assert.Equal("Musik", TextManager.GetText("Music"));
		Assert.Equal("Zuletzt", TextManager.GetText("Last"));
	}

	[Fact]
	public void EveryKeyTheMenusShowIsInEnglish()
	{
		TextManager.LoadLanguage("en");
		List<string> keys = new List<string> { "Button.Campaign", "Button.Options", "Button.Credits", "Button.Languages", "Button.Profile",
			"Button.Sound", "Button.Difficulty", "Button.Confirm", "Button.ConfirmLong", "Button.ResetProfile", "Button.Back", "Button.NA",
			"Difficulty_1", "Difficulty_2", "Difficulty_3", "Music", "SoundFx", "On", "Off", "ConfirmReset", "ClickToContinue", "Tips0.1", "Tips0.2" };
		// Tips0 to Tips17, matching the loading screen's 18 tips.
		for (int i = 0; i < 18; i++) keys.Add("Tips" + i);
		// The in-game menu, the hint bubbles and the unit panel's ability tooltips.
		keys.AddRange(new[] { "Button.Objectives", "Button.Resume", "Button.Surrender", "Button.SaveExit",
			"bubbleInfo_levelup", "bubbleInfo_initiative", "bubbleInfo_additionalUnits", "bubbleInfo_ambush", "bubbleInfo_fatigue" });
		// Each hint needs both its text and its _Title key.
		foreach (string hint in new[] { "bubbleInfo_TerrainBonus", "bubbleInfo_suppressed", "bubbleInfo_deflect", "bubbleInfo_BrokenArrow", "bubbleInfo_barbedWire",
			"bubbleInfo_transportAbil", "bubbleInfo_flamethrower", "bubbleInfo_infantry", "bubbleInfo_artillery", "BubbleInfo_hurtUnit" })
			keys.AddRange(new[] { hint, hint + "_Title" });
		// Every ability except None needs a title key and a first text key.
		foreach (WarUnit.SpecialAbilities ability in System.Enum.GetValues(typeof(WarUnit.SpecialAbilities)))
			if (ability != WarUnit.SpecialAbilities.None) keys.AddRange(new[] { "Abils_title_" + ability, "Abils_txt1_" + ability });
		foreach (string key in keys) Assert.NotEqual("", TextManager.GetText(key));
	}
}

public class MainMenuTests : World
{
	readonly MainMenu menu;
	readonly Transform m;

	public MainMenuTests()
	{
		// AddScene registers a builder for the scene, StartScene loads it, and the frame lets its
		// objects run their start-up.
		Host.AddScene("main_menu", () => Scenes.MainMenu());
		Host.StartScene("main_menu");
		Host.RunFrame();
		menu = Object.FindObjectOfType<MainMenu>();
		m = menu.transform;
	}

	/// <summary>
	/// Reads the first TextMesh at or under the path, so a button's label is found through its
	/// child graphic.
	/// </summary>
	string Text(string path) { return m.Find(path).GetComponentInChildren<TextMesh>().text; }
	/// <summary>
	/// Host.Click returns false when the item does not take the click, so the assert turns a
	/// refused click into a failure.
	/// </summary>
	void Click(string path) { Assert.True(Host.Click(m.Find(path).GetComponent<tk2dUIItem>())); }

	[Fact]
	public void LabelsAndPagesFollowTheButtons()
	{
		Assert.Equal("Campaign", Text("ButtonsMain/Campaign"));
		Assert.Equal("Back", Text("Sound/Back"));
		// The English Music label carries its state, while the German one is Musik followed by a
		// space.
		Assert.Equal("Music on", Text("Sound/1"));
		// The difficulty label is empty until a difficulty has been chosen.
		Assert.Equal("", Text("Difficulty level/1/ButtonGraphic"));

		Click("ButtonsLanguages/Deutsch");
		Assert.Equal("Feldzug", Text("ButtonsMain/Campaign"));
		Assert.Equal("Zurück", Text("ProfileReset/Back"));
		Assert.Equal("Musik ", Text("Sound/1"));
		Click("ButtonsLanguages/English");
		Assert.Equal("Campaign", Text("ButtonsMain/Campaign"));

		// The language page moves the menu to x = -14, and Back returns it to x = -7.
		Click("ButtonsOptions/Language");
		Assert.Equal(-14, m.position.x, 3);
		Click("ButtonsOptions/Back");
		Assert.Equal(-7, m.position.x, 3);
	}

	[Fact]
	public void DifficultyStepsWithinOneToThree()
	{
		tk2dSprite prev = m.Find("Difficulty level/Prev/ButtonGraphic").GetComponent<tk2dSprite>();
		tk2dSprite next2 = m.Find("Difficulty level2/Next/ButtonGraphic").GetComponent<tk2dSprite>();

		// The first Next lands on 1, and both difficulty widgets follow the shared value: Prev on
		// the first shows rs_easy, while Next and the label on the second show pr_easy and Easy.
		Click("Difficulty level/Next");
		Assert.Equal(1, PlayerPrefs.GetInt("Difficulty"));
		Assert.Equal(("rs_easy", "pr_easy", "Easy"), (prev.CurrentSprite.name, next2.CurrentSprite.name, Text("Difficulty level2/1/ButtonGraphic")));
		// Prev at 1 stays at 1, and three Nexts from 1 stop at 3; the ends show rs_wargamer with
		// Wargamer, and one step back shows rs_normal with Normal.
		Click("Difficulty level/Prev");
		Assert.Equal(1, PlayerPrefs.GetInt("Difficulty"));
		Click("Difficulty level/Next");
		Click("Difficulty level/Next");
		Click("Difficulty level/Next");
		Assert.Equal(3, PlayerPrefs.GetInt("Difficulty"));
		Assert.Equal(("rs_wargamer", "Wargamer"), (prev.CurrentSprite.name, Text("Difficulty level/1/ButtonGraphic")));
		Click("Difficulty level/Prev");
		Assert.Equal(("rs_normal", "Normal"), (prev.CurrentSprite.name, Text("Difficulty level/1/ButtonGraphic")));
	}

	[Fact]
	public void SoundTogglesMusicAndEffects()
	{
		AudioSource music = GameObject.Find("background_music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);

		// Music is saved as -1 when off and 0 when on, and the background music stops and restarts
		// with it; SoundFx uses the same -1 for off.
		Click("Sound/1");
		Assert.Equal(-1, PlayerPrefs.GetInt("Music"));
		Assert.False(music.isPlaying);
		Assert.Equal("Music off", Text("Sound/1"));
		Click("Sound/1");
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.True(music.isPlaying);

		Click("Sound/2");
		Assert.Equal(-1, PlayerPrefs.GetInt("SoundFx"));
		Assert.Equal("Sound effects off", Text("Sound/2"));
		Click("Sound/2");
		Assert.Equal("Sound effects on", Text("Sound/2"));
	}

	[Fact]
	public void ClearProfileKeepsOnlyThePurchases()
	{
		PlayerPrefs.SetInt("Purchase_Act2", 1);
		PlayerPrefs.SetInt("Difficulty", 3);
		PlayerPrefs.SetInt("Music", -1);

		// The reset keeps Purchase_Act2 at 1 and the other acts at 0, sets Difficulty and Music to
		// 0 and tutorial to 1, and replaces the question with a done message until Back is
		// pressed.
		Click("ConfirmProfileReset/1");

		Assert.Equal((0, 1, 0), (PlayerPrefs.GetInt("Purchase_Act1"), PlayerPrefs.GetInt("Purchase_Act2"), PlayerPrefs.GetInt("Purchase_Act3")));
		Assert.Equal((0, 0, 1), (PlayerPrefs.GetInt("Difficulty"), PlayerPrefs.GetInt("Music"), PlayerPrefs.GetInt("tutorial")));
		Assert.Equal("The profile has been reset.", m.Find("ConfirmProfileReset/text").GetComponent<TextMesh>().text);
		Click("ButtonsOptions/Back");
		Assert.Equal("Reset the profile?\nAll progress will be lost.\n", m.Find("ConfirmProfileReset/text").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void ResolutionPresetsAndTheFullscreenToggle()
	{
		// Preset 4 is 1920x1080 full screen, preset 5 flips full screen and keeps the size, and
		// preset 0 is 1024x768 and keeps the windowed mode.
		Click("Resolution/4");
		Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
		Click("Resolution/5");
		Assert.Equal((1920, 1080, false, 1), (Screen.width, Screen.height, Screen.fullScreen, PlayerPrefs.GetInt("fullscreen")));
		Click("Resolution/0");
		Assert.Equal((1024, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
		Click("Resolution/5");
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void CampaignAndCreditsLoadTheirScenes()
	{
		Click("ButtonsMain/Campaign");
		Host.RunFrame();
		Assert.Equal("Level_Select_Android", Application.loadedLevelName);

		// The first load replaced the scene, so it is built again, and Credits is found by its
		// full path because m belonged to the old scene.
		Host.AddScene("main_menu", () => Scenes.MainMenu());
		Host.StartScene("main_menu");
		Host.RunFrame();
		Assert.True(Host.Click(GameObject.Find("MainMenu/ButtonsMain/Credits").GetComponent<tk2dUIItem>()));
		Host.RunFrame();
		Assert.Equal("credits", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeQuits()
	{
		// The quit is requested only when the frame runs, not when the key is pressed.
		Host.PressKey(KeyCode.Escape);
		Assert.False(Host.QuitRequested);
		Host.RunFrame();
		Assert.True(Host.QuitRequested);
	}
}
