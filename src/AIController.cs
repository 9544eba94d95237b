/*
 * Drives one computer-controlled unit's choices on the hex map. DetectEnemies runs a breadth-first
 * search outward from the unit, up to detectionRange, and stops at the first visible hex with code
 * 2, 7 or 8. It then either judges whether that target can be fired on or asks MoveAtEnemy for a
 * destination. MoveAtEnemy walks greedily one hex at a time, closing to optimalRange or backing
 * away, capped by movementLeft, and leaves the end hex in moveTo. The fields target,
 * targetDistance, isTargetInRange, isRunningAway and moveTo carry results to the caller.
 * CheckEnemiesAfterMove rescans after a move and fires if it can.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{ 
    /// <summary>
    /// Destination chosen by MoveAtEnemy as grid x and y. Each call starts it at the unit's own
    /// hex, so an unchanged value means no step was possible.
    /// </summary>
    public Vector2 moveTo;
    /// <summary>
    /// Set by DetectEnemies to the first visible unit found on a code 2, 7 or 8 hex. A search that
    /// finds none leaves the earlier value in place.
    /// </summary>
    public WarUnit target;

   
    /// <summary>
    /// Breadth-first step count to the target when DetectEnemies picked it; CheckEnemiesAfterMove
    /// compares it with the weapon range.
    /// </summary>
    int targetDistance;
    /// <summary>
    /// Reset to false at the start of every search and set only when the target's hex code and
    /// Manhattan distance fall within the matching weapon range.
    /// </summary>
    public bool isTargetInRange;

    /// <summary>
    /// Search depth per hex for DetectEnemies, indexed [x, y]; any negative value means not yet
    /// reached in the current search.
    /// </summary>
    int[,] visitedHex;

    List<Vector2> possibleMovements;

    /// <summary>
    /// Read by AIPlayer; false keeps this unit out of the supply refill.
    /// </summary>
    public bool canBeReinforced = true;
    /// <summary>
    /// Deepest step count DetectEnemies looks at; the search returns once it dequeues a hex beyond
    /// this.
    /// </summary>
    public int detectionRange = 5;
    /// <summary>
    /// Gap MoveAtEnemy steers toward, and the search depth at which DetectEnemies judges a target
    /// without planning a move.
    /// </summary>
    public int optimalRange = 2;

    public int movement;
    /// <summary>
    /// Set when DetectEnemies decides to flee; AIPlayer clears it before each unit acts and reads
    /// it to pick the flee move.
    /// </summary>
    public bool isRunningAway;
    public bool debugVerbose;
    /// <summary>
    /// Breadth-first queue of hexes with their step counts, cleared at the start of every search.
    /// </summary>
    Queue<pos> pos1;
    private WarUnit thisUnit;

    /// <summary>
    /// Must run before DetectEnemies or IsMoveValid. It caches the WarUnit whose artillery flags
    /// IsMoveValid reads, and allocates the queue and visit grid the search uses.
    /// </summary>
    void Start()
    {
        thisUnit = gameObject.GetComponent<WarUnit>();
       
        possibleMovements = new List<Vector2>();
        possibleMovements.Add(new Vector2(1,-1));
        possibleMovements.Add(new Vector2(1,0));
        possibleMovements.Add(new Vector2(1,1));
        possibleMovements.Add(new Vector2(0,1));
        possibleMovements.Add(new Vector2(-1,1));
        possibleMovements.Add(new Vector2(-1,0));
        possibleMovements.Add(new Vector2(-1,-1));
        possibleMovements.Add(new Vector2(0,-1));
        pos1 = new Queue<pos>();

        visitedHex = new int[100, 100];

 

    }

    /// <summary>
    /// Writes -1000 into every cell; any negative value would do, since IsMoveValid only tests
    /// whether the value is below zero.
    /// </summary>
    void ClearVisits()
    {
        for(int i = 0; i < 100; i++)
        {
            for(int j = 0; j < 100; j++)
            {
                visitedHex[i,j] = -1000;
            }
        }
    }
    
    /// <summary>
    /// Only hexes whose HexMap validity code is 1, 4, 5 or 6 count as steps for MoveAtEnemy; every
    /// other code, including the 2, 7 and 8 that DetectEnemies treats as targets, blocks a step.
    /// </summary>
    bool ValidateMove(int currentX, int currentY)
    {
        int hexValidity = HexMap.Instance.IsValidHighlightHex(currentX, currentY);
            if(hexValidity == 1 || hexValidity == 4 || hexValidity == 5 || hexValidity == 6)
            {
                return true;
            }
            return false;
    }

    /// <summary>
    /// Logs only when debugVerbose is set, prefixed with the turn count and tied to this object so
    /// the console can select it.
    /// </summary>
    public void DebugVerbose(string toPrint)
    {
        if(debugVerbose)
            Debug.Log(ObjectivesManager.Instance.turnsPassed + " " + toPrint, gameObject);
    }

    /// <summary>
    /// Plans a greedy path from (xAI, yAI) relative to (xT, yT) and stores the end hex in moveTo;
    /// nothing moves here. distanceToTarget is the caller's gap and changes by one per step without
    /// being remeasured. Above optimalRange the unit closes in; otherwise it backs off. Candidates
    /// are tried in the order x-1, x+1, y-1, y+1, then the two diagonals for the column's parity.
    /// If none qualifies, the walk stops where it is.
    /// </summary>
    public void MoveAtEnemy(int xT, int yT, int xAI, int yAI, int distanceToTarget)
    {
        moveTo.x = xAI;
        moveTo.y = yAI;
        int currentX = xAI;
        int currentY = yAI;

        int mDist = HexMap.Instance.ManhattanDistance(xT, yT, xAI, yAI);
        int mDistAux;
        // Counts the steps taken, and the walk ends when the count reaches movementLeft. With gap
        // 5, optimalRange 2 and movementLeft 2, two steps are taken (gap 4, then 3) before the
        // check at safeBreak 2 returns. With movementLeft 4, the gap reaches 2 after three steps
        // and the loop ends normally. A movementLeft of zero or less returns before any step.
        int safeBreak = -1;
        if(distanceToTarget > optimalRange)
        {
            DebugVerbose("Moving TO " + target.name);
            while(distanceToTarget != optimalRange)
            {

                safeBreak++;
                if(safeBreak >= gameObject.GetComponent<WarUnit>().movementLeft)
                {
                    moveTo.x = currentX;
                    moveTo.y = currentY;
                    return;
                }

                // A candidate is taken only if it is strictly closer than the current hex, so the
                // approach never steps sideways or back.
                mDistAux = HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY);
                
                if(ValidateMove(currentX - 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY) < mDistAux)
                {
                    currentX -= 1;
                    distanceToTarget--;
                }

                else if(ValidateMove(currentX + 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY) < mDistAux)
                {
                    currentX += 1;
                    distanceToTarget--;
                }

                else if(ValidateMove(currentX, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY - 1) < mDistAux)
                {
                    currentY -= 1;
                    distanceToTarget--;
                }

                else if(ValidateMove(currentX, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY + 1) < mDistAux)
                {
                    currentY += 1;
                    distanceToTarget--;
                }

                else
                {
                    // On even columns the extra neighbours lie at y-1, on odd columns at y+1. This
                    // must match the neighbour order in DetectEnemies.
                    if(currentX % 2 == 0)
                    {
                        if(ValidateMove(currentX - 1, currentY -1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY - 1) < mDistAux)
                        {
                            currentY -= 1;
                            currentX -= 1;
                            distanceToTarget--;
                            continue;
                        }
                        else if(ValidateMove(currentX + 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY - 1) < mDistAux) 
                        {
                            currentY -= 1;
                            currentX += 1;
                            distanceToTarget--;
                            continue;
                        }
                    }
                    else
                    {
                        if(ValidateMove(currentX - 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY + 1) < mDistAux)
                        {
                            currentY += 1;
                            currentX -= 1;
                            distanceToTarget--;
                            continue;
                        }

                        else if(ValidateMove(currentX + 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY + 1) < mDistAux)
                        {
                            currentY += 1;
                            currentX += 1;
                            distanceToTarget--;
                            continue;
                        }
                    }
                    
                    // No neighbour is closer, so stop on the current hex even though optimalRange
                    // has not been reached.
                    moveTo.x = currentX;
                    moveTo.y = currentY;
                    break;
                }              
            }
        }
        else
        {
            // Fleeing branch, also taken when distanceToTarget equals optimalRange; in that case
            // the loop never runs and moveTo stays on the unit's hex. Callers pass -3 to flee.
            // With optimalRange 2 that allows up to five steps (-3 up to 2), or fewer when
            // movementLeft is smaller; for example movementLeft 3 gives three steps.
            DebugVerbose("Moving FROM " + target.name);
            while(distanceToTarget != optimalRange)
            {

                safeBreak++;
                // The same cut as above: at most movementLeft steps.
                if(safeBreak >= gameObject.GetComponent<WarUnit>().movementLeft)
                {
                    moveTo.x = currentX;
                    moveTo.y = currentY;
                    return;
                }

                // Each flee step must strictly increase the Manhattan distance from the target.
                mDistAux = HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY);
             
                if(ValidateMove(currentX - 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY) > mDistAux)
                {
                    currentX -= 1;
                    distanceToTarget++;
                }

                else if(ValidateMove(currentX + 1, currentY) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY) > mDistAux)
                {
                    currentX += 1;
                    distanceToTarget++;
                }

                else if(ValidateMove(currentX, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY - 1) > mDistAux)
                {
                    currentY -= 1;
                    distanceToTarget++;
                }

                else if(ValidateMove(currentX, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX, currentY + 1) > mDistAux)
                {
                    currentY += 1;
                    distanceToTarget++;
                }

                else
                {
                    if(currentX % 2 == 0)
                    {
                           if(ValidateMove(currentX - 1, currentY -1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY - 1) > mDistAux)
                        {
                            currentY -= 1;
                            currentX -= 1;
                            distanceToTarget++;
                            continue;
                        }
                        else if(ValidateMove(currentX + 1, currentY - 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY - 1) > mDistAux) 
                        {
                            currentY -= 1;
                            currentX += 1;
                            distanceToTarget++;
                            continue;
                        }
                    }
                    else
                    {
                        if(ValidateMove(currentX - 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX - 1, currentY + 1) > mDistAux)
                        {
                            currentY += 1;
                            currentX -= 1;
                            distanceToTarget++;
                            continue;
                        }

                        else if(ValidateMove(currentX + 1, currentY + 1) && HexMap.Instance.ManhattanDistance(xT, yT, currentX + 1, currentY + 1) > mDistAux)
                        {
                            currentY += 1;
                            currentX += 1;
                            distanceToTarget++;
                            continue;
                        }
                    }
                   
                    // Boxed in: no neighbour lies farther away, so the flight stops here.
                    moveTo.x = currentX;
                    moveTo.y = currentY;
                    break;
                }  
            }
        }



        // Reached when a loop ends at optimalRange or never runs; the early returns write moveTo
        // themselves.
        moveTo.x = currentX;
        moveTo.y = currentY;
        
    }


    /// <summary>
    /// Rescans from the unit's recorded row and column with shootOnSight true, so DetectEnemies
    /// skips the approach move, then fires if the target lies within range. Returns true only when
    /// HexMap.Action succeeded. The unit is marked idle whenever the target was in range, whether
    /// or not it fired.
    /// </summary>
    public bool CheckEnemiesAfterMove()
    {
        // DetectEnemies keeps an earlier target when it finds none, and this rescan acts only
        // on what it finds.
        target = null;
        DetectEnemies(gameObject.GetComponent<WarUnit>().row,
        gameObject.GetComponent<WarUnit>().column, true);

        if(target == null)
            return false;
       
        // The range is chosen by the target's type: tank, infantry, and any other type uses the
        // artillery range.
        int maximumDamage;
           if(target.unitType == WarUnit.UnitType.Tank)
        {
            maximumDamage = gameObject.GetComponent<WarUnit>().DamageRangeTank;
        }
        else if(target.unitType == WarUnit.UnitType.Infantry)
        {
            maximumDamage = gameObject.GetComponent<WarUnit>().DamageRangeInfantry; 
        }
        else
        {
            maximumDamage = gameObject.GetComponent<WarUnit>().DamageRangeArtilery; 
        }
    
        if(target != null && targetDistance <= maximumDamage)
        {
            target.distanceFromDoer = targetDistance;
            WarUnit us = gameObject.GetComponent<WarUnit>();
            us.IsIdle = true;
            float damage;
            int distance = targetDistance;
            if(us.unitType == WarUnit.UnitType.Artilery)
            {
                damage = target.DamageArtilery(distance);
            }
            else if(us.unitType == WarUnit.UnitType.Tank)
            {
                damage = target.DamageTank(distance);
            }
            else
            {
                damage = target.DamageInfantry(distance);
            }
            
            // Computes the target's damage figure for this unit's type at that distance, times the
            // target's size rounded up, divided by the defense bonus of this unit's hex. For
            // example, damage 3 and size 2.4 (rounded to 3) with bonus 1.5 gives 6. Against health
            // 2 and size 2.5 (total 5) that is larger, so the unit entrenches instead of firing.
            float damageTarget = damage * Mathf.CeilToInt(target.unitSize)/ HexMap.Instance.GetDefenseBonusAtHex(us.row, us.column);
                            if(damageTarget > us.health * us.unitSize)
                {
                    if(HexMap.Instance.GetDefenseBonusAtHex(us.row, us.column) > 1.0f)
                    {
                        us.TriggerAbility(WarUnit.SpecialAbilities.Entrench);
                    }
                }

                else if(HexMap.Instance.GetLOS(us.row, us.column, target.row, target.column, us.isSPG) > 0 || us.isMobileArtilery || us.unitType == WarUnit.UnitType.Artilery)
                {
                    // Fires only with line of sight, or without it for artillery and mobile
                    // artillery; a refused Action falls through to false.
                    if(HexMap.Instance.Action(gameObject.GetComponent<WarUnit>(), target))
                    {
                        CameraScript.Instance.FocusOn(gameObject.transform.position, false);
                        HexMap.Instance.CheckoutEventToActionID();
                        return true;
                    }
                }
        }
        

        return false;       
    }

    /// <summary>
    /// Searches breadth-first from (x, y), one ring of step counts at a time, for the nearest hex
    /// coded 2, 7 or 8 holding a non-camouflaged unit. At optimalRange, or always when shootOnSight
    /// is set, it only decides isTargetInRange; otherwise it plans an approach with MoveAtEnemy. It
    /// then checks whether the fight would overwhelm this unit, and if so entrenches or plans a
    /// flight.
    /// </summary>
    public void DetectEnemies(int x, int y, bool shootOnSight)
    {

        isTargetInRange = false;


        pos1.Clear();
        ClearVisits();
        pos1.Enqueue(new pos(x, y, 0));
        // The start hex gets depth 0, so it is never enqueued again.
        visitedHex[x, y] = 0;

        while(pos1.Count >0)
        {
            pos p = pos1.Dequeue();
            // Depths leave the queue in nondecreasing order, so the first hex beyond
            // detectionRange means every nearer hex has already been examined.
            if(p.length > detectionRange)
            {
                return;
            }
            int hexValidity;
            int rangeTank;

            hexValidity = HexMap.Instance.IsValidHighlightHex(p.x, p.y);
            // rangeTank limits how far the search passes through code-0 hexes; see the check after
            // the target test.
            rangeTank = gameObject.GetComponent<WarUnit>().DamageRangeTank;



            if(hexValidity == 2 || hexValidity == 7 || hexValidity == 8)
            {

                // A camouflaged unit is not picked; its hex is expanded like any other, so the
                // search looks past it.
                if(!HexMap.Instance.GetWarUnitAtPos(p.x, p.y).IsCamouflaged)
                {
                    target = HexMap.Instance.GetWarUnitAtPos(p.x, p.y);
                    targetDistance = p.length;

                    if(p.length == optimalRange || shootOnSight)
                    {

                        // The range is measured by ManhattanDistance from the search start rather
                        // than by step count. Code 2 is checked against the infantry range, 7
                        // against the tank range and 8 against the artillery range.
                        if(hexValidity == 2 && HexMap.Instance.ManhattanDistance(x, y, target.row, target.column) <= gameObject.GetComponent<WarUnit>().DamageRangeInfantry)
                        {
                            isTargetInRange = true;
                        
                        }
                        if( hexValidity == 7 && HexMap.Instance.ManhattanDistance(x, y, target.row, target.column) <= gameObject.GetComponent<WarUnit>().DamageRangeTank)
                        {
                            isTargetInRange = true;
                            
                        }   
                        if( hexValidity == 8 && HexMap.Instance.ManhattanDistance(x, y, target.row, target.column) <= gameObject.GetComponent<WarUnit>().DamageRangeArtilery)
                        {
                            isTargetInRange = true;
                            
                        }   

                        target.distanceFromDoer = p.length;

                        if(isTargetInRange)
                        {
                            DebugVerbose("Valid: " + hexValidity +". My range: " + gameObject.GetComponent<WarUnit>().DamageRangeInfantry + " . Their distance: " + HexMap.Instance.ManhattanDistance(x, y, target.row, target.column));
                            DebugVerbose("Target in range acquired " + target.name);
                        }
                        else
                        {
                            DebugVerbose("Target NOT in range acquired " + target.name);
                        }
                        
                    
                    }
                    else
                    {

                        // Not at optimalRange and not shooting on sight: plan an approach from the
                        // unit's recorded row and column.
                        int xT = target.row;
                        int yT = target.column;
                        int xAI = gameObject.GetComponent<WarUnit>().row;
                        int yAI = gameObject.GetComponent<WarUnit>().column;
                        isTargetInRange = false;
                        MoveAtEnemy(xT, yT, xAI, yAI, p.length);
                        // If no step was possible, keep searching for another target; target stays
                        // set to this unit in the meantime.
                        if((int)moveTo.x == xAI && (int)moveTo.y == yAI)
                        {
                            continue;
                        }

                      
                    }

                    // Same estimate as in CheckEnemiesAfterMove, but using search depth as the
                    // distance.
                    float damage;
                    int distance = p.length;
                    WarUnit super = gameObject.GetComponent<WarUnit>();
                    if(super.unitType == WarUnit.UnitType.Artilery)
                    {
                        damage = target.DamageArtilery(distance);
                    }
                    else if(super.unitType == WarUnit.UnitType.Tank)
                    {
                        damage = target.DamageTank(distance);
                    }
                    else
                    {
                        damage = target.DamageInfantry(distance);
                    }
                    float damageTarget = damage * Mathf.CeilToInt(target.unitSize)/ HexMap.Instance.GetDefenseBonusAtHex(super.row, super.column);
                    // When the estimate exceeds this unit's health times size, the unit entrenches
                    // if its hex gives a defense bonus above 1, and otherwise flees.
                    if(damageTarget > super.health * super.unitSize)
                    {
                        int xT = target.row;
                        int yT = target.column;
                        int xAI = gameObject.GetComponent<WarUnit>().row;
                        int yAI = gameObject.GetComponent<WarUnit>().column;
                    
                        if(HexMap.Instance.GetDefenseBonusAtHex(super.row, super.column) > 1.0f)
                        {
                            DebugVerbose("I will die from fighting " + target.name + ", better entrench");
                            super.TriggerAbility(WarUnit.SpecialAbilities.Entrench);
                        }
                        else
                        {
                            DebugVerbose("I will die from fighting " + target.name + ", better RUN");
                            isRunningAway = true;
                            // -3 forces the fleeing branch of MoveAtEnemy, replacing the move
                            // just planned.
                            MoveAtEnemy(xT, yT, xAI, yAI, -3);
                        }
                        // Either way, the target is no longer treated as attackable.
                        isTargetInRange = false;
                    }


                    // The search ends after the first target that is judged or moved toward.
                    return;
                }
            }
            
            // Beyond DamageRangeTank steps, a code-0 hex is a dead end: the search does not expand
            // from it.
            if(hexValidity == 0)
            {
                if(p.length > rangeTank)
                {
                    continue;
                }
            }



            // Each neighbour is marked with its depth when enqueued rather than when dequeued, so
            // no hex enters the queue twice.
            if(IsMoveValid(p.x - 1, p.y))
            {
                visitedHex[p.x - 1, p.y] = p.length + 1;
                pos1.Enqueue(new pos(p.x - 1, p.y, p.length + 1));
            }
            if(IsMoveValid(p.x + 1, p.y))
            {
                visitedHex[p.x + 1, p.y] = p.length + 1;
                pos1.Enqueue(new pos(p.x + 1, p.y, p.length + 1));
            }
            if(IsMoveValid(p.x,  p.y - 1))
            {
                visitedHex[p.x, p.y -1] = p.length + 1;
                pos1.Enqueue(new pos(p.x, p.y - 1 , p.length + 1));
            }
            if(IsMoveValid(p.x,  p.y + 1))
            {
                visitedHex[p.x, p.y + 1] = p.length + 1;
                pos1.Enqueue(new pos(p.x, p.y + 1, p.length + 1));
            }
            // Same parity rule as in MoveAtEnemy: even x adds the y-1 diagonals, odd x adds the
            // y+1 diagonals.
            if(p.x %2 == 0)
            {
                if(IsMoveValid(p.x - 1,  p.y - 1))
                {
                    visitedHex[p.x - 1, p.y - 1] = p.length + 1;
                    pos1.Enqueue(new pos(p.x - 1,  p.y - 1, p.length + 1));
                }
                
                if(IsMoveValid(p.x + 1,  p.y - 1))
                {
                    visitedHex[p.x + 1, p.y - 1] = p.length + 1;
                    pos1.Enqueue(new pos(p.x + 1, p.y - 1, p.length + 1));
                }   
            }
            else
            {
                if(IsMoveValid(p.x - 1,  p.y + 1))
                {
                    visitedHex[p.x - 1, p.y + 1] = p.length + 1;
                    pos1.Enqueue(new pos(p.x - 1,  p.y + 1, p.length + 1));
                }
                
                if(IsMoveValid(p.x + 1,  p.y + 1))
                {
                    visitedHex[p.x + 1, p.y +1] = p.length + 1;
                    pos1.Enqueue(new pos(p.x + 1,  p.y + 1, p.length + 1));
                }
            }
        }
    }


    /// <summary>
    /// A hex can be enqueued only if it lies inside HexMap's rows-by-columns grid and is not yet
    /// visited in this search. A hex of the type tested below is also refused unless this unit is
    /// artillery or mobile artillery.
    /// </summary>
    bool IsMoveValid(int x, int y)
    {
        if(x < 0 || y < 0 || x >= HexMap.Instance.rows || y >= HexMap.Instance.columns)
            return false;

        if(HexMap.Instance.hexagons[x, y].hexType == HexMap.HexType.BlackFuckingHole)
        {
            if(!thisUnit.isMobileArtilery && thisUnit.unitType != WarUnit.UnitType.Artilery)
                return false;
        }

        if (visitedHex[x,y] < 0)
            return true;
        else
            return false;
    }
    

    public enum Behaviour
    {
        Defensive,
        Agressive
    }

    /// <summary>
    /// A search entry: grid x, grid y, and the number of steps from the start hex.
    /// </summary>
    struct pos
    {
        public int x;
        public int y;
        public int length;
        public pos(int a,int b,int c)
        {
            x = a;
            y = b;
            length = c;
        }
    };
}
