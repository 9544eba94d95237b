/*
 * Plays the tutorial scene from its first line to the point where the supply bar appears, checking
 * that the script waits for the player's moves. The test builds the Tutorial object's frame, text
 * and general sprite by hand, fills its public fields, sets restriction0 to restriction4 by
 * reflection, and starts the battle. WaitForText then runs frames until a given tutorial line is
 * shown. The steps follow the script: tap to go on, hold a touch on the tiger until it is
 * selected, attack the enemy, end the turn and move onto the city.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class TutorialTests : World
{
	Tutorial tutorial;
	TextMesh text;

	// The frame shows a line once it is fully typed (words followed by a space each).
	void WaitForText(int number)
	{
		// Each word gets a trailing space, so "a b" is expected as "a b ".
		string expected = string.Join("", TextManager.GetText("Tutorial." + number).Split(' ').Select(w => w + " "));
		// Gives up after 2000 frames, and the assert then shows the text it ended on.
		for (int i = 0; i < 2000 && text.text != expected; i++) Host.RunFrame();
		Assert.Equal(expected, text.text);
	}

	[Fact]
	public void TheScriptAdvancesOnThePlayersSelectionAttackEndTurnAndCapture()
	{
		// Sets the static grid size for this scene; the city index 11 * 16 + 10 uses these 16
		// columns and puts the city at row 11, column 10, the hex the tiger is moved to.
		Battle.Rows = 13;
		Battle.Columns = 16;
		TextManager.LoadLanguage("en");
		WarUnit tiger = null, enemy = null;
		City city = null;
		Battle b = Battle.InScene("tutorial", () => new Battle(bt =>
		{
			tiger = Battle.Unit("Tiger", WarUnit.Nation.German, WarUnit.UnitType.Tank, 11, 8);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 11, 9);
			enemy.unitSize = 2;
		}, hexes => city = Battle.Site<City>(hexes[11 * 16 + 10], WarUnit.Nation.Russian),
			new[] { Battle.Objective(ObjectivesManager.ObjectiveType.SurviveTurns) }));
		GameObject g = new GameObject("Tutorial");
		g.transform.parent = b.Gui.transform;
		GameObject frame = new GameObject("Frame");
		frame.transform.parent = g.transform;
		frame.AddComponent<tk2dSlicedSprite>();
		GameObject line = new GameObject("Text");
		line.transform.parent = frame.transform;
		text = line.AddComponent<TextMesh>();
		line.AddComponent<MeshRenderer>();
		new GameObject("General").transform.parent = frame.transform;
		frame.transform.Find("General").gameObject.AddComponent<tk2dSprite>();
		tutorial = g.AddComponent<Tutorial>();
		tutorial.arrow = new GameObject("Arrow");
		tutorial.tiger = tiger;
		tutorial.enemy = enemy;
		tutorial.cityToConquer = city;
		foreach (string r in new[] { "restriction0", "restriction1", "restriction2", "restriction3", "restriction4" })
			typeof(Tutorial).GetField(r).SetValue(tutorial, new GameObject(r));
		b.Start();

		Assert.True(InputManager.Instance.IsInputEnabled);
		Assert.False(b.Bar.gameObject.activeSelf);
		WaitForText(0);
		Host.RunSeconds(0.2f);
		Host.KeyDown(KeyCode.Mouse0);
		Host.RunFrame();
		Host.KeyUp(KeyCode.Mouse0);
		Host.RunFrame();
		Assert.Equal(tiger.transform.position + tutorial.arrowOffset, tutorial.arrow.transform.position);
		WaitForText(1);

		// The player holds a finger on the tank until its tooltip shows.
		Vector2 onTiger = b.Main.WorldToScreenPoint(tiger.transform.position);
		Host.MoveMouse(onTiger);
		Host.Touch(new Touch { position = onTiger, phase = TouchPhase.Began });
		// Sixty frames of a stationary touch, after which the asserts expect the tiger selected
		// and its tooltip shown.
		for (int i = 0; i < 60; i++) { Host.RunFrame(); Host.Touch(new Touch { position = onTiger, phase = TouchPhase.Stationary }); }
		Assert.Same(tiger, b.Map.selectedUnit);
		Assert.True(tiger.transform.Find("Tooltip").gameObject.activeSelf);
		Host.Touch(new Touch { position = onTiger, phase = TouchPhase.Ended });
		Host.RunFrame();
		WaitForText(101);
		WaitForText(2);
		Assert.False(tutorial.restriction0.activeSelf);

		b.Tap(enemy.transform.position);
		b.Settle();
		WaitForText(6);
		Assert.Equal("EndTurnButton", tutorial.arrow.transform.parent.name);

		Host.Click(b.Main.transform.Find("EndTurnButton").GetComponent<tk2dUIItem>());
		WaitForText(7);
		Assert.Null(tutorial.arrow.transform.parent);
		Assert.Equal(city.transform.position + tutorial.arrowOffset, tutorial.arrow.transform.position);

		b.Tap(tiger.transform.position);
		b.TapHex(11, 10);
		b.Settle();
		WaitForText(8);
		Assert.False(tutorial.arrow.activeSelf);
		WaitForText(801);
		Assert.True(b.Bar.gameObject.activeSelf);
	}
}
