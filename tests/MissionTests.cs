/*
 * Tests objectives, the end of a mission and the in-game menu in battles set up by the Battle
 * helper. ObjectiveTests feeds events to ObjectivesManager, or plays moves with Tap, TapHex and
 * Settle, and checks which objectives are done. It then follows a win through EndTurn to the
 * victory screen and the PlayerPrefs it writes. InGameMenuTests starts a one-tank
 * mission_02_Alitus in its constructor and drives the IGMButton menu: pause and resume, the
 * briefing, restart, and the way back to the level select.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class ObjectiveTests : World
{
	/// <summary>
	/// Objectives are optional unless stated otherwise, which keeps them from deciding whether the
	/// mission is done.
	/// </summary>
	static ObjectivesManager.Objective O(ObjectivesManager.ObjectiveType type, bool optional = true) { return Battle.Objective(type, optional); }

	[Fact]
	public void EachObjectiveIsMetByItsEvent()
	{
		ObjectivesManager.ObjectiveType[] types = {
			ObjectivesManager.ObjectiveType.UseEntrench, ObjectivesManager.ObjectiveType.UseAmbush, ObjectivesManager.ObjectiveType.UseTransport,
			ObjectivesManager.ObjectiveType.UseSnipe, ObjectivesManager.ObjectiveType.UseMarch, ObjectivesManager.ObjectiveType.UseAPCR,
			ObjectivesManager.ObjectiveType.ResupplyOneUnit, ObjectivesManager.ObjectiveType.UseOneAirStrike, ObjectivesManager.ObjectiveType.UseThreeAirstrikes,
			ObjectivesManager.ObjectiveType.RecruitUnit, ObjectivesManager.ObjectiveType.EliminateAllEnemies };
		// Every listed type is optional, and one main SurviveTurns is added, so om.done stays
		// false after all of them are met.
		Battle b = new Battle(null, null, types.Select(t => O(t)).Append(O(ObjectivesManager.ObjectiveType.SurviveTurns, false)).ToArray());
		b.Start();
		ObjectivesManager om = b.Objectives;
		System.Func<ObjectivesManager.ObjectiveType, bool> done = t => om.objectives.First(o => o.objectiveType == t).IsDone;

		// Each UseAbility call meets only the objective for that ability: Snipe leaves UseEntrench
		// open.
		om.UseAbility(WarUnit.SpecialAbilities.Snipe);
		Assert.True(done(ObjectivesManager.ObjectiveType.UseSnipe));
		Assert.False(done(ObjectivesManager.ObjectiveType.UseEntrench));
		foreach (WarUnit.SpecialAbilities a in new[] { WarUnit.SpecialAbilities.Entrench, WarUnit.SpecialAbilities.Ambush, WarUnit.SpecialAbilities.Transport, WarUnit.SpecialAbilities.March, WarUnit.SpecialAbilities.APCR })
			om.UseAbility(a);
		om.ResupplyUnit();
		om.RecruitUnit();
		om.AllEnemiesDead();
		// One call meets UseOneAirStrike, and UseThreeAirstrikes needs all three.
		om.CallAirStrike();
		Assert.True(done(ObjectivesManager.ObjectiveType.UseOneAirStrike));
		Assert.False(done(ObjectivesManager.ObjectiveType.UseThreeAirstrikes));
		om.CallAirStrike();
		om.CallAirStrike();
		Assert.True(types.All(t => done(t)));
		Host.RunFrame();
		Assert.False(om.done);
	}

	[Fact]
	public void ConquestKillsAndCapturedTownsAreCheckedEachFrame()
	{
		City city = null, town = null;
		WarUnit tank = null, target = null;
		ObjectivesManager.Objective conquer = O(ObjectivesManager.ObjectiveType.ConquerCity, false), kill = O(ObjectivesManager.ObjectiveType.KillUnit, false), towns = O(ObjectivesManager.ObjectiveType.CaptureTowns, false);
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			target = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 3, 5);
		}, hexes =>
		{
			// Hexes are listed by row: (1, 3) is index 1 × Columns + 3, the hex TapHex(1, 3) sends
			// the tank to, so moving there conquers it.
			city = Battle.Site<City>(hexes[1 * Battle.Columns + 3], WarUnit.Nation.Russian);
			town = Battle.Site<City>(hexes[0], WarUnit.Nation.Russian);
			conquer.hexToConquer = hexes[1 * Battle.Columns + 3];
		}, new[] { conquer, kill, towns });
		// Targets are set after construction but before Start, which is when the objectives are
		// first read.
		kill.targetUnit = new[] { target };
		towns.targetCities = new[] { city, town };
		b.Start();
		Assert.False(conquer.IsDone || kill.IsDone || towns.IsDone);

		b.Tap(tank.transform.position);
		b.TapHex(1, 3);
		b.Settle();
		Assert.True(conquer.IsDone);
		Assert.False(towns.IsDone);
		// Nothing but a nation change on the second town completes CaptureTowns on the next frame,
		// so the towns are checked every frame.
		town.occupyingNation = WarUnit.Nation.German;
		Host.RunFrame();
		Assert.True(towns.IsDone);
		// Unity carries out Destroy only after the current frame, so two frames pass before
		// KillUnit is seen as done, and with all three main objectives met the manager reports
		// done.
		Object.Destroy(target.gameObject);
		Host.RunFrames(2);
		Assert.True(kill.IsDone);
		Assert.True(b.Objectives.done);
	}

	[Fact]
	public void WithTheMainObjectivesDoneTheNextEndTurnWinsAndRecordsTheMission()
	{
		WarUnit tank = null, enemy = null;
		ObjectivesManager.Objective optional = O(ObjectivesManager.ObjectiveType.RecruitUnit);
		ObjectivesManager.Objective inTime = O(ObjectivesManager.ObjectiveType.TimeLimit);
		inTime.turnsLimit = 5;
		Battle b = Battle.InScene("mission_02_Alitus", () => new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 2);
			// The enemy is given unitSize 2 so that the single attack below destroys it.
			enemy.unitSize = 2;
		}, null, new[] { Battle.Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies), optional, inTime }));
		// Difficulty 3 is what doubles the prestige, and savedData 1 shows that a win clears the
		// saved game.
		PlayerPrefs.SetInt("Difficulty", 3);
		PlayerPrefs.SetInt("savedData", 1);
		// The optional objective was met before, on difficulty 2.
		PlayerPrefs.SetInt("Obj1_mission_02_Alitus", 2);
		b.Start();
		// A blend factor of 1 on Obj1 shows the briefing marking an objective that was met before.
		Assert.Equal(1f, b.Objectives.Briefing.transform.Find("Obj1").GetComponent<Renderer>().material.GetFloat("_BlendFactor"));
		b.Tap(tank.transform.position);
		b.Tap(enemy.transform.position);
		b.Settle();
		Host.RunSeconds(2.5f);
		Assert.True(b.Objectives.done);
		Assert.True(b.Main.transform.Find("EndTurnButton/ButtonGraphic").GetComponent<tk2dSprite>().spriteId == 17);

		// The win comes only with the end of the turn, and it stops time by setting timeScale to
		// 0.
		b.Map.EndTurn();
		Host.RunSeconds(2);
		Assert.Equal(0f, Time.timeScale);
		Transform victory = b.Objectives.victoryText.transform;
		Assert.True(victory.gameObject.activeSelf);
		Assert.Equal("Fair victory!", b.Objectives.transform.Find("VictoryDecisive/text").GetComponent<TextMesh>().text);
		Assert.Equal("Units destroyed : 1", victory.Find("Statistics1/UnitsKilledText").GetComponent<TextMesh>().text);
		// (1 kill × 32 + 300 dealt × 0.008 - 0 received), doubled on difficulty 3, rounded up.
		Assert.Equal("Prestige points : 69", victory.Find("Statistics3/PrestigeText").GetComponent<TextMesh>().text);
		// The same 69 is saved under the mission name with _PrestigePoints.
		Assert.Equal(69, PlayerPrefs.GetInt("mission_02_Alitus_PrestigePoints"));
		Assert.Equal(1, PlayerPrefs.GetInt("mission_02_Alitus"));
		Assert.Equal(1f, victory.Find("Obj1").GetComponent<Renderer>().material.GetFloat("_BlendFactor"));
		// All three objective records now read 3, the difficulty of this win, and Obj1 is raised
		// from its earlier 2.
		Assert.Equal((3, 3, 3), (PlayerPrefs.GetInt("Obj0_mission_02_Alitus"), PlayerPrefs.GetInt("Obj1_mission_02_Alitus"), PlayerPrefs.GetInt("Obj2_mission_02_Alitus")));
		Assert.Equal(0, PlayerPrefs.GetInt("savedData"));
	}
}

public class InGameMenuTests : World
{
	Battle b;
	Transform menu;
	WarUnit tank;

	public InGameMenuTests()
	{
		// The MainMenu button loads the scene named by this key, as the restart test checks at the
		// end.
		PlayerPrefs.SetString("Level_Select", "Level_Select_Android");
		b = Battle.InScene("mission_02_Alitus", () => new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1)));
		b.Start();
		menu = GameObject.Find("CameraGUI/IGMButton").transform;
	}

	/// <summary>
	/// An empty path clicks the IGMButton itself, which opens or closes the menu.
	/// </summary>
	void Click(string path) { Assert.True(Host.Click((path == "" ? menu : menu.Find(path)).GetComponent<tk2dUIItem>())); }

	[Fact]
	public void PauseStopsTimeAndInputAndResumeGivesThemBack()
	{
		// The tank is sent toward (1, 3) and has moved for three frames when the pause comes.
		b.Tap(tank.transform.position);
		b.TapHex(1, 3);
		Host.RunFrames(3);
		Assert.False(tank.IsIdle);
		Vector3 walking = tank.transform.position;
		// While paused, a whole second leaves the tank where it was, because timeScale is 0; input
		// is off and the bar and end-turn button are hidden until Resume restores all of them.
		Click("");
		Host.RunSeconds(1);
		Assert.Equal(walking, tank.transform.position);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(InputManager.Instance.IsInputEnabled);
		Assert.True(menu.Find("igmButtons").gameObject.activeSelf);
		Assert.False(b.Bar.gameObject.activeSelf);
		Assert.False(b.Main.transform.Find("EndTurnButton").gameObject.activeSelf);
		Click("igmButtons/Resume");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.False(menu.Find("igmButtons").gameObject.activeSelf);
		Assert.True(b.Bar.gameObject.activeSelf);
		b.Settle();
		Assert.True(tank.IsIdle);
		Assert.NotEqual(walking, tank.transform.position);

		// Pausing and going on by the same button, eight times over, wins nothing.
		for (int i = 0; i < 16; i++) Click("");
		Host.RunSeconds(3);
		Assert.False(b.Objectives.victoryText.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("mission_02_Alitus"));
	}

	[Fact]
	public void ObjectivesShowTheBriefingAgain()
	{
		Assert.False(b.Objectives.Briefing.activeSelf);
		Click("");
		Click("igmButtons/Objectives");
		Assert.True(b.Objectives.Briefing.activeSelf);
		// The Main marker carries a space on each side.
		Assert.Equal(" (Main) ", b.Objectives.Briefing.transform.Find("Obj0/New Text").GetComponent<TextMesh>().text);
		// Opening the briefing hides the whole menu.
		Assert.False(menu.gameObject.activeSelf);
	}

	[Fact]
	public void RestartReloadsTheMissionAndMainMenuGoesToTheLevelSelect()
	{
		Click("");
		Click("igmButtons/Restart");
		// Restart sets timeScale back to 1 even though the pause had set it to 0.
		Assert.Equal(1f, Time.timeScale);
		Battle before = b;
		// A new builder means the reload creates a fresh Battle, and the old one's map is
		// destroyed and compares as null.
		Host.AddScene("mission_02_Alitus", () => b = new Battle());
		Host.RunFrame();
		Assert.Equal("mission_02_Alitus", Application.loadedLevelName);
		Assert.NotSame(before, b);
		Assert.True(before.Map == null);
		b.Start();
		Host.Click(GameObject.Find("CameraGUI/IGMButton").GetComponent<tk2dUIItem>());
		Host.Click(GameObject.Find("CameraGUI/IGMButton/igmButtons/MainMenu").GetComponent<tk2dUIItem>());
		Host.RunFrame();
		// MainMenu loads the scene named in the Level_Select key and also sets timeScale back to
		// 1.
		Assert.Equal("Level_Select_Android", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
	}
}
