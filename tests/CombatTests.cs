/*
 * Combat tests built around a duel: a German tank at (1,1) beside a Russian tank at (1,2). Each
 * test selects the attacker with a tap, taps the target, and lets Settle finish the exchange. It
 * then checks unit sizes, ammo, experience, combat states and the Console.Instance.events log.
 * Extra units placed in the same callback set up flanking, surrender and a second target, and
 * single fields such as tankDamage or successRatePercent are changed to force suppression, a miss
 * or fatigue.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class CombatTests : World
{
	WarUnit tank, enemy;

	/// <summary>
	/// enemySize sets the target's strength before Start. The optional callback runs inside the
	/// unit-placing callback after both tanks exist, so it can add units or move the enemy, as with
	/// row = 0 further down.
	/// </summary>
	Battle Duel(float enemySize = 10, System.Action<Battle> more = null)
	{
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 2);
			enemy.unitSize = enemySize;
			if (more != null) more(bt);
		});
		b.Start();
		return b;
	}

	/// <summary>
	/// The first tap selects the attacker and the second fires on the target. Settle lets the shot
	/// and any return fire finish before the caller asserts.
	/// </summary>
	void Attack(Battle b, WarUnit attacker, WarUnit target)
	{
		b.Tap(attacker.transform.position);
		b.Tap(target.transform.position);
		b.Settle();
	}

	[Fact]
	public void ATapOnAnEnemyFiresAndTheEnemyFiresBackWithTheLogKept()
	{
		Battle b = Duel();
		b.Tap(tank.transform.position);
		// Selecting the tank marks the adjacent enemy's hex and shows the predicted result: -2.7
		// is 400 / 150 ≈ 2.67 rounded, and -2.1 is 320 / 150 ≈ 2.13.
		Assert.True(b.Map.hexagons[1, 2].isHighLighted);
		Assert.Equal("-2.7", enemy.transform.Find("AttackUI/loss").GetComponent<TextMesh>().text);
		Assert.Equal("-2.1", enemy.transform.Find("AttackUI/retaliation").GetComponent<TextMesh>().text);
		b.Tap(enemy.transform.position);
		b.Settle();

		// 40 a point of size × 10 = 400 on 150 hp a point; the return fire is 0.8 of 40 × 10.
		Assert.Equal(10 - 400 / 150f, enemy.unitSize, 3);
		Assert.Equal(10 - 320 / 150f, tank.unitSize, 3);
		// Each side has fired once, leaving both at 5 ammo.
		Assert.Equal((5, 5), (tank.ammo, enemy.ammo));
		Assert.True(tank.isDoneAttackingThisTurn);
		Assert.Equal(new[] { "Pz2 attacked T34 from 100m for 400 damage .", "<color=#960000ff>T34 retaliated Pz2 from 100m for 320 damage. </color>" }, Console.Instance.events);
	}

	[Fact]
	public void DamageEarnsExperienceAndAPromotion()
	{
		Battle b = Duel();
		Attack(b, tank, enemy);
		// Experience is 40 per point lost: 40 × 400 / 150 ≈ 106.7. The profile saves the same
		// value, and it is enough to reach level 1.
		Assert.Equal(40 * 400 / 150f, tank.xp, 2);
		Assert.Equal(tank.xp, PlayerProfile.Instance.GetSavedXP(tank.gameObject), 2);
		Assert.Equal(1, tank.Level);
		Assert.True(tank.transform.Find("UnitParamsUI/rank1").gameObject.activeSelf);
		Assert.False(tank.transform.Find("UnitParamsUI/rank2").gameObject.activeSelf);
		Transform promotion = b.Main.transform.Find("Promotion");
		Assert.True(promotion.gameObject.activeSelf);
		Assert.Contains("ability learned", promotion.GetComponent<TextMesh>().text);
		// The enemy's return fire earns it no experience.
		Assert.Equal(0, enemy.xp);
	}

	[Fact]
	public void AUnitWhoseStrengthRunsOutDiesAndTheAttackerKeepsTheInitiative()
	{
		WarUnit rifles = null;
		// A target of size 2 cannot survive the 400 damage. The rifles at (1,0) are a second
		// Russian target to attack after the first one dies.
		Battle b = Duel(2, bt =>
		{
			rifles = Battle.Unit("Rifles", WarUnit.Nation.Russian, WarUnit.UnitType.Infantry, 1, 0);
			rifles.unitSize = 2;
		});
		Attack(b, tank, enemy);
		Assert.True(enemy.isDying);
		Assert.Null(b.Map.GetWarUnitAtPos(1, 2));
		// A dying target fires nothing back, so the tank stays at 10 and may still attack this
		// turn.
		Assert.Equal(10f, tank.unitSize);
		Assert.False(tank.isDoneAttackingThisTurn);
		Host.RunSeconds(2.5f);
		// Unity's == returns true for a destroyed object, so this shows the enemy was removed
		// after its death delay.
		Assert.True(enemy == null);

		// The tank's debris is back in its pool; the infantry's death throws its own.
		b.Tap(rifles.transform.position);
		bool infantryDebris = false;
		// Waits at most 300 frames for the infantry debris, so a missing effect fails the test
		// instead of hanging it.
		for (int i = 0; i < 300 && !infantryDebris; i++)
		{
			Host.RunFrame();
			infantryDebris = GameObject.Find("DebrisInfantry(Clone)") != null;
		}
		Assert.True(infantryDebris);
		Assert.Null(GameObject.Find("DebrisTank(Clone)"));
		Host.RunSeconds(2.5f);
		Assert.True(b.Objectives.objectives[0].IsDone);
		// Against infantry the tank deals 600 damage, 4 points, which is more than the rifles'
		// size of 2.
		Assert.Equal(new[] { "Pz2 attacked T34 from 100m for 400 damage .", "Pz2 attacked Rifles from 100m for 600 damage ." }, Console.Instance.events);
	}

	[Fact]
	public void AFourthUnitAlongsideFlanksTheTargetWhichThenTakesDouble()
	{
		WarUnit mover = null;
		Battle b = Duel(10, bt =>
		{
			// With the tank at (1,1) and these two units north and south of the enemy, moving the
			// third unit into (1,3) puts a fourth German unit next to it.
			Battle.Unit("Inf1", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 0, 2);
			Battle.Unit("Inf2", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 2, 2);
			mover = Battle.Unit("Inf3", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 1, 4);
		});
		Assert.False(enemy.flanked);
		b.Tap(mover.transform.position);
		b.TapHex(1, 3);
		b.Settle();
		Assert.True(enemy.flanked);
		Attack(b, tank, enemy);
		// The flanked target takes twice the 400: 800 / 150 ≈ 5.33 points.
		Assert.Equal(10 - 800 / 150f, enemy.unitSize, 3);
		Assert.Contains("Pz2 attacked T34 from 100m for 800 damage .", Console.Instance.events);
	}

	[Fact]
	public void ALossOfMoreThanSixSuppressesAndTheTargetFallsBack()
	{
		Battle b = Duel();
		// 100 a point × 10 = 1000 damage, about 6.67 points, which is above the limit of 6. The
		// target is suppressed, does not fire back, and falls back to two hexes from the tank.
		tank.tankDamage = new[] { 100f };
		Attack(b, tank, enemy);
		Assert.True(enemy.combatState.IsEnabled(WarUnit.CombatStates.Supressed));
		Assert.False(enemy.combatState.IsEnabled(WarUnit.CombatStates.ReturnFire));
		Assert.Equal(1, Console.Instance.events.Count(e => e.StartsWith("Pz2 attacked")));
		Assert.DoesNotContain(Console.Instance.events, e => e.Contains("retaliated"));
		Assert.NotEqual((1, 2), (enemy.row, enemy.column));
		Assert.Equal(2, b.Map.ManhattanDistance(1, 1, enemy.row, enemy.column));
	}

	[Fact]
	public void ATargetOnTheTopRowFallsBackAlongItNotOffTheMap()
	{
		// Moves the enemy to (0,2) before Start. Its retreat then has to stay on row 0 and ends at
		// (0,3).
		Battle b = Duel(10, bt => enemy.row = 0);
		tank.tankDamage = new[] { 100f };
		Attack(b, tank, enemy);
		Assert.True(enemy.combatState.IsEnabled(WarUnit.CombatStates.Supressed));
		Assert.Equal((0, 3), (enemy.row, enemy.column));
	}

	[Fact]
	public void ASixthUnitAlongsideMakesTheTargetSurrender()
	{
		WarUnit mover = null;
		Battle b = Duel(10, bt =>
		{
			// These four units, plus the tank and the unit that moves to (1,3), make six German
			// units next to the enemy. That move alone makes it surrender, with no attack.
			foreach (var hex in new[] { (0, 2), (2, 2), (0, 3), (2, 3) })
				Battle.Unit("Inf" + hex.Item1 + hex.Item2, WarUnit.Nation.German, WarUnit.UnitType.Infantry, hex.Item1, hex.Item2);
			mover = Battle.Unit("Inf15", WarUnit.Nation.German, WarUnit.UnitType.Infantry, 1, 5);
		});
		Assert.False(enemy.isDying);
		b.Tap(mover.transform.position);
		b.TapHex(1, 3);
		b.Settle();
		Assert.True(enemy.isDying);
		Host.RunSeconds(2.5f);
		Assert.True(enemy == null);
	}

	[Fact]
	public void AMissAtRangeSpendsAmmoAndDealsNothing()
	{
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			// Two columns away, so the log reports the range as 200m.
			enemy = Battle.Unit("T34", WarUnit.Nation.Russian, WarUnit.UnitType.Tank, 1, 3);
		});
		b.Start();
		// A zero success rate forces a miss. The shot still costs one ammo and leaves the target
		// at 10.
		tank.successRatePercent = 0;
		Attack(b, tank, enemy);
		Assert.Equal(10f, enemy.unitSize);
		Assert.Equal(5, tank.ammo);
		Assert.Contains("<color=#960000ff>Pz2 missed. </color>", Console.Instance.events);

		// A German unit's next shot after a miss hits.
		tank.isDoneAttackingThisTurn = false;
		Attack(b, tank, enemy);
		Assert.True(enemy.unitSize < 10);
		Assert.Contains(Console.Instance.events, e => e.StartsWith("Pz2 attacked T34 from 200m"));
	}

	[Fact]
	public void AnEnemyBeyondTheRangeForItsKindIsNotMarkedAttackable()
	{
		WarUnit rifles = null;
		Battle b = new Battle(bt =>
		{
			tank = Battle.Unit("Pz2", WarUnit.Nation.German, WarUnit.UnitType.Tank, 1, 1);
			// With this one-entry infantry table, rifles two hexes away get no AttackUI, and a tap
			// on them does no damage.
			tank.infantryDamage = new[] { 60f };
			rifles = Battle.Unit("Rifles", WarUnit.Nation.Russian, WarUnit.UnitType.Infantry, 1, 3);
		});
		b.Start();
		b.Tap(tank.transform.position);
		Assert.False(rifles.transform.Find("AttackUI").gameObject.activeSelf);
		b.Tap(rifles.transform.position);
		b.Settle();
		Assert.Equal(10f, rifles.unitSize);
	}

	[Fact]
	public void AThirdRetaliationInATurnFatigues()
	{
		Battle b = Duel();
		for (int i = 0; i < 3; i++)
		{
			// The attack flag is cleared and both size fields are restored before each round, so
			// all three attacks are equal. After the third retaliation in the turn, the enemy is
			// fatigued and loses ReturnFire.
			tank.isDoneAttackingThisTurn = false;
			tank.unitSize = tank.unitSizeAux = 10;
			Attack(b, tank, enemy);
		}
		Assert.Equal(3, Console.Instance.events.Count(e => e.Contains("T34 retaliated")));
		Assert.True(enemy.combatState.IsEnabled(WarUnit.CombatStates.CombatFatigue));
		Assert.False(enemy.combatState.IsEnabled(WarUnit.CombatStates.ReturnFire));
	}
}
