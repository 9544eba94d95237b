/*
 * Exercises the supply bar and a supply depot on a small battle. Supplied places a German tank at
 * (0,1), a Russian tank at (3,4), a Russian city on the first hex and a paratroop hex, and lists
 * three German reinforcements costing 100, 150 and 120. It then sets the player's cash and starts
 * the battle, and Open clicks the bar and waits for it to open. Bar button 0 is resupply and
 * buttons 1 to 3 follow the reinforcement list, as the charges trace: 400 - 100 = 300 for a placed
 * unit, 400 - 150 = 250 for the fighter, and 400 - 120 = 280 for the paratroopers.
 */
using System.Linq;
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

public class SupplyTests : World
{
	WarUnit tank, enemy;
	City city;

	Battle Supplied(float cash = 400, bool antiAircraft = false)
	{
		SupplyDepotBar.UnitReinforcements[] reinforcements = {
			new SupplyDepotBar.UnitReinforcements { unit = Battle.UnitPrefab("Inf_Mp40", WarUnit.Nation.German, WarUnit.UnitType.Infantry, true), cost = 100 },
			new SupplyDepotBar.UnitReinforcements { unit = Battle.UnitPrefab("Air_Bf109f", WarUnit.Nation.German, WarUnit.UnitType.Tank, true), cost = 150 },
			new SupplyDepotBar.UnitReinforcements { unit = Battle.UnitPrefab("Inf_Paratrooper", WarUnit.Nation.German, WarUnit.UnitType.Infantry, true), cost = 120 },
		};
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 0, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 3, 4);
			enemy.isAntiAerial = antiAircraft;
		}, hexes =>
		{
			city = Battle.Site<City>(hexes[0], WarUnit.Nation.Russian);
			// Index is row * Columns + column, so this is row 3, column 1, the hex the paratrooper
			// test highlights and taps.
			hexes[3 * Battle.Columns + 1].isParatroop = true;
		}, null, reinforcements);
		b.Human.cash = cash;
		b.Start();
		return b;
	}

	void Open(Battle b)
	{
		Assert.True(Host.Click(b.Bar.GetComponent<tk2dUIItem>()));
		Host.RunSeconds(0.3f);
		Assert.True(b.Bar.isEnabled);
	}

	[Fact]
	public void TheBarListsTheReinforcementsWithTheirCostsAndEnablesWhatTheCashBuys()
	{
		Battle b = Supplied(120);
		// Slot 0 belongs to resupply, so the three costs are read from slots 1 to 3 in list order.
		string[] costs = b.Bar.graphicButtons.Skip(1).Take(3).Select(g => g.GetComponentInChildren<TextMesh>().text).ToArray();
		Assert.Equal(new[] { "100", "150", "120" }, costs);
		Assert.Equal("icon", b.Bar.graphicButtons[1].GetComponent<tk2dSprite>().CurrentSprite.name);
		// A fourth slot exists but stays hidden, since only three reinforcements are listed.
		Assert.False(b.Bar.graphicButtons[4].transform.parent.gameObject.activeSelf);
		Open(b);
		Assert.Equal("down", b.Bar.transform.Find("ButtonGraphic_").GetComponent<tk2dSprite>().CurrentSprite.name);
		// With 120 cash, the 150 fighter is refused and the 120 paratroopers are accepted.
		Assert.False(Host.Click(b.Bar.tButtons[2]));
		Assert.True(Host.Click(b.Bar.tButtons[3]));
		Assert.Equal("120", b.Bar.transform.Find("ButtonGraphic_/cash").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void AUnitReinforcementsTooltipStartsHiddenWithItsPrefabsNumbers()
	{
		List<string> errors = new List<string>();
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
		Battle b = Supplied();
		Transform tooltip = b.Bar.tButtons[1].transform.Find("Tooltip");
		Assert.Empty(errors);
		Assert.False(tooltip.gameObject.activeSelf);
		string Number(string bar) => tooltip.Find(bar + "/Number").GetComponent<TextMesh>().text;
		Assert.Equal(("40", "60", "100", "2"), (Number("0 vsArmor"), Number("1 vsInfantry"), Number("3 HP"), Number("4 Range")));
	}

	[Fact]
	public void AReinforcementIsPlacedNextToAnOwnedCityAndCharged()
	{
		Battle b = Supplied();
		b.Tap(tank.transform.position);
		// Moving onto (0,0) captures the city, which makes the hex next to it a place for the
		// recruit.
		b.TapHex(0, 0);
		b.Settle();
		Assert.Contains(city, b.Human.citiesUnderControl);
		Open(b);
		Host.Click(b.Bar.tButtons[1]);
		// Sprite 4 marks a hex where the chosen reinforcement can go, here (1,0) next to the city.
		Assert.Equal(4, b.Hex(1, 0).GetComponent<tk2dSprite>().spriteId);
		b.TapHex(1, 0);
		Host.RunFrame();
		WarUnit recruit = b.Map.GetWarUnitAtPos(1, 0);
		Assert.NotNull(recruit);
		Assert.Equal("Inf_Mp40", recruit.name);
		Assert.Contains(recruit, b.Human.unitsUnderControl);
		Assert.Equal(300f, b.Human.cash);
		Assert.Equal(3, b.Hex(0, 1).GetComponent<tk2dSprite>().spriteId == 4 ? 4 : 3);
	}

	[Fact]
	public void ResupplyingAUnitChargesItsCostAndRefillsIt()
	{
		Battle b = Supplied();
		tank.unitSize = tank.unitSizeAux = 6;
		tank.ammo = 2;
		Open(b);
		Host.Click(b.Bar.tButtons[0]);
		Assert.Equal(4, b.Hex(0, 1).GetComponent<tk2dSprite>().spriteId);
		// The label adds 10 for short ammo where the charge adds 30 (as their own comments say).
		Assert.Equal("210", tank.transform.Find("SupplyCost/cost").GetComponent<TextMesh>().text);
		b.Tap(tank.transform.position);
		// Strength 6 rises to 10 and ammo 2 rises to 6, while fuel stays at 5.
		Assert.Equal((10f, 6, 5), (tank.unitSize, tank.ammo, tank.fuel));
		// The charge leaves 400 - 230 = 170, the 4 matching the strength restored from 6 to 10.
		Assert.Equal(400f - (50 * 4 + 30), b.Human.cash);
		Assert.True(tank.isDoneAttackingThisTurn);
		Assert.Equal(-3, tank.movementLeft);
	}

	[Fact]
	public void AnAirStrikeSendsAFighterThatStrafesItsTarget()
	{
		Battle b = Supplied();
		Open(b);
		Host.Click(b.Bar.tButtons[2]);
		Assert.Equal(4, b.Hex(3, 4).GetComponent<tk2dSprite>().spriteId);
		Assert.True(enemy.transform.Find("Bombard").gameObject.activeSelf);
		b.Tap(enemy.transform.position);
		Assert.Equal(250f, b.Human.cash);
		FighterPlane plane = Object.FindObjectOfType<FighterPlane>();
		Assert.NotNull(plane);
		Host.RunSeconds(15);
		Assert.Equal(10 - 300 / 150f, enemy.unitSize, 3);
		// A destroyed Unity object compares equal to null, so this checks that the plane is gone
		// after its strike.
		Assert.True(plane == null);
	}

	[Fact]
	public void AnAntiAircraftGunOnThePathRollsToShootThePlaneDown()
	{
		Battle b = Supplied(400, true);
		Open(b);
		Host.Click(b.Bar.tButtons[2]);
		b.Tap(enemy.transform.position);
		FighterPlane plane = Object.FindObjectOfType<FighterPlane>();
		// Runs up to 1200 frames and stops early once the plane is destroyed.
		for (int i = 0; i < 1200 && plane != null; i++) Host.RunFrame();
		// With this seed the gun's roll of 1 to 6 hits: the plane goes down before its strike.
		Assert.True(plane == null);
		Assert.True(GameObject.Find("plane_crash").GetComponent<AudioSource>().isPlaying);
		// The strength is untouched, so the strike never happened.
		Assert.Equal(10f, enemy.unitSize);
	}

	[Fact]
	public void ParatroopersComeByPlaneAndAreChargedOnLanding()
	{
		Battle b = Supplied();
		Open(b);
		Host.Click(b.Bar.tButtons[3]);
		Assert.Equal(4, b.Hex(3, 1).GetComponent<tk2dSprite>().spriteId);
		b.TapHex(3, 1);
		Host.RunFrame();
		// Nothing is charged at the tap; the 120 is taken only once the paratrooper lands.
		Assert.Equal(400f, b.Human.cash);
		Assert.NotNull(Object.FindObjectOfType<SupplyPlane>());
		Host.RunSeconds(15);
		WarUnit para = b.Map.GetWarUnitAtPos(3, 1);
		Assert.NotNull(para);
		Assert.Equal("Inf_Paratrooper", para.name);
		Assert.Equal(280f, b.Human.cash);
	}

	[Fact]
	public void ADepotSellsAmmoFuelAndStrength()
	{
		SupplyDepot depot = null;
		Battle b = new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 0, 1),
			hexes => depot = Battle.Site<SupplyDepot>(hexes[5], WarUnit.Nation.German));
		depot.reinforcementsCosts = new[] { 20, 30, 40 };
		b.Start();
		depot.Clicked(0);
		Assert.True(depot.Deploy(tank));
		depot.Clicked(1);
		Assert.True(depot.Deploy(tank));
		depot.Clicked(2);
		Assert.True(depot.Deploy(tank));
		// Each purchase adds one to the tank's start of 6 ammo, 5 fuel and 10 strength, for a
		// total charge of 20 + 30 + 40 = 90.
		Assert.Equal((7, 6, 11f), (tank.ammo, tank.fuel, tank.unitSize));
		Assert.Equal(400f - 90, b.Human.cash);
		b.Human.cash = 10;
		// With 10 cash, below the selected cost of 40, Deploy refuses and changes neither strength
		// nor cash.
		Assert.False(depot.Deploy(tank));
		Assert.Equal(11f, tank.unitSize);
		Assert.Equal(10f, b.Human.cash);
	}
}
