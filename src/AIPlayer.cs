/*
 * Runs the computer side's turn one unit at a time. IsNowActive resets the per-turn state and
 * handles the first unit. Each frame, Update moves to the next unit once the current one is gone
 * or idle, and ends the turn after the last. ProcessUnit either grants the turn's single supply
 * refill or has the unit's AIController search for a target, then attacks, entrenches, flees or
 * moves through HexMap. The side also reports when all its units are dying and exposes units for
 * map highlighting.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIPlayer : Player
{

    static AIPlayer instance;

    /// <summary>
    /// Returns the registered instance, creating one on a new GameObject when none is registered.
    /// </summary>
    public static AIPlayer Instance
    {
        get
        {
            if(instance == null)
            {
                instance = (new GameObject("PlayerAI")).AddComponent<AIPlayer>();
            }
           
            return instance;
        }
    }
    /// <summary>
    /// Controller of the unit being processed; reassigned for each unit.
    /// </summary>
    AIController controller;
    /// <summary>
    /// Index in unitsUnderControl of the unit being processed; reset to 0 at the start of each
    /// turn.
    /// </summary>
    int unitsIndex;

    public void OnApplicationQuit() 
    {
    }
   

    /// <summary>
    /// Limits the supply refill to one unit per turn; cleared in IsNowActive.
    /// </summary>
    bool usedSupplyThisTurn;


    int noOfDeadRussians;

	 /// <summary>
	 /// Keeps the first instance registered; a later one does not replace it.
	 /// </summary>
	 void Awake() 
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Unregisters only the registered instance, so destroying a duplicate leaves the singleton in
    /// place.
    /// </summary>
    void OnDestroy()
    {
        if(instance == this)
            instance = null;
    }

    void Start () 
    {

         base.Start();
    }

    /// <summary>
    /// Handles the unit at unitsIndex. The early returns leave the unit as it is, and Update
    /// advances only once the unit is null or IsIdle. Whatever ends a unit's action must therefore
    /// set IsIdle.
    /// </summary>
    void ProcessUnit()
    {

        // Update calls this even right after EndTurn on the last unit; this check makes that call
        // do nothing.
        if(!Active)
            return;
        if(unitsIndex > unitsUnderControl.Count)
        {
            return;
        }
        if(unitsUnderControl.Count < 1)
        {
            return;
        }
        if(unitsUnderControl[unitsIndex] == null)
        {
            return;
        }

        if(!unitsUnderControl[unitsIndex].gameObject.activeSelf)
           return;
         if(!unitsUnderControl[unitsIndex].combatState.IsEnabled(WarUnit.CombatStates.ReturnFire))
           return;
        if(unitsUnderControl[unitsIndex] != null && nation == unitsUnderControl[unitsIndex].nationType)
        {
            // Supply refill: only on even turn counts, at most once per turn, for a living unit
            // below both its maximum size and 5 whose controller allows reinforcement, outside the
            // tutorial level. For example, on turn 4 the first such unit, at size 3 of 6, is
            // restored to 6 with full fuel and ammo. It then spends its turn: no attack,
            // movementLeft set to -3, and marked idle.
            if(!usedSupplyThisTurn && ObjectivesManager.Instance.turnsPassed % 2 == 0 && !unitsUnderControl[unitsIndex].isDying
                &&  unitsUnderControl[unitsIndex].unitSize < unitsUnderControl[unitsIndex].maxUnitSize
                && unitsUnderControl[unitsIndex].unitSize < 5
                && unitsUnderControl[unitsIndex].GetComponent<AIController>().canBeReinforced
                && Application.loadedLevelName != "tutorial")
    
            {
                unitsUnderControl[unitsIndex].fuel = unitsUnderControl[unitsIndex].maxFuel;
                unitsUnderControl[unitsIndex].ammo = unitsUnderControl[unitsIndex].maxAmmo;
                unitsUnderControl[unitsIndex].unitSize = (unitsUnderControl[unitsIndex].maxUnitSize);
                unitsUnderControl[unitsIndex].unitSizeAux = (unitsUnderControl[unitsIndex].unitSize);
                unitsUnderControl[unitsIndex].isDoneAttackingThisTurn = true;
                // A negative movementLeft makes any MoveAtEnemy call for this unit return at once,
                // since its step cap is already reached.
                unitsUnderControl[unitsIndex].movementLeft = -3;
                // Removes the damage smoke child, if there is one.
                if(unitsUnderControl[unitsIndex].transform.Find("SmokeHurt") != null)
                {
                    Destroy(unitsUnderControl[unitsIndex].transform.Find("SmokeHurt").gameObject);
                }
                ScrollTextManager.Instance.ShowText(unitsUnderControl[unitsIndex].transform.position, "Supplies added!");
                Instantiate(Resources.Load("Effects/Parachute_diamond"), unitsUnderControl[unitsIndex].transform.position, Quaternion.identity);
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
                usedSupplyThisTurn = true;
                unitsUnderControl[unitsIndex].IsIdle = true;
                
            }

            else
            {
                // A unit on a city hex entrenches before doing anything else.
                if(!unitsUnderControl[unitsIndex].IsEntrenched)
                {
                    if(HexMap.Instance.IsCityHex(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column))
                    {
                        unitsUnderControl[unitsIndex].TriggerAbility(WarUnit.SpecialAbilities.Entrench);
                        
                    }
                }
                unitsUnderControl[unitsIndex].SelectUnit(true);

                


                

                if(HexMap.Instance.IsValidHighlightHex(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column) == 0)
                {
                    return;
                }
                HexMap.Instance.SetUnit(unitsUnderControl[unitsIndex]);
          
                // A unit without an AIController is simply marked idle so the turn can move on.
                controller = unitsUnderControl[unitsIndex].GetComponent<AIController>();
                if(controller == null)
                {
                    unitsUnderControl[unitsIndex].IsIdle = true;
                    return;
                }
                // Cleared so that only this call's DetectEnemies can set it.
                controller.isRunningAway = false;

                // A unit that cannot move or is entrenched only judges targets; others may have an
                // approach planned during the search.
                if(unitsUnderControl[unitsIndex].movementLeft <= 0 || unitsUnderControl[unitsIndex].IsEntrenched)
                {
                    controller.DetectEnemies(unitsUnderControl[unitsIndex].row, 
                    unitsUnderControl[unitsIndex].column, true);
                }

                else
               {
                    controller.DetectEnemies(unitsUnderControl[unitsIndex].row, 
                    unitsUnderControl[unitsIndex].column, false);
                }
               
                    if(controller.target != null)
                    {
                        //If we are attacking artilery or the target is in line of sight, shoot at enemy
                        if(controller.isTargetInRange && (unitsUnderControl[unitsIndex].unitType == WarUnit.UnitType.Artilery
                            || unitsUnderControl[unitsIndex].isMobileArtilery || HexMap.Instance.GetLOS(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, controller.target.row, controller.target.column, unitsUnderControl[unitsIndex].isSPG) > 0))
                        {
                            controller.DebugVerbose("Doing something about: " + controller.target.name);
                            float damage;
                            // Same damage estimate as in AIController, but the distance here is
                            // the Manhattan distance from the unit's hex rather than the search
                            // depth.
                            int distance = HexMap.Instance.ManhattanDistance(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, controller.target.row, controller.target.column);
                            if(unitsUnderControl[unitsIndex].unitType == WarUnit.UnitType.Artilery)
                            {
                                damage = controller.target.DamageArtilery(distance);
                            }
                            else if(unitsUnderControl[unitsIndex].unitType == WarUnit.UnitType.Tank)
                            {
                                damage = controller.target.DamageTank(distance);
                            }
                            else
                            {
                                damage = controller.target.DamageInfantry(distance);
                            }
                            float damageTarget = damage * Mathf.CeilToInt(controller.target.unitSize) / HexMap.Instance.GetDefenseBonusAtHex(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column);
                            // When overwhelmed, the unit entrenches if the hex gives a defense
                            // bonus above 1, and otherwise flees unless it is already entrenched.
                            // An entrenched unit on a hex without a bonus does nothing.
                            if(damageTarget > unitsUnderControl[unitsIndex].health * unitsUnderControl[unitsIndex].unitSize)
                            {
                                if(HexMap.Instance.GetDefenseBonusAtHex(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column) > 1.0f)
                                {
                                    unitsUnderControl[unitsIndex].TriggerAbility(WarUnit.SpecialAbilities.Entrench);
                                }
                                else if(!unitsUnderControl[unitsIndex].IsEntrenched)
                                {
                                    controller.DebugVerbose("Running away from: " + controller.target.name);
                                    controller.isRunningAway = true;
                                    // Passing -3 selects the flee branch; the resulting moveTo is
                                    // handed to HexMap.MoveTo.
                                    controller.MoveAtEnemy(controller.target.row, controller.target.column, unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, -3);
                                    HexMap.Instance.MoveTo((int)controller.moveTo.x, (int)controller.moveTo.y, true);
                                }
                                
                                
                                
                            }
                            else if(HexMap.Instance.Action(unitsUnderControl[unitsIndex], controller.target))
                            {
                                controller.DebugVerbose("Successfuly attacked: " + controller.target.name);
                                CameraScript.Instance.FocusOn(unitsUnderControl[unitsIndex].transform.position, false); 
                            }

                            else
                            {
                                controller.DebugVerbose("Something awful happened!");
                            }

                        }

                        else
                        {
                            // Out of range or without line of sight: unless entrenched, the unit
                            // moves toward the target or flees, measured from its own hex.
                            if(!unitsUnderControl[unitsIndex].IsEntrenched)
                            {
                                if(controller.target)
                                {
                                    int distance = HexMap.Instance.ManhattanDistance(unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, controller.target.row, controller.target.column);
                                    // isRunningAway may have been set by DetectEnemies in this
                                    // same call.
                                    if(controller.isRunningAway)
                                    {
                                        controller.MoveAtEnemy(controller.target.row, controller.target.column, unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, -3);
                                    }
                                    else
                                    {
                                        controller.MoveAtEnemy(controller.target.row, controller.target.column, unitsUnderControl[unitsIndex].row, unitsUnderControl[unitsIndex].column, distance);
                                    }
                                }
                                controller.DebugVerbose("Moving to: " + controller.moveTo);
                                // When MoveAtEnemy found no step, moveTo is the unit's own hex.
                                HexMap.Instance.MoveTo((int)controller.moveTo.x, (int)controller.moveTo.y, true); 
                            }
                            
                        }                   
                    }
                    
               
            }
        }
    }

    /// <summary>
    /// Clears the selection before handing the turn to HexMap; with Active false, Update and
    /// ProcessUnit stop acting.
    /// </summary>
    void EndTurn()
    {
        HexMap.Instance.selectedUnit = null;                
        Active = false;
        HexMap.Instance.EndTurn("");
    }

	/// <summary>
	/// Each frame while active: once the current unit is null or idle, advance the index and
	/// process the next unit, ending the turn after the last. With no units at all, the turn ends
	/// at once.
	/// </summary>
	void Update () 
    {


        if(Active)
        {
            if(unitsUnderControl.Count > 0)
            {
                // With three units, after the unit at index 2 goes idle the index becomes 3, which
                // equals Count. EndTurn runs, and the following ProcessUnit returns at its Active
                // check.
                if(unitsUnderControl[unitsIndex] == null || unitsUnderControl[unitsIndex].IsIdle)
                {
                    unitsIndex++;
                    if(unitsIndex == unitsUnderControl.Count)
                    {
                          EndTurn();
                    }
                    ProcessUnit();
                    
                    
                }
                else if(unitsIndex == unitsUnderControl.Count )
                {
                    EndTurn();
                }
            }
            else
            {
                EndTurn();
            }
         }

	}

    /// <summary>
    /// Can be run from the inspector context menu. Counts a death and tells ObjectivesManager when
    /// every non-null unit is dying; null entries are skipped, so a list holding only nulls also
    /// counts as all dead.
    /// </summary>
    [ContextMenu("Check for dead people")]
    public void RussianDied()
    {
        noOfDeadRussians++;
        bool wereTheyAllFuckingKilledByTheKommie = true;
        for(int i = 0; i < unitsUnderControl.Count; i++)
        {
            
            if(unitsUnderControl[i] != null)
            {
                if(unitsUnderControl[i].isDying == false)
                {
                    wereTheyAllFuckingKilledByTheKommie = false;
                }
            }
            
        }
        if(wereTheyAllFuckingKilledByTheKommie)
        {
            ObjectivesManager.Instance.AllEnemiesDead();
        }
    }

    /// <summary>
    /// This side's living anti-aircraft units, which roll against planes flying past.
    /// </summary>
    public List<WarUnit> GetAAGunsLocations()
    {
        return unitsUnderControl.FindAll(u => u != null && !u.isDying && u.isAntiAerial);
    }

    /// <summary>
    /// Marks the hexes this side's anti-aircraft units cover.
    /// </summary>
    public void ShowAntiAerialCoverage(bool select)
    {
        foreach(WarUnit unit in GetAAGunsLocations())
        {
            unit.HighlightCoverage(select);
        }
    }

    /// <summary>
    /// Marks the hexes of this side's units that an air strike can be sent at.
    /// </summary>
    public void ShowUnitsAttackableByFighter(bool select)
    {
        foreach(WarUnit unit in unitsUnderControl)
        {
            if(unit != null && !unit.isDying)
            {
                // For each living unit's hex, selecting passes highlight code 4 and clearing
                // passes 3.
                HexMap.Instance.HighlightHex(select ? 4 : 3, unit.row, unit.column);
                unit.ShowBombardByPlane(select);
            }
        }
    }

    /// <summary>
    /// Called when this side's turn starts. Resets the per-turn state and processes unit 0
    /// directly, since Update only advances after the current unit goes idle.
    /// </summary>
    public override void IsNowActive()
    {

        usedSupplyThisTurn = false;
        CameraScript.Instance.ShowPlayerTurn(1);
        unitsIndex = 0;
 
        ProcessUnit();
    }

}
