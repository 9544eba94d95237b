using UnityEngine;

/// <summary>
/// The attack preview beside a unit that the selected unit can attack. SetParams gets the
/// attacker's figures and shows the strength this unit is expected to lose, and the strength the
/// attacker is expected to lose to its return fire.
/// </summary>
public class AttackUI : MonoBehaviour
{
	public float expectedLoss;
	public float expectedRetaliation;

	public void SetParams(float hp, float attack, float size, WarUnit.UnitType type, bool entrenched, float defenseMult, bool brokenArrow) {
		WarUnit target = GetComponentInParent<WarUnit>();
		// The same division as RecieveDamage: the hit is per point of the attacker's size, and
		// terrain, entrenchment and the defence multiplier divide it before Health does.
		float damage = attack * Mathf.CeilToInt(size) / HexMap.Instance.GetDefenseBonusAtHex(target.row, target.column);
		if (target.IsEntrenched) {
			damage /= 1.25f;
		}
		damage /= target.AttackModifiers.DefenseMultiplier;
		expectedLoss = Mathf.Min(target.unitSize, damage / target.Health);

		// Return fire is at 0.8 of full damage, from a unit that survives the hit. Its size counts
		// before the hit, as the game lowers it only after the unit has fired back.
		expectedRetaliation = 0;
		if (!target.cannotRetaliate && target.ammo > 0 && target.unitSize - expectedLoss > 0 && !brokenArrow) {
			int range = target.distanceFromDoer == 10000 ? 1 : target.distanceFromDoer;
			float back = type == WarUnit.UnitType.Tank ? target.DamageTank(range) : type == WarUnit.UnitType.Infantry ? target.DamageInfantry(range) : target.DamageArtilery(range);
			back = back * 0.8f * Mathf.CeilToInt(target.unitSize) / (entrenched ? 1.25f : 1f) / defenseMult;
			expectedRetaliation = Mathf.Min(size, back / hp);
		}

		TextMesh[] texts = GetComponentsInChildren<TextMesh>(true);
		if (texts.Length > 0) {
			texts[0].text = "-" + expectedLoss.ToString("0.0");
		}
		if (texts.Length > 1) {
			texts[1].text = "-" + expectedRetaliation.ToString("0.0");
		}
	}
}
