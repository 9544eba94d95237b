/*
 * Checks that booting loads the "boot" level and that one frame later the game is on "main_menu".
 * It also checks that the "Init" object is gone and that the tutorial flag is 1, both in
 * PlayerPrefs and as a tab-separated line in PlayerPrefs.txt under Folder.
 */
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

public class BootTests : World
{
	[Fact]
	public void BootLoadsMainMenuAndKeepsTheTutorialFlag()
	{
		GamePlayer.Boot(Folder);
		Assert.Equal("boot", Application.loadedLevelName);

		Host.RunFrame();

		Assert.Equal("main_menu", Application.loadedLevelName);
		Assert.Null(GameObject.Find("Init"));
		Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
		Assert.Contains("tutorial\t1", File.ReadAllText(Path.Combine(Folder, "PlayerPrefs.txt")));
	}
}
