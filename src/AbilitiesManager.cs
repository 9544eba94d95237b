/*
 * Holds an inspector-edited table of Ability entries, each tagged with a WarUnit.SpecialAbilities
 * value and carrying ranges, multipliers and attack flags. The table is reached through a lazily
 * created singleton.
 */
using UnityEngine;

public class AbilitiesManager : MonoBehaviour
{

    static AbilitiesManager _instance;
    public  static AbilitiesManager Instance
    {
        get 
        {
            // Creates a new GameObject with this component when none is registered.
            return _instance ?? (_instance = (new GameObject("AbilitiesManager")).AddComponent<AbilitiesManager>());
        }
    }

    private void Awake() 
    {
        // Unlike AIPlayer, each new instance replaces the registered one.
        _instance = this;    
    }

    /// <summary>
    /// Serializable so that Unity can show and edit entries of the abilities array.
    /// </summary>
    [System.Serializable]
    public class Ability
    {
        public WarUnit.SpecialAbilities AbilityName;
        public int RangeTank;
        public int RangeInfantry;
        public float DamageMultiplierTank;
        public float DamageMultiplierInfantry;
        public int AmmoMultiplier;
        public float DefenseMultiplier;
        public float SuccessRate;
        public int MovementBonus;

        public bool isSniperAttack;
        public bool isATGrenadeAttack;
        public bool isAPCRAttack;

        public bool MultiplierPersistent;

        public bool canRunAndGun;
        public bool isSpecialAbility;
        public bool isBarrageAttack;
        public bool isSuppressiveAttack;
        public bool isIncendiaryAttack;
        public bool isChargeAttack;
        
    }

    public Ability[] abilities;
}
