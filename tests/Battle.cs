/*
 * Builds a whole battle scene in code, so tests can run the game's own MonoBehaviours frame by
 * frame. The constructor first registers the prefabs and effects through Host.PutAsset. It then
 * creates the scene objects inactive, fills in the fields an inspector would, and switches them on
 * in a fixed order. The terrain and placeUnits callbacks run while the map and units are still
 * off, so whatever they add is in place before those objects wake. Tap, TapHex, Settle and Start
 * then drive the running scene through Host frames.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;

// A battle scene as the mission scenes hold it, placed with the game's real classes: a 4 x 6 hex
// map (row-major "Hexagon" children), both sides, the cameras, the supply bar, the objectives, and
// the prefabs the battle loads from Resources. Objects are built inactive and switched on, so
// their Awake sees the inspector values, as in a loaded scene.
public class Battle
{
	// The map's size; the tutorial's map is larger.
	public static int Rows = 4, Columns = 6;
	public HexMap Map;
	public HumanPlayer Human;
	public AIPlayer AI;
	public ObjectivesManager Objectives;
	public SupplyDepotBar Bar;
	public Camera Main, Gui;
	/// <summary>
	/// Holds every hex object in row-major order; Hex(row, column) reads index row × Columns +
	/// column.
	/// </summary>
	public readonly List<GameObject> Hexes = new List<GameObject>();

	/// <summary>
	/// Odd rows sit half a column (0.15) to the right, and each row sits 0.22 lower. For example,
	/// row 1, column 2 is at (0.75, -0.22, 0).
	/// </summary>
	public static Vector3 HexPos(int row, int column) { return new Vector3(column * 0.3f + (row % 2 == 1 ? 0.15f : 0), -row * 0.22f, 0); }

	/// <summary>
	/// A local position is applied only when a parent is given. Without one, the object stays at
	/// the origin.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, Vector3 local = default(Vector3))
	{
		GameObject g = new GameObject(name);
		if (parent != null) { g.transform.parent = parent; g.transform.localPosition = local; }
		return g;
	}
	static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }
	/// <summary>
	/// Each renderer gets its own new material, so its sharedMaterial is never null.
	/// </summary>
	static Renderer Shown(GameObject g) { Renderer r = g.AddComponent<MeshRenderer>(); r.sharedMaterial = new Material(); return r; }
	static TextMesh Text(Transform parent, string path) { return Scenes.Child(parent, path).AddComponent<TextMesh>(); }

	// The tooltip a unit prefab carries: title and the four stat bars with their squares.
	static void Tooltip(Transform unit, string title)
	{
		GameObject tip = Make("Tooltip", unit);
		GameObject head = Make("Title", tip.transform);
		head.AddComponent<tk2dSprite>();
		Text(head.transform, "text").text = title;
		foreach (string bar in new[] { "0 vsArmor", "1 vsInfantry", "2 vsArtilery", "3 HP", "4 Range" })
		{
			Text(tip.transform, bar + "/Number");
			// Builds five bars, each with a Number label and eleven children named square0 to
			// square10.
			for (int i = 0; i < 11; i++) Make("square" + i, Scenes.Child(tip.transform, bar).transform);
		}
	}

	// A unit as its prefab holds it, inactive until the caller switches it on.
	public static WarUnit UnitPrefab(string name, WarUnit.Nation nation, WarUnit.UnitType type, bool asset = false)
	{
		// An asset comes from Host.NewPrefab and is left as it is. A scene unit is switched off at
		// once, so WarUnit's Awake waits for the stats set below.
		GameObject g = asset ? Host.NewPrefab(name) : Make(name);
		if (!asset) g.SetActive(false);
		Transform t = g.transform;
		g.AddComponent<tk2dSprite>();
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(0.2f, 0.2f, 0.02f);
		Tooltip(t, name);
		GameObject ui = Make("Interface", t);
		foreach (string ability in new[] { "Ability1", "Ability2" })
		{
			GameObject button = Make(ability, ui.transform);
			button.AddComponent<BoxCollider>();
			button.AddComponent<tk2dUIItem>();
			Make("ButtonGraphic", button.transform).AddComponent<tk2dSprite>();
		}
		Text(ui.transform, "att_cannon/att_cannon_text");
		Text(ui.transform, "att_rifle/att_rifle_text");
		Make("fuel", ui.transform);
		ui.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.25f, 0.02f);
		ui.AddComponent<UnitInterface>();
		foreach (string icon in new[] { "Modifiers/Ammo", "Modifiers/Gas", "Modifiers/Suppressed", "Modifiers/Fatigued", "ATGrenade", "APCR" })
			Shown(Scenes.Child(t, icon));
		Make("Charge", t); Make("Bombard", t);
		Text(t, "SupplyCost/cost");
		foreach (string rank in new[] { "rank1", "rank2", "rank3" }) Scenes.Child(t, "UnitParamsUI/" + rank).AddComponent<tk2dSprite>();
		Scenes.Child(t, "UnitParamsUI/life_bar").AddComponent<tk2dSlicedSprite>();
		Text(t, "UnitParamsUI/no1_text"); Text(t, "UnitParamsUI/no2_text");
		GameObject attack = Make("AttackUI", t);
		attack.AddComponent<AttackUI>();
		Text(attack.transform, "loss"); Text(attack.transform, "retaliation");
		for (int i = 0; i < 12; i++) Make("muzzle", Scenes.Child(t, "FirePoints/FirePoint" + i).transform);
		Make("Entrench", t).AddComponent<tk2dSprite>();

		// WarUnit is added after its child objects exist. The buttons are then pointed at the
		// unit's object: Ability1 sends TriggerAbility1, and Ability2 sends TriggerAbility2.
		WarUnit unit = g.AddComponent<WarUnit>();
		for (int i = 1; i <= 2; i++)
		{
			tk2dUIItem button = ui.transform.Find("Ability" + i).GetComponent<tk2dUIItem>();
			button.sendMessageTarget = g;
			button.SendMessageOnReleaseMethodName = "TriggerAbility" + i;
		}
		unit.nationType = nation;
		unit.unitType = type;
		// Every unit starts with the same stats. As the tests read them, that is tank damage 40 at
		// range 1 and 20 at range 2, infantry 60 and 30, and artillery 50. Each also has two
		// moves, six ammo, five fuel and a success rate of 100.
		unit.tankDamage = new[] { 40f, 20f };
		unit.infantryDamage = new[] { 60f, 30f };
		unit.artileryDamage = new[] { 50f };
		unit.movementRange = 2;
		unit.ammo = 6;
		unit.fuel = 5;
		unit.successRatePercent = 100;
		if (nation == WarUnit.Nation.Russian) g.AddComponent<AIController>();
		return unit;
	}

	public static WarUnit Unit(string name, WarUnit.Nation nation, WarUnit.UnitType type, int row, int column)
	{
		WarUnit unit = UnitPrefab(name, nation, type);
		unit.row = row;
		unit.column = column;
		// Germans go under Units and Russians under Units/Soviet. GameObject.Find only sees active
		// objects, so this works only once the constructor has made those two active objects, that
		// is, inside placeUnits.
		unit.transform.parent = GameObject.Find(nation == WarUnit.Nation.German ? "Units" : "Units/Soviet").transform;
		return unit;
	}

	static GameObject Effect(string path, float duration)
	{
		// The prefab takes its name from the last part of the path: Effects/FireEffect gives
		// FireEffect.
		GameObject prefab = Host.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
		ParticleSystem p = prefab.AddComponent<ParticleSystem>();
		// A one-shot particle system of the given duration, with AutoDestroy on the prefab.
		p.loop = false;
		p.duration = duration;
		prefab.AddComponent<AutoDestroy>();
		Host.PutAsset(path, prefab);
		return prefab;
	}

	static void Prefabs()
	{
		GameObject sound = Host.NewPrefab("SoundManager");
		sound.AddComponent<AudioSource>();
		SoundManager sm = sound.AddComponent<SoundManager>();
		sm.audioCLips = new[] { Host.MakeClip("die_explosion", 0.5f), Host.MakeClip("march", 1), Host.MakeClip("tank_move2", 1) };
		// Each clip is set by reflection into the SoundManager field of the same name. A name with
		// no such public field makes GetField return null, and SetValue then throws.
		foreach (string clip in new[] { "suppressionFire", "entrench", "cammouflage", "molotov", "atGrenade", "sniper", "smoke", "reload", "conquerCity", "deflect" })
			typeof(SoundManager).GetField(clip).SetValue(sm, Host.MakeClip(clip, 0.3f));
		Host.PutAsset("SoundManager", sound);

		foreach (string effect in new[] { "FireEffect", "Rifle", "DieEffect", "Shrapnel", "LevelUp", "ConquerCity", "Flak", "SmokeGrenade", "FireBurning", "FlamethrowerB", "PlaneShoot", "Parachute_diamond", "SmokeHurt" })
			Effect("Effects/" + effect, 0.2f);
		// Debris stays, for PoolManager to put back and reuse.
		foreach (string debris in new[] { "DebrisTank", "DebrisInfantry" })
			Host.PutAsset("Effects/" + debris, Host.NewPrefab(debris));
		Effect("Effects/KatushaRocket", 0.2f).AddComponent<KatushaFire>();

		GameObject state = Host.NewPrefab("CombatStateMessage");
		state.AddComponent<tk2dSprite>();
		Shown(state);
		state.AddComponent<ScrollingCombatState>().time = 0.5f;
		Host.PutAsset("CombatStateMessage", state);
		GameObject text = Host.NewPrefab("ScrollText");
		text.AddComponent<TextMesh>();
		text.AddComponent<ScrollerTest>().time = 0.5f;
		Host.PutAsset("ScrollText", text);
		foreach (string plane in new[] { "FighterPlane", "SupplyPlane_2", "SupplyPlane" })
		{
			GameObject prefab = Host.NewPrefab(plane);
			prefab.AddComponent<tk2dSprite>();
			prefab.AddComponent<AudioSource>();
			if (plane == "FighterPlane") prefab.AddComponent<FighterPlane>(); else prefab.AddComponent<SupplyPlane>().destination = new List<Vector2>();
			Host.PutAsset(plane, prefab);
		}
		GameObject drop = Host.NewPrefab("ParatroopersAir");
		drop.AddComponent<SupplyParatrooper>();
		Host.PutAsset("ParatroopersAir", drop);
		GameObject crate = Host.NewPrefab("SupplyPara");
		crate.AddComponent<SupplyPara>();
		Host.PutAsset("SupplyPara", crate);
		foreach (string kind in new[] { "AttackArrow", "AttackArrowBroken" })
		{
			GameObject arrow = Host.NewPrefab(kind);
			ScrollingArrow a = arrow.AddComponent<ScrollingArrow>();
			a.head = Make("head", arrow.transform).AddComponent<tk2dSprite>();
			Shown(a.head.gameObject);
			// a.tail must already have at least 20 slots, since the tail sprites are stored into
			// it by index.
			for (int i = 0; i < 20; i++) { a.tail[i] = Make("tail" + i, arrow.transform).AddComponent<tk2dSprite>(); Shown(a.tail[i].gameObject); }
			Host.PutAsset(kind, arrow);
		}
	}

	// The supply bar: buttons "0".."11" under bkg, each with its graphic, the toggle graphic and
	// the cash label.
	static SupplyDepotBar SupplyBar(Transform gui, string name, SupplyDepotBar.UnitReinforcements[] reinforcements)
	{
		GameObject g = Make(name, gui);
		g.SetActive(false);
		g.AddComponent<BoxCollider>();
		// Clicking the bar itself sends Toggle, with the argument FinishToggle, to the bar's
		// object.
		tk2dUIItem opener = g.AddComponent<tk2dUIItem>();
		opener.sendMessageTarget = g;
		opener.SendMessageOnReleaseMethodName = "Toggle";
		opener.sendMessageArgument = "FinishToggle";
		GameObject bkg = Make("bkg", g.transform);
		bkg.AddComponent<BoxCollider>();
		for (int i = 0; i < 12; i++)
		{
			GameObject button = Make(i.ToString(), bkg.transform);
			button.AddComponent<BoxCollider>();
			tk2dUIItem item = button.AddComponent<tk2dUIItem>();
			GameObject graphic = Make("graphic", button.transform);
			graphic.AddComponent<tk2dUITweenItem>();
			graphic.AddComponent<tk2dSprite>();
			Text(graphic.transform, "cost");
			item.sendMessageTarget = g;
			item.SendMessageOnReleaseMethodName = "Clicked";
			// Each of the 12 buttons sends Clicked with its own index as a string, "0" to "11".
			item.sendMessageArgument = i.ToString();
		}
		GameObject toggle = Make("ButtonGraphic_", g.transform);
		toggle.AddComponent<tk2dSprite>();
		Text(toggle.transform, "cash");
		SupplyDepotBar bar = g.AddComponent<SupplyDepotBar>();
		bar.bkg = bkg.transform;
		bar.reinforcements = reinforcements;
		return bar;
	}

	// A city, station or depot on its hex, held by a side.
	public static T Site<T>(Hexagon1 hex, WarUnit.Nation owner) where T : MonoBehaviour
	{
		T site = Make(typeof(T).Name, hex.transform).AddComponent<T>();
		// City covers RailStation here: a station is stored in hex.station, and any other city in
		// hex.city.
		if (site is City) { ((City)(object)site).occupyingNation = owner; if (site is RailStation) hex.station = (RailStation)(object)site; else hex.city = (City)(object)site; }
		else { SupplyDepot depot = (SupplyDepot)(object)site; depot.occupyingNation = owner; depot.reinforcements = new WarUnit[0]; depot.reinforcementsCosts = new int[0]; hex.depot = depot; }
		return site;
	}

	// An objective as the inspector gives it (its constructor is private).
	public static ObjectivesManager.Objective Objective(ObjectivesManager.ObjectiveType type, bool optional = false)
	{
		// The nonPublic flag lets Activator call the private constructor.
		ObjectivesManager.Objective o = (ObjectivesManager.Objective)System.Activator.CreateInstance(typeof(ObjectivesManager.Objective), true);
		o.objectiveType = type;
		o.optional = optional;
		// The target lists are empty rather than null, so code that loops over them finds nothing.
		o.targetUnit = new WarUnit[0];
		o.targetCities = new City[0];
		return o;
	}

	public Battle(System.Action<Battle> placeUnits = null, System.Action<Hexagon1[]> terrain = null, ObjectivesManager.Objective[] objectives = null, SupplyDepotBar.UnitReinforcements[] reinforcements = null, bool withUnitManager = false)
	{
		// The prefabs are registered before any scene object exists, so the first Awake that loads
		// one finds it.
		Prefabs();
		Scenes.Music();
		GameObject tip = Make("Tooltip_Ability");
		Text(Make("Title", tip.transform).transform, "text");
		Text(tip.transform, "0");
		Text(tip.transform, "2");
		Shown(Make("bg", tip.transform.Find("2")));
		Make("Truck_0").AddComponent<tk2dSprite>();
		GameObject marker = Make("SelectedUnitPrefab");
		marker.AddComponent<tk2dSprite>();
		marker.AddComponent<tk2dSpriteAnimator>();
		marker.AddComponent<SelectedUnitPrefab>();
		Make("plane_crash").AddComponent<AudioSource>().clip = Host.MakeClip("crash", 5);

		AbilitiesManager abilities = Make("AbilitiesManager").AddComponent<AbilitiesManager>();
		// Only Entrench, Smoke and APCR have rows. APCR doubles tank damage and ammo use, and
		// Entrench has a DefenseMultiplier of 1.5.
		abilities.abilities = new[] {
			new AbilitiesManager.Ability { AbilityName = WarUnit.SpecialAbilities.Entrench, DefenseMultiplier = 1.5f, DamageMultiplierTank = 1, DamageMultiplierInfantry = 1, AmmoMultiplier = 1, SuccessRate = -1 },
			new AbilitiesManager.Ability { AbilityName = WarUnit.SpecialAbilities.Smoke, DefenseMultiplier = 1, DamageMultiplierTank = 1, DamageMultiplierInfantry = 1, AmmoMultiplier = 1, SuccessRate = -1 },
			new AbilitiesManager.Ability { AbilityName = WarUnit.SpecialAbilities.APCR, DamageMultiplierTank = 2, DamageMultiplierInfantry = 1, AmmoMultiplier = 2, DefenseMultiplier = 1, SuccessRate = -1, isAPCRAttack = true, isSpecialAbility = true },
		};

		GameObject cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0.8f, -0.33f, -10);
		Main = cam.AddComponent<Camera>();
		Main.orthographicSize = 1;
		// Sets the map bounds plus a margin. For 4 rows and 6 columns this is Rect(-0.3, -1.08,
		// 2.4, 1.28): x from -0.3 to 2.1 and y from -1.08 to 0.2.
		cam.AddComponent<CameraScript>().margins = new Rect(-0.3f, -Rows * 0.22f - 0.2f, Columns * 0.3f + 0.6f, Rows * 0.22f + 0.4f);
		cam.AddComponent<TooltipHandler>();
		Host.MoveMouse(new Vector2(480, 320));
		// Sits 20 units in front of the main camera, as its child, so it moves with the camera.
		GameObject endTurn = Make("EndTurnButton", cam.transform, new Vector3(0, 0, 20));
		tk2dUIItem endItem = endTurn.AddComponent<tk2dUIItem>();
		Make("ButtonGraphic", endTurn.transform).AddComponent<tk2dSprite>();

		GameObject gui = Make("CameraGUI");
		// The GUI camera sits at (100, 100), away from the board.
		gui.transform.position = new Vector3(100, 100, -10);
		Gui = gui.AddComponent<Camera>();
		Gui.orthographicSize = 1;
		Make("EndTurnFrame", gui.transform, new Vector3(1, -1, 20)).AddComponent<EndButtonPosition>();

		// The objectives come first in the scene: their Start reads the resume flag before the
		// human side's Start clears it, and switches the wide bar off before it starts.
		GameObject om = Make("ObjectivesManager");
		om.SetActive(false);
		GameObject briefing = Make("Briefing", om.transform);
		Make("ScrollableArea", briefing.transform).AddComponent<tk2dUIScrollableArea>();
		Make("start", briefing.transform);
		Text(Make("VictoryDecisive", om.transform).transform, "text");
		GameObject victory = Make("VictoryText", om.transform);
		foreach (string stat in new[] { "Statistics1/DamageDoneText", "Statistics1/DamageReceivedText", "Statistics1/UnitsKilledText", "Statistics1/UnitsLostText", "Statistics2/ReinforcementText", "Statistics2/TurnsText", "Statistics3/PrestigeText" })
			Text(victory.transform, stat);
		victory.SetActive(false);
		Objectives = om.AddComponent<ObjectivesManager>();
		Objectives.Briefing = briefing;
		Objectives.guiSkin = ScriptableObject.CreateInstance<GUISkin>();
		// One main objective unless a test gives others: eliminate every enemy.
		Objectives.objectives = objectives ?? new[] { Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies) };
		// Each objective needs an Obj{i} line, with a New Text label and a completed child, both
		// in the briefing and on the victory screen. For example, two objectives give Obj0 and
		// Obj1 in each.
		for (int i = 0; i < Objectives.objectives.Length; i++)
		{
			GameObject line = Make("Obj" + i, briefing.transform);
			Shown(line);
			Text(line.transform, "New Text");
			Make("completed", line.transform);
			GameObject won = Make("Obj" + i, victory.transform);
			Shown(won);
			Text(won.transform, "New Text");
			Make("completed", won.transform);
		}
		Objectives.victoryText = victory;

		GameObject human = Make("Player_Human");
		human.SetActive(false);
		Human = human.AddComponent<HumanPlayer>();
		Human.nation = WarUnit.Nation.German;
		Human.cash = 400;
		GameObject ai = Make("PlayerAI");
		ai.SetActive(false);
		AI = ai.AddComponent<AIPlayer>();
		AI.nation = WarUnit.Nation.Russian;

		GameObject mapObject = Make("HexMap");
		mapObject.SetActive(false);
		Hexagon1[] hexes = new Hexagon1[Rows * Columns];
		for (int i = 0; i < Rows * Columns; i++)
		{
			GameObject h = Make("Hexagon" + i, mapObject.transform, HexPos(i / Columns, i % Columns));
			// Every hex starts with sprite id 3, the value the Transport test compares a
			// highlighted hex against.
			h.AddComponent<tk2dSprite>().spriteId = 3;
			h.AddComponent<Animation>();
			h.AddComponent<BoxCollider>().size = new Vector3(0.28f, 0.2f, 0.02f);
			hexes[i] = h.AddComponent<Hexagon1>();
			Hexes.Add(h);
		}
		// terrain sees all hexes before the HexMap is added, so the sites it places exist when the
		// map first wakes.
		if (terrain != null) terrain(hexes);
		Map = mapObject.AddComponent<HexMap>();
		Map.rows = Rows;
		Map.columns = Columns;

		GameObject units = Make("Units");
		Make("Soviet", units.transform);
		// placeUnits runs once Units and Units/Soviet exist. The units it makes stay off until
		// after the map is switched on.
		if (placeUnits != null) placeUnits(this);

		GameObject input = Make("InputManager");
		GameObject igm = Make("IGMButton", cam.transform);
		igm.SetActive(false);
		InGameMenu menu = igm.AddComponent<InGameMenu>();
		menu.igmButtons = Make("igmButtons", igm.transform);
		menu.objectives = Text(igm.transform, "objectives");
		menu.resume = Text(igm.transform, "resume");
		menu.surrender = Text(igm.transform, "surrender");
		menu.saveexit = Text(igm.transform, "saveexit");
		Scenes.Button(cam.transform, "IGMButton", igm, "Pause");
		foreach (string action in new[] { "Resume", "Objectives", "Restart", "MainMenu", "SaveExit" })
			Scenes.Button(menu.igmButtons.transform, action, igm, action);

		// The wide bar gets no reinforcements. Bar, the one tests use, gets the test's list, or
		// none.
		SupplyDepotBar wide = SupplyBar(gui.transform, "SupplyDepotBar", new SupplyDepotBar.UnitReinforcements[0]);
		Bar = SupplyBar(gui.transform, "SupplyDepotBar2", reinforcements ?? new SupplyDepotBar.UnitReinforcements[0]);

		GameObject undo = Make("UndoButton", gui.transform);
		undo.SetActive(false);
		undo.AddComponent<BoxCollider>();
		undo.AddComponent<tk2dUIItem>();
		Make("ButtonGraphic", undo.transform);
		undo.AddComponent<UndoSystem>();

		// End Turn sends EndTurn to the HexMap's object.
		endItem.sendMessageTarget = mapObject;
		endItem.SendMessageOnReleaseMethodName = "EndTurn";

		// Awake runs as each object is switched on, so this order is the order of their Awakes. It
		// runs players, map, unit manager, units, input, menu, bars, undo, then objectives.
		human.SetActive(true);
		ai.SetActive(true);
		mapObject.SetActive(true);
		if (withUnitManager)
		{
			// The scene's unit list, which a resumed game replaces with the saved units.
			GameObject managerObject = Make("UnitManager");
			managerObject.SetActive(false);
			UnitManager manager = managerObject.AddComponent<UnitManager>();
			manager.rows = Rows;
			manager.columns = Columns;
			List<UnitManager.Unit> listed = new List<UnitManager.Unit>();
			foreach (Transform side in new[] { units.transform, units.transform.Find("Soviet") })
				foreach (Transform u in side)
				{
					WarUnit w = u.GetComponent<WarUnit>();
					// Each listed unit records its row and column as position x and y, and its
					// nation as team.
					if (w != null) listed.Add(new UnitManager.Unit { unit = w, position = new Vector2(w.row, w.column), team = w.nationType });
				}
			manager.units = listed.ToArray();
			managerObject.SetActive(true);
		}
		// Units from both sides come on after the map, and after the unit manager when there is
		// one.
		foreach (Transform side in new[] { units.transform, units.transform.Find("Soviet") })
			foreach (Transform u in side) u.gameObject.SetActive(true);
		input.AddComponent<InputManager>();
		igm.SetActive(true);
		wide.gameObject.SetActive(true);
		Bar.gameObject.SetActive(true);
		undo.SetActive(true);
		om.SetActive(true);
	}

	// The battle as the named scene: loading that scene places it again.
	public static Battle InScene(string scene, System.Func<Battle> place)
	{
		Battle placed = null;
		// The scene's builder sets placed when the scene loads. The value returned is whatever
		// placed holds once StartScene returns.
		Host.AddScene(scene, () => placed = place());
		Host.StartScene(scene);
		return placed;
	}


	// A finger tap on a world point, as the player makes it: down for one frame, up the next.
	public void Tap(Vector3 world)
	{
		// Only x and y of the screen point are kept; the touch and the mouse both go there.
		Vector2 screen = Main.WorldToScreenPoint(world);
		Host.MoveMouse(screen);
		// Began comes in one frame and Ended in the next, so input code sees the press and the
		// release on separate frames.
		Host.Touch(new Touch { position = screen, phase = TouchPhase.Began });
		Host.RunFrame();
		Host.Touch(new Touch { position = screen, phase = TouchPhase.Ended });
		Host.RunFrame();
	}

	public void TapHex(int row, int column) { Tap(HexPos(row, column)); }

	/// <summary>
	/// With 6 columns, Hex(1, 2) is Hexes[8].
	/// </summary>
	public GameObject Hex(int row, int column) { return Hexes[row * Columns + column]; }

	// Runs frames until every unit is idle again.
	public void Settle(float most = 10)
	{
		float end = Time.unscaledTime + most;
		// At least one frame always runs. The loop ends when no WarUnit is busy, or after most
		// seconds of unscaled time without failing. Another 0.2 s run either way.
		do Host.RunFrame(); while (Time.unscaledTime < end && System.Array.Exists(Object.FindObjectsOfType<WarUnit>(), u => !u.IsIdle));
		Host.RunSeconds(0.2f);
	}

	// What the briefing's start button does.
	public void Start()
	{
		// Runs one frame first, so the scene's Start methods have run before StartMission is
		// called.
		Host.RunFrame();
		Objectives.StartMission("");
		Host.RunSeconds(2.5f);
	}
}
