/*
 * Plays short battles built by Battle to check unit abilities and the turn cycle against the
 * game's numbers. AbilityTests puts a German tank at (1,1) and a T34 in row 1, starts the mission,
 * and taps the tank to select it before clicking its ability buttons. TurnTests ends the human
 * turn, runs frames until the AI has moved, then checks positions, the reset unit state and the
 * console lines. Console lines are matched as whole strings.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class AbilityTests : World
{
	WarUnit tank, enemy;

	/// <summary>
	/// Tapping the tank selects it, so its ability buttons can take clicks. An enemyColumn of 2
	/// puts the T34 right next to it; 5 puts it four columns away.
	/// </summary>
	Battle Two(WarUnit.SpecialAbilities ability, int enemyColumn = 2, ObjectivesManager.Objective[] objectives = null)
	{
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			tank.Ability1 = ability;
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, enemyColumn);
		}, null, objectives);
		b.Start();
		b.Tap(tank.transform.position);
		return b;
	}

	static tk2dUIItem Button(WarUnit unit, int i) { return unit.transform.Find("Interface/Ability" + i).GetComponent<tk2dUIItem>(); }

	[Fact]
	public void EntrenchDigsInSpendsTheTurnAndCountsForItsObjective()
	{
		// UseEntrench is given as an optional second objective, so its IsDone can be checked on
		// its own while eliminating the enemy stays the main goal.
		Battle b = Two(WarUnit.SpecialAbilities.Entrench, 2, new[] { Battle.Objective(ObjectivesManager.ObjectiveType.EliminateAllEnemies), Battle.Objective(ObjectivesManager.ObjectiveType.UseEntrench, true) });
		Assert.True(Host.Click(Button(tank, 1)));
		Assert.True(tank.IsEntrenched);
		Assert.True(tank.transform.Find("Entrench").gameObject.activeSelf);
		// Entrenching leaves -3 moves and the attack spent, so the second ability button is
		// expected to refuse the click.
		Assert.Equal((-3, true), (tank.movementLeft, tank.isDoneAttackingThisTurn));
		Assert.False(Host.Click(Button(tank, 2)));
		Assert.True(b.Objectives.objectives[1].IsDone);

		// The AI backs off to its optimal range of 2 and fires: 20 × 10, divided by 1.25 as the
		// target is entrenched.
		b.Map.EndTurn();
		b.Settle(15);
		Assert.Contains("<color=#960000ff>T34 attacked Pz2 from 200m for 160 damage . </color>", Console.Instance.events);
	}

	[Fact]
	public void TransportTurnsTheUnitIntoATruckThatMovesFarAndCannotFire()
	{
		Battle b = Two(WarUnit.SpecialAbilities.Transport, 5);
		Host.Click(Button(tank, 1));
		// As a truck the unit is expected to have 5 moves and 75 health. Clicking the same button
		// again turns it back, with 150 health and the movement range of 2 that Battle.UnitPrefab
		// sets.
		Assert.Equal(5, tank.movementLeft);
		Assert.Equal(75f, tank.Health);
		Assert.False(Host.Click(Button(tank, 2)));
		Assert.False(tank.CanAttack(enemy, 1, true));
		// Hex (1,4) is three hexes from the tank, past the range of 2 it has as a tank. It is
		// expected to show sprite 0 rather than the 3 every hex starts with.
		Assert.Equal(0, b.Hex(1, 4).GetComponent<tk2dSprite>().spriteId);
		Host.Click(Button(tank, 1));
		Assert.Equal(150f, tank.Health);
		Assert.Equal(2, tank.movementLeft);
	}

	[Fact]
	public void SmokeScreensTheUnitSoHitsOnItAreATenth()
	{
		Battle b = Two(WarUnit.SpecialAbilities.Smoke);
		Host.Click(Button(tank, 1));
		Assert.True(tank.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen));
		Assert.NotNull(tank.transform.Find("SmokeScreen"));
		Assert.True(tank.isDoneAttackingThisTurn);
		b.Map.EndTurn();
		b.Settle(15);
		// Without smoke, the range-2 shot is 20 × 10 = 200, as
		// TheAIBacksOffToItsOptimalRangeAndFires expects. A tenth of that is the 20 expected here.
		Assert.Contains("<color=#960000ff>T34 attacked Pz2 from 200m for 20 damage . </color>", Console.Instance.events);
	}

	[Fact]
	public void AmbushCamouflagesOnlyWithNoEnemyNearAndFiresOnTheHexItWatches()
	{
		Battle b = Two(WarUnit.SpecialAbilities.Ambush, 3);
		Host.Click(Button(tank, 1));
		// Two hexes off, the T34 blocks camouflage, so the click only shows the message.
		Assert.False(tank.IsCamouflaged);
		Assert.Equal("Cannot camouflage. Enemies are nearby.", b.Main.transform.Find("Message").GetComponent<TextMesh>().text);

		enemy.transform.position += Vector3.zero;
		// The map's record and the unit's own row and column are moved separately. Both must
		// change for the map and the unit to agree.
		b.Map.MovedWarUnit(1, 3, 3, 5, enemy);
		enemy.row = 3; enemy.column = 5;
		Host.Click(Button(tank, 1));
		Assert.True(tank.IsCamouflaged);
		Assert.Equal(-3, tank.movementLeft);
		Assert.Equal("cammo", tank.sprite.CurrentSprite.name);

		// Back in range, the enemy is fired on directly from cover.
		b.Map.MovedWarUnit(3, 5, 1, 3, enemy);
		enemy.row = 1; enemy.column = 3;
		List<string> errors = new List<string>();
		// Exceptions are collected from the log instead of being thrown, so any exception logged
		// during the attack fails the test at Assert.Empty.
		Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
		b.Tap(tank.transform.position);
		b.Tap(enemy.transform.position);
		b.Settle();
		Assert.Empty(errors);
		Assert.False(tank.IsCamouflaged);
		// From cover the first shot takes the range-1 entry: 40 × 10 at 200m.
		Assert.Contains("Pz2 attacked T34 from 200m for 400 damage .", Console.Instance.events);
	}

	[Fact]
	public void ATableAbilityTakesItsModifiersFromAbilitiesManager()
	{
		Battle b = Two(WarUnit.SpecialAbilities.APCR);
		Host.Click(Button(tank, 1));
		// The APCR row in Battle's AbilitiesManager sets DamageMultiplierTank to 2, so the range-1
		// tank damage of 40 becomes 80.
		Assert.True(tank.AttackModifiers.isAPCRAttack);
		Assert.Equal(2f, tank.AttackModifiers.DamageMultiplierTank);
		Assert.Equal(80f, tank.DamageTank(1));
		b.Tap(enemy.transform.position);
		b.Settle();
		// AmmoMultiplier 2 makes one APCR shot cost two ammo, taking 6 down to 4. The logged 800
		// is 80 × 10. Once fired, the APCR flag is expected to clear.
		Assert.Equal(4, tank.ammo);
		Assert.Contains("Pz2 attacked T34 from 100m for 800 damage (APCR).", Console.Instance.events);
		Assert.False(tank.AttackModifiers.isAPCRAttack);
	}
}

public class TurnTests : World
{
	[Fact]
	public void EndTurnWaitsForIdleUnitsThenTheAIPlaysAndTheTurnComesBackReset()
	{
		WarUnit tank = null, enemy = null;
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 0, 0);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 3, 5);
		});
		b.Start();
		// The tank is sent two hexes to (0,2). It is still moving when End Turn is clicked a frame
		// later, so the turn must not pass yet.
		b.Tap(tank.transform.position);
		b.TapHex(0, 2);
		Assert.False(tank.IsIdle);
		Host.Click(b.Main.transform.Find("EndTurnButton").GetComponent<tk2dUIItem>());
		Host.RunFrame();
		Assert.Equal(0, b.Map.currentPlayer);
		bool aiPlayed = false;
		// aiPlayed latches once the AI is active on player 1 with the tank idle. The loop stops
		// when the human is active again after that, or after 600 frames.
		for (int i = 0; i < 600 && !(aiPlayed && b.Human.Active); i++)
		{
			Host.RunFrame();
			aiPlayed |= b.AI.Active && b.Map.currentPlayer == 1 && tank.IsIdle;
		}
		Assert.True(aiPlayed);
		Assert.Equal((0, 2), (tank.row, tank.column));
		Assert.True(b.Human.Active);
		Assert.Equal(0, b.Map.currentPlayer);
		Assert.Equal(1, b.Objectives.turnsPassed);
		Assert.Equal((2, false), (tank.movementLeft, tank.isDoneAttackingThisTurn));
		Assert.NotEqual((3, 5), (enemy.row, enemy.column));
		Assert.True(b.Map.ManhattanDistance(0, 2, enemy.row, enemy.column) < 5);
	}

	/// <summary>
	/// Builds and starts a battle and ends the human turn at once. It waits up to 15 s for units to
	/// settle, then 6 s more, and requires the turn to be the human's again.
	/// </summary>
	Battle AITurn(System.Action<Battle> units, System.Action<Hexagon1[]> terrain = null)
	{
		Battle b = new Battle(units, terrain);
		b.Start();
		b.Map.EndTurn();
		b.Settle(15);
		Host.RunSeconds(6);
		Assert.True(b.Human.Active);
		return b;
	}

	[Fact]
	public void TheAIResuppliesAWeakUnitOnAnEvenTurn()
	{
		WarUnit enemy = null;
		AITurn(bt =>
		{
			Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 0, 0);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 3, 5);
			// The unit is switched on here, before its size is set, so its Awake has already run
			// when the size drops to 4.
			enemy.gameObject.SetActive(true);
			enemy.unitSize = enemy.unitSizeAux = 4;
		});
		Assert.Equal(10f, enemy.unitSize);
		Assert.Equal((3, 5), (enemy.row, enemy.column));
		Assert.True(enemy.isDoneAttackingThisTurn || enemy.movementLeft == 2);
	}

	[Fact]
	public void TheAIHoldsACityEntrenched()
	{
		WarUnit enemy = null;
		AITurn(bt =>
		{
			Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 2);
		}, hexes => Battle.Site<City>(hexes[1 * Battle.Columns + 2], WarUnit.Nation.Russian));
		Assert.True(enemy.IsEntrenched);
		Assert.Equal((1, 2), (enemy.row, enemy.column));
	}

	[Fact]
	public void TheAIBacksOffToItsOptimalRangeAndFires()
	{
		WarUnit enemy = null;
		AITurn(bt =>
		{
			Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 2);
		});
		// From one hex away the T34 steps back to column 3, two hexes off. Its first logged hit is
		// 200: the range-2 damage of 20 times 10.
		Assert.Equal((1, 3), (enemy.row, enemy.column));
		Assert.Equal("<color=#960000ff>T34 attacked Pz2 from 200m for 200 damage . </color>", Console.Instance.events[0]);
	}

	[Fact]
	public void TheAIFleesAFightItWouldLose()
	{
		WarUnit tank = null, enemy = null;
		// Room to flee farther than its two moves.
		Battle.Rows = 6;
		Battle.Columns = 8;
		Battle battle = AITurn(bt =>
		{
			tank = Battle.Unit("Tiger", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			// Damages of 400 and 200 are ten times the 40 and 20 the T34 has, a fight the AI is
			// expected to avoid.
			tank.tankDamage = new[] { 400f, 200f };
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 3);
		});
		Assert.True(b(tank, enemy) > 2);
		// The map holds the unit where its walk, cut to the moves it had, ended.
		Assert.Same(enemy, battle.Map.GetWarUnitAtPos(enemy.row, enemy.column));
		Assert.DoesNotContain(Console.Instance.events, e => e.Contains("attacked"));

		// Planned with one move left, the flight goes one hex.
		battle.Map.SetUnit(enemy);
		enemy.movementLeft = 1;
		AIController plan = enemy.GetComponent<AIController>();
		// The flight is planned against the Tiger's hex. With movementLeft at 1, moveTo is
		// expected to be exactly one hex from where the T34 stands.
		plan.MoveAtEnemy(tank.row, tank.column, enemy.row, enemy.column, -3);
		Assert.Equal(1, battle.Map.ManhattanDistance(enemy.row, enemy.column, (int)plan.moveTo.x, (int)plan.moveTo.y));
	}

	static int b(WarUnit a, WarUnit c) { return HexMap.Instance.ManhattanDistance(a.row, a.column, c.row, c.column); }
}
