/*
 * Drives a mission through the in-game menu's save and exit, then through the level-select resume,
 * and checks that position, strength, ammo, fuel, cash and objective progress survive the trip. It
 * also covers the resume with nothing saved and the undo of a move. Mission builds a German and a
 * Russian tank and two objectives, the second being the recruit objective. Unit finds a live unit
 * by its object name. The field b is shared so that the scene factory can reassign it.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SaveResumeTests : World
{
	Battle b;

	Battle Mission()
	{
		ObjectivesManager.Objective recruit = Battle.Objective(ObjectivesManager.ObjectiveType.RecruitUnit, true);
		return new Battle(bt =>
		{
			Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 2, 4);
		}, null, new[] { Battle.Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies), recruit }, null, true);
	}

	static WarUnit Unit(string name) { return Object.FindObjectsOfType<WarUnit>().Single(u => u.name == name); }

	[Fact]
	public void SaveAndExitWritesTheBattleAndResumingRestoresIt()
	{
		PlayerPrefs.SetString("Level_Select", "Level_Select_Android");
		Host.PutAsset("Units/German/Pz2", Battle.UnitPrefab("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, true).gameObject);
		Host.PutAsset("Units/Soviet/T34", Battle.UnitPrefab("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, true).gameObject);
		// The factory assigns b whenever it runs, so after the resume b refers to whichever battle
		// the scene built last.
		b = Battle.InScene("mission_02_Alitus", () => b = Mission());
		b.Start();
		WarUnit tank = Unit("Pz2");
		b.Tap(tank.transform.position);
		// The tank moves from (1,1) to (1,3); the undo test shows that this takes movementLeft
		// from 2 to -3 and fuel from 5 to 3.
		b.TapHex(1, 3);
		b.Settle();
		WarUnit enemy = Unit("T34");
		enemy.unitSize = 6.5f;
		enemy.ammo = 4;
		b.Human.cash = 250;
		// Completes objectives[1], the recruit objective, and leaves objectives[0] open, which is
		// what the asserts after the resume expect.
		b.Objectives.RecruitUnit();

		Transform menu = GameObject.Find("CameraGUI/IGMButton").transform;
		Host.Click(menu.GetComponent<tk2dUIItem>());
		Host.Click(menu.Find("igmButtons/SaveExit").GetComponent<tk2dUIItem>());
		Host.RunFrame();
		Assert.Equal("Level_Select_Android", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("savedData"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("<levelName>mission_02_Alitus</levelName>", File.ReadAllText(Path.Combine(Folder, GameSateData.fileName)));

		Scenes.Button(new GameObject("LevelSelect").transform, "Resume", GameSateData.Instance.gameObject, "ResumeGame");
		Host.Click(GameObject.Find("LevelSelect/Resume").GetComponent<tk2dUIItem>());
		// The flag is 1 as soon as the click is handled, before the scene loads on the next frame,
		// and it is back to 0 one frame after the load.
		Assert.Equal(1, PlayerPrefs.GetInt("LoadedLevel"));
		Host.RunFrame();
		Assert.Equal("mission_02_Alitus", Application.loadedLevelName);
		Host.RunFrame();
		Assert.Equal(0, PlayerPrefs.GetInt("LoadedLevel"));

		Assert.Equal(250f, b.Human.cash);
		Assert.True(b.Objectives.objectives[1].IsDone);
		Assert.False(b.Objectives.objectives[0].IsDone);
		tank = Unit("Pz2");
		enemy = Unit("T34");
		Assert.Equal((1, 3, 10f, 6, 3, -3), (tank.row, tank.column, tank.unitSize, tank.ammo, tank.fuel, tank.movementLeft));
		Assert.Equal((2, 4, 6.5f, 4, 5), (enemy.row, enemy.column, enemy.unitSize, enemy.ammo, enemy.fuel));
		Assert.Same(tank, b.Map.GetWarUnitAtPos(1, 3));
		Assert.Equal(WarUnit.Nation.Russian, enemy.nationType);
		// Exactly two units exist after the resume, so no restored unit sits beside a leftover
		// copy.
		Assert.Equal(2, Object.FindObjectsOfType<WarUnit>().Length);
	}

	[Fact]
	public void WithNothingSavedTheResumeButtonDoesNothing()
	{
		// With nothing saved, no level loads and the flag stays 0.
		GameSateData.Instance.ResumeGame("");
		Host.RunFrame();
		Assert.Equal(0, PlayerPrefs.GetInt("LoadedLevel"));
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void UndoTakesTheLastMoveBackWithItsMovementAndFuel()
	{
		b = new Battle(bt => Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1));
		b.Start();
		WarUnit tank = Unit("Pz2");
		b.Tap(tank.transform.position);
		b.TapHex(1, 3);
		b.Settle();
		Assert.Equal((1, 3, -3, 3), (tank.row, tank.column, tank.movementLeft, tank.fuel));
		GameObject undo = GameObject.Find("CameraGUI/UndoButton");
		Assert.True(undo.transform.Find("ButtonGraphic").gameObject.activeSelf);

		Host.Click(undo.GetComponent<tk2dUIItem>());
		b.Settle();
		Assert.Equal((1, 1, 2, 5), (tank.row, tank.column, tank.movementLeft, tank.fuel));
		Assert.Same(tank, b.Map.GetWarUnitAtPos(1, 1));
		Assert.False(undo.transform.Find("ButtonGraphic").gameObject.activeSelf);
	}
}
