/*
 * Checks on-screen feedback in small battles: floating combat texts and effects, the attack arrow
 * and unit panel, tooltips shown by holding a finger, fog lifting, camera zoom, margins, focus and
 * shake, and panning on the level select. Two puts a German tank at (1, 1) and a Russian one at
 * (1, enemyColumn), keeps both in fields and starts the battle. Hold turns a world point into a
 * screen point and sends a stationary touch every frame for the given time.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class OnScreenTests : World
{
	WarUnit tank, enemy;

	Battle Two(int enemyColumn = 2)
	{
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, enemyColumn);
		});
		b.Start();
		return b;
	}

	[Fact]
	public void FloatingTextsTakeTurnsAtASpotAndEffectsEndOnTheirOwn()
	{
		// Texts sent to one spot come one at a time: only one ScrollingCombatState exists, and
		// each next one appears about 0.6 s later. A text at another spot, Miss, shows at once as
		// a ScrollerTest and is gone before the second one.
		Two();
		Vector3 spot = new Vector3(0.5f, -0.2f, -1);
		ScrollTextManager.Instance.ShowText(spot, "Flanked");
		ScrollTextManager.Instance.ShowText(spot, "Supressed");
		ScrollTextManager.Instance.ShowText(spot, "Routed");
		ScrollTextManager.Instance.ShowText(spot + Vector3.right, "Miss");
		ScrollingCombatState first = Object.FindObjectsOfType<ScrollingCombatState>().Single();
		Host.RunFrame();
		Assert.Equal("flanked_text", first.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("Miss", Object.FindObjectOfType<ScrollerTest>().GetComponent<TextMesh>().text);
		Host.RunSeconds(0.6f);
		ScrollingCombatState second = Object.FindObjectsOfType<ScrollingCombatState>().Single();
		Assert.NotSame(first, second);
		// The state is placed 3 units below the spot's z, at -4 for a spot at z = -1.
		Assert.Equal(spot.z - 3, second.transform.position.z);
		Host.RunFrame();
		// The message Supressed shows the sprite named suppressed, while Flanked shows
		// flanked_text.
		Assert.Equal("suppressed", second.GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Null(Object.FindObjectOfType<ScrollerTest>());
		Host.RunSeconds(0.6f);
		ScrollingCombatState third = Object.FindObjectsOfType<ScrollingCombatState>().Single();
		Assert.Equal("Routed", third.message);
		Host.RunSeconds(0.6f);
		// After the third text's turn the shared texts list is empty.
		Assert.Empty(ScrollTextManager.texts);

		// The returned 0.6 s is how long the effect is given, and 0.4 s after the call the effect
		// is already gone.
		float time = ScrollTextManager.Instance.ShowFireEffect(spot, 30);
		Assert.Equal(0.6f, time, 3);
		Assert.NotNull(GameObject.Find("FireEffect(Clone)"));
		Host.RunSeconds(0.4f);
		Assert.Null(GameObject.Find("FireEffect(Clone)"));

		ScrollTextManager.Instance.ShowKatushaFire(spot, spot + new Vector3(1, 0, 0));
		Host.RunSeconds(0.5f);
		// The rockets exist 0.5 s after the call and are gone 2 s later.
		Assert.NotEmpty(Object.FindObjectsOfType<KatushaFire>());
		Host.RunSeconds(2);
		Assert.Empty(Object.FindObjectsOfType<KatushaFire>());
	}

	[Fact]
	public void SelectingAUnitShowsTheAttackArrowAndThePanelItsFiguresAndButtons()
	{
		Battle b = Two();
		b.Tap(tank.transform.position);
		ScrollingArrow arrow = Object.FindObjectOfType<ScrollingArrow>();
		Assert.Equal(enemy.transform.position, arrow.target);
		Assert.Equal(tank.transform.position, arrow.origin);
		Assert.True(enemy.transform.Find("AttackUI").gameObject.activeSelf);
		Transform panel = tank.transform.Find("Interface");
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("40", panel.Find("att_cannon/att_cannon_text").GetComponent<TextMesh>().text);
		// The panel is put on layer 11 when the unit is selected.
		Assert.Equal(11, panel.gameObject.layer);

		// Once the tank has attacked, the arrow is hidden and Ability1 refuses clicks. It takes
		// clicks again only after the enemy turn is over and the human side is active once more.
		b.Tap(enemy.transform.position);
		b.Settle();
		Assert.False(arrow.gameObject.activeSelf);
		Assert.False(Host.Click(panel.Find("Ability1").GetComponent<tk2dUIItem>()));
		b.Map.EndTurn();
		b.Settle(15);
		Host.RunSeconds(4);
		Assert.True(b.Human.Active);
		b.Tap(tank.transform.position);
		Assert.True(Host.Click(panel.Find("Ability1").GetComponent<tk2dUIItem>()));
	}

	[Fact]
	public void HoldingAFingerOnAUnitOrAHexShowsItsTooltip()
	{
		Battle b = new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1),
			hexes => hexes[2].hexType = HexMap.HexType.Forest);
		GameObject forest = b.Hex(0, 2);
		// The hex gets a Tooltip child before its ObjectHandler is added, since the handler shows
		// a child by that name.
		new GameObject("Tooltip").transform.parent = forest.transform;
		ObjectHandler hexTip = forest.AddComponent<ObjectHandler>();
		b.Start();

		Transform tip = tank.transform.Find("Tooltip");
		Assert.Equal(("40", "60", "150", "2"), (tip.Find("0 vsArmor/Number").GetComponent<TextMesh>().text, tip.Find("1 vsInfantry/Number").GetComponent<TextMesh>().text,
			tip.Find("3 HP/Number").GetComponent<TextMesh>().text, tip.Find("4 Range/Number").GetComponent<TextMesh>().text));
		// At 40 against armour only the first square is shown.
		Assert.True(tip.Find("0 vsArmor/square1").gameObject.activeSelf);
		Assert.False(tip.Find("0 vsArmor/square2").gameObject.activeSelf);
		// The HP squares follow the 150 HP: one for each 50, rounded up.
		Assert.True(tip.Find("3 HP/square3").gameObject.activeSelf);
		Assert.False(tip.Find("3 HP/square4").gameObject.activeSelf);
		// A refresh on selection puts its lines in place of the first ones.
		ObjectHandler tankTip = tank.GetComponent<ObjectHandler>();
		tankTip.Selected = true;
		tankTip.UpdateInfo();
		Host.RunFrame();
		Assert.Single(tip.Cast<Transform>(), line => line.name == "Extra");
		// The tip is hidden after a 0.5 s hold and shown after a 0.3 s hold, and one frame with no
		// touch hides it again.
		Hold(b, tank.transform.position, 0.5f);
		Assert.False(tip.gameObject.activeSelf);
		Hold(b, tank.transform.position, 0.3f);
		Assert.True(tip.gameObject.activeSelf);
		Host.RunFrame();
		Assert.False(tip.gameObject.activeSelf);

		hexTip.Selected = true;
		hexTip.UpdateInfo();
		// The hex's info gives its terrain name and its defence bonus.
		Assert.Equal(new[] { "Forest", "Bonus defense +50%" }, hexTip.infos.Select(i => i.text));
		Hold(b, Battle.HexPos(0, 2), 0.3f);
		Assert.True(forest.transform.Find("Tooltip").gameObject.activeSelf);
	}

	static void Hold(Battle b, Vector3 world, float seconds)
	{
		Vector2 at = b.Main.WorldToScreenPoint(world);
		Host.MoveMouse(at);
		// 1/60 s steps give about 18 frames for 0.3 s, each with the mouse and the touch on the
		// same point.
		for (float t = 0; t < seconds; t += 1 / 60f) { Host.Touch(new Touch { position = at, phase = TouchPhase.Stationary }); Host.RunFrame(); }
	}

	[Fact]
	public void TheFogLiftsWithItsObjectiveAndShowsTheUnitsUnderIt()
	{
		ObjectivesManager.Objective recruit = Battle.Objective(ObjectivesManager.ObjectiveType.RecruitUnit, true);
		Battle b = new Battle(bt => enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 2, 4), null,
			new[] { Battle.Objective(ObjectivesManager.ObjectiveType.SurviveTurns), recruit });
		GameObject fogObject = new GameObject("Fog");
		// The fog's collider sits 4.5 units in front of hex (2, 4) and is small enough to cover
		// that hex but not (2, 3).
		fogObject.transform.position = Battle.HexPos(2, 4) + new Vector3(0, 0, -4.5f);
		fogObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.5f);
		fogObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		FogOfWar fog = fogObject.AddComponent<FogOfWar>();
		fog.unitsUnderFog = new[] { enemy };
		recruit.fogUncovered = fog;
		b.Start();
		// The enemy under the fog is switched off after Start, so that lifting the fog is seen
		// turning it back on.
		enemy.gameObject.SetActive(false);
		Assert.True(b.Map.IsUnderFog(2, 4));
		Assert.False(b.Map.IsUnderFog(2, 3));

		b.Objectives.RecruitUnit();
		// Meeting the RecruitUnit objective switches the hidden unit on at once, before the fade;
		// 3.5 s later the fog object is off and the hex is clear.
		Assert.True(enemy.gameObject.activeSelf);
		Host.RunSeconds(1.5f);
		// iTween's default ease, easeOutExpo, has faded it nearly out halfway through.
		Assert.InRange(fogObject.GetComponent<Renderer>().material.GetFloat("_BlendFactor"), 0.001f, 0.1f);
		Host.RunSeconds(2);
		Assert.False(fogObject.activeSelf);
		Assert.False(b.Map.IsUnderFog(2, 4));
	}

	[Fact]
	public void TheCameraZoomsStaysInItsMarginsFocusesAndShakes()
	{
		Battle b = Two();
		CameraScript cam = CameraScript.Instance;
		cam.margins = new Rect(-10, -10, 20, 20);
		Vector2 a = new Vector2(400, 320), c = new Vector2(560, 320);
		// The two touches are 160 px apart and move toward each other, which leaves the size at 2.
		Host.Touch(new Touch { position = a, deltaPosition = new Vector2(20, 0), deltaTime = 0.02f, phase = TouchPhase.Moved });
		Host.Touch(new Touch { position = c, deltaPosition = new Vector2(-20, 0), deltaTime = 0.02f, phase = TouchPhase.Moved });
		Host.RunFrame();
		Assert.Equal(2f, b.Main.orthographicSize);
		// Moving them apart by 200 px in total adds 200/320 × 0.025 × 15 = 0.234375, giving a size
		// of about 2.234.
		Host.Touch(new Touch { position = a - new Vector2(100, 0), deltaPosition = new Vector2(-100, 0), deltaTime = 0.02f, phase = TouchPhase.Moved });
		Host.Touch(new Touch { position = c + new Vector2(100, 0), deltaPosition = new Vector2(100, 0), deltaTime = 0.02f, phase = TouchPhase.Moved });
		Host.RunFrame();
		Assert.Equal(2f + 200 / 320f * 0.025f * 15, b.Main.orthographicSize, 3);

		cam.FocusOn(new Vector3(3, -1, 0), false);
		Host.RunSeconds(0.7f);
		// FocusOn moves the camera onto (3, -1) within 0.7 s and keeps it at z = -10.
		Assert.Equal(new Vector3(3, -1, -10), b.Main.transform.position);
		cam.margins = new Rect(0, -2, 4, 2);
		cam.CheckMargins();
		// The zoomed view is wider and taller than these margins, so it stays at their centre.
		Assert.Equal(2f, b.Main.transform.position.x, 3);
		Assert.Equal(-1f, b.Main.transform.position.y, 3);
		cam.margins = new Rect(0, -20, 40, 40);
		cam.CheckMargins();
		// Within wide margins, x ends up at orthographicSize × 1.5, the half-width of a 3:2 view,
		// which puts the view's left edge on the margin's x of 0.
		Assert.Equal(b.Main.orthographicSize * 1.5f, b.Main.transform.position.x, 3);

		Vector3 rest = b.Main.transform.position;
		cam.CameraShake();
		Host.RunFrames(2);
		// The shake moves the camera within two frames, and it is back at exactly the same
		// position ten frames later.
		Assert.NotEqual(rest, b.Main.transform.position);
		Host.RunFrames(10);
		Assert.Equal(rest, b.Main.transform.position);
	}

	[Fact]
	public void ASwipeOnTheLevelSelectPansTheCamera()
	{
		// With orthographicSize 1 the view is 2 units tall, so on a 640-pixel screen one pixel is
		// 1/320 of a unit.
		Camera main = Scenes.MainCamera();
		main.orthographicSize = 1;
		new GameObject("InputManagerLvlSelect").AddComponent<InputManagerLvlSelect>();
		Host.RunFrame();
		Host.Touch(new Touch { position = new Vector2(600, 300), phase = TouchPhase.Began });
		Host.RunFrame();
		Host.Touch(new Touch { position = new Vector2(500, 300), phase = TouchPhase.Moved });
		Host.RunFrame();
		// A 100 px swipe to the left pans 100/320 = 0.3125 to the right.
		Assert.Equal(100 / 320f, main.transform.position.x, 3);
		Host.KeyDown(KeyCode.D);
		Host.RunFrame();
		// Holding D for one frame moves the camera one more unit.
		Assert.Equal(100 / 320f + 1, main.transform.position.x, 3);
	}
}
