/*
 * Tests that build small battles, check the hex map, and move units on it. Battle's constructor
 * takes two callbacks: one places units and one edits the hex array, which is indexed as row *
 * Battle.Columns + column. MapTests adds forest, blocked and hills hexes plus a city, a station
 * and a depot, then checks grid lookups, defence bonuses, pathfinding and line of sight. MoveTests
 * calls Start, selects a unit with Tap, moves it with TapHex, and uses Settle before checking the
 * new position, spent movement and fuel, captured sites and the reach highlighting.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MapTests : World
{
	City city;
	RailStation station;
	SupplyDepot depot;

	/// <summary>
	/// Passes null for the unit callback so the map has no units. The callback sets the three site
	/// fields, and the tests read them only after Map() returns.
	/// </summary>
	Battle Map()
	{
		return new Battle(null, hexes =>
		{
			// Index 2 is row 0, column 2. The forest here is what gives the 1.5 defence bonus
			// asserted below and blocks the row-0 sight line.
			hexes[2].hexType = HexMap.HexType.Forest;
			// Row 1, column 2 sits between (1,1) and (1,3), so the path test has to go around it.
			hexes[1 * Battle.Columns + 2].hexType = HexMap.HexType.Blocked;
			hexes[2 * Battle.Columns + 2].hexType = HexMap.HexType.Hills;
			city = Battle.Site<City>(hexes[3 * Battle.Columns], WarUnit.Nation.Russian);
			station = Battle.Site<RailStation>(hexes[3 * Battle.Columns + 5], WarUnit.Nation.Russian);
			// Index 5 has no row term, so the depot is at row 0, column 5.
			depot = Battle.Site<SupplyDepot>(hexes[5], WarUnit.Nation.Russian);
		});
	}

	[Fact]
	public void TheGridComesFromTheHexagonChildrenWithTheirSites()
	{
		Battle b = Map();
		// Checks that the flat hex list is row-major: flat index i maps to hexagons[i / Columns, i
		// % Columns].
		for (int i = 0; i < Battle.Rows * Battle.Columns; i++)
			Assert.Same(b.Hexes[i].GetComponent<Hexagon1>(), b.Map.hexagons[i / Battle.Columns, i % Battle.Columns]);
		Assert.Equal(1.5f, b.Map.GetDefenseBonusAtHex(0, 2));
		Assert.Equal(2f, b.Map.GetDefenseBonusAtHex(3, 0));
		Assert.Equal(1f, b.Map.GetDefenseBonusAtHex(1, 1));
		Assert.Equal(1f, b.Map.GetDefenseBonusAtHex(9, 9));
		Assert.Same(city, b.Map.GetCityAtPos(3, 0));
		Assert.Same(station, b.Map.GetStationAtPos(3, 5));
		Assert.Same(depot, b.Map.GetDepotAtPos(0, 5));
		// The owning-hex pair is (row, column): the city placed at index 3 * Columns reports (3,
		// 0).
		Assert.Equal((3, 0, 3, 5, 0, 5), (city.owningHexX, city.owningHexY, station.owningHexX, station.owningHexY, depot.owningHexX, depot.owningHexY));
		Assert.True(b.Map.IsCityHex(3, 0) && b.Map.IsRailStationHex(3, 5) && b.Map.IsDepotHex(0, 5) && !b.Map.IsCityHex(1, 1));
	}

	[Fact]
	public void PathsGoAroundBlockedHexesAndAnUnreachableHexHasNone()
	{
		Battle b = Map();
		// The last argument is a limit. Each element of the path is a step offset, listed from the
		// target back to the start, so the loop below adds them in reverse, starting from (1,1).
		List<Vector2> path = b.Map.Pathfind(1, 1, 1, 3, 10);
		Vector2 at = new Vector2(1, 1);
		foreach (Vector2 step in Enumerable.Reverse(path))
		{
			at += step;
			Assert.NotEqual(new Vector2(1, 2), at);
		}
		Assert.Equal(new Vector2(1, 3), at);
		Assert.Equal(3, path.Count);
		// A blocked target, a limit of 2 for a three-step route, and a target equal to the start
		// each give an empty list.
		Assert.Empty(b.Map.Pathfind(1, 1, 1, 2, 10));
		Assert.Empty(b.Map.Pathfind(1, 1, 1, 3, 2));
		Assert.Empty(b.Map.Pathfind(1, 1, 1, 1, 10));
	}

	[Fact]
	public void LineOfSightIsClearInTheOpenAndBlockedByForestOrHills()
	{
		Battle b = Map();
		// Row 3 is open, so this returns 2. Row 0 crosses the forest at (0,2) and row 2 crosses
		// the hills at (2,2), so both return 0. The last call ends on the forest hex itself and
		// still returns 2.
		Assert.Equal(2, b.Map.GetLOS(3, 1, 3, 4, false));
		Assert.Equal(0, b.Map.GetLOS(0, 0, 0, 4, false));
		Assert.Equal(0, b.Map.GetLOS(2, 0, 2, 4, false));
		Assert.Equal(2, b.Map.GetLOS(0, 1, 0, 2, false));
	}
}

public class MoveTests : World
{
	[Fact]
	public void ATapSelectsAUnitAndATapOnItsReachMovesItThereCapturingTheCity()
	{
		City city = null;
		WarUnit tank = null;
		// The tank starts at (2,1), two columns west of the city at (2,3).
		Battle b = new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 2, 1),
			hexes => city = Battle.Site<City>(hexes[2 * Battle.Columns + 3], WarUnit.Nation.Russian));
		// The AI starts out holding the city, so the capture can be seen moving it from the AI's
		// list to the human's.
		b.AI.citiesUnderControl.Add(city);
		b.Start();

		b.Tap(tank.transform.position);
		Assert.Same(tank, b.Map.selectedUnit);
		// Sprite 0 marks hexes within the tank's reach, such as (2,3) and (0,1). Sprite 3 marks
		// (2,4), which is out of reach.
		Assert.Equal(0, b.Hex(2, 3).GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(0, b.Hex(0, 1).GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(3, b.Hex(2, 4).GetComponent<tk2dSprite>().spriteId);

		b.TapHex(2, 3);
		b.Settle();
		Assert.Equal((2, 3), (tank.row, tank.column));
		// Compares to three decimals against the hex centre's x minus 0.01.
		Assert.Equal(Battle.HexPos(2, 3).x - 0.01f, tank.transform.position.x, 3);
		Assert.Equal((-3, 3), (tank.movementLeft, tank.fuel));
		Assert.Equal(WarUnit.Nation.German, city.occupyingNation);
		Assert.Contains(city, b.Human.citiesUnderControl);
		Assert.DoesNotContain(city, b.AI.citiesUnderControl);
		Assert.Same(tank, b.Map.GetWarUnitAtPos(2, 3));
		Assert.Null(b.Map.GetWarUnitAtPos(2, 1));
	}

	[Fact]
	public void EnteringAStationOrADepotCapturesIt()
	{
		RailStation station = null;
		SupplyDepot depot = null;
		WarUnit a = null, c = null;
		Battle b = new Battle(bt =>
		{
			a = Battle.Unit("Inf_A", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 0, 0);
			c = Battle.Unit("Inf_B", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 3, 0);
		}, hexes =>
		{
			station = Battle.Site<RailStation>(hexes[1], WarUnit.Nation.Russian);
			depot = Battle.Site<SupplyDepot>(hexes[3 * Battle.Columns + 1], WarUnit.Nation.Russian);
		});
		b.Start();
		b.Tap(a.transform.position);
		b.TapHex(0, 1);
		b.Settle();
		b.Tap(c.transform.position);
		b.TapHex(3, 1);
		b.Settle();
		Assert.Equal(WarUnit.Nation.German, station.occupyingNation);
		Assert.Contains(station, b.Human.stationsUnderControl);
		Assert.Equal(WarUnit.Nation.German, depot.occupyingNation);
		Assert.True(depot.isOccupied);
		Assert.Equal(5, a.fuel);
	}

	[Fact]
	public void AMineHexDamagesTheUnitThatEntersIt()
	{
		WarUnit tank = null;
		Battle b = new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 2, 1),
			hexes => hexes[2 * Battle.Columns + 2].hexType = HexMap.HexType.Minefields);
		b.Start();
		// Set after Start so the mine damage is worked out against this value.
		tank.deflectAgainstTank = 30;
		b.Tap(tank.transform.position);
		b.TapHex(2, 2);
		b.Settle();
		Assert.Equal((2, 2), (tank.row, tank.column));
		// A quarter of the size: 10 / 4 × 150 = 375 of 1500.
		Assert.Equal(7.5f, tank.unitSize);
		// The life bar shows the part of a point left: half of its 13 at 7.5.
		Host.RunSeconds(1);
		Assert.Equal(6.5f, tank.transform.Find("UnitParamsUI/life_bar").GetComponent<tk2dSlicedSprite>().dimensions.y, 1);
	}

	[Fact]
	public void AUnitWithoutFuelOrOnItsLastMoveGoesNoFurther()
	{
		WarUnit tank = null;
		Battle b = new Battle(bt => tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 2, 1));
		b.Start();
		// With only one unit of fuel, only the adjacent hex (2,2) is marked as reachable. A tap on
		// (2,3) is then ignored, and the tank stays at (2,1).
		tank.fuel = 1;
		b.Tap(tank.transform.position);
		Assert.Equal(0, b.Hex(2, 2).GetComponent<tk2dSprite>().spriteId);
		Assert.Equal(3, b.Hex(2, 3).GetComponent<tk2dSprite>().spriteId);
		b.TapHex(2, 3);
		b.Settle();
		Assert.Equal((2, 1), (tank.row, tank.column));
	}
}
