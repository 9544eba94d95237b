using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarUnit : MonoBehaviour
{
	/// <summary>
	/// Chooses between the two sides in many places: idle frame 2 or 5, the facing-frame tables in
	/// Moving, whether XP is saved to PlayerProfile, log colours, the preference overrides in
	/// RecieveDamage and which count NotifyUnitNear compares for flanking and surrender.
	/// </summary>
	public Nation nationType = Nation.German;
	/// <summary>
	/// How attackers see this unit: CanAttack and CalcDamage pick the tank, infantry or artillery
	/// range and damage table by the target's unitType. Tanks and artillery also spend fuel per hex
	/// and crush barbed wire when they move.
	/// </summary>
	public UnitType unitType = UnitType.Infantry;
	/// <summary>
	/// When set, HighlightCoverage draws this unit's reach; when clear that method returns at once.
	/// </summary>
	public bool isAntiAerial;
	public bool isBuilding;
	/// <summary>
	/// Passed to HexMap.GetLOS on each line-of-sight test this unit makes.
	/// </summary>
	public bool isSPG;
	/// <summary>
	/// Treated like artillery for line of sight: such a unit may fire without sight, its indirect
	/// shots are not halved in Attack, and HighLightAttack does not send them to the preview as
	/// broken-arrow attacks.
	/// </summary>
	public bool isMobileArtilery;
    public bool isBridge;
	/// <summary>
	/// One muzzle point per facing frame 0 to 11, filled in Start from the children FirePoint0 to
	/// FirePoint11; ShowEffect indexes it with the current sprite's name parsed as a number, so
	/// firing expects a numbered frame to be showing.
	/// </summary>
	private Transform[] firepoint = new Transform[12];
    /// <summary>
    /// Set by SetOwnership; Moving gives captured cities, stations and depots to it, and SelectUnit
    /// compares it with AIPlayer.Instance.
    /// </summary>
    private Player owningPlayer;
	/// <summary>
	/// Hexes per turn on foot; ResetTurn refills movementLeft from it through MovementRange unless
	/// the unit stands on a hedgehog, swamp or forest hex, where it gets 1.
	/// </summary>
	public int movementRange = 1;
	/// <summary>
	/// Hexes still allowed this turn before MovementBonus is added by MovementLeft. Many actions
	/// set it to -3 to end movement: with no bonus the unit has no moves, and a bonus of 3 or less
	/// still leaves MovementLeft at or below zero.
	/// </summary>
	public int movementLeft;
	/// <summary>
	/// Range used in place of movementRange while isTransport is on.
	/// </summary>
	public int movementRangeAsTruck = 5;

    /// <summary>
    /// Button panel on the Interface child; Start hides it, SelectUnit shows it while the unit is
    /// selected, and SetAbility on it enables or greys the two ability buttons.
    /// </summary>
    [HideInInspector]
    public UnitInterface interfaceUnit;
    /// <summary>
    /// The unit's tk2d sprite, reassigned in Start. Facings are frames whose names are numbers,
    /// which RotateTowardsTarget and ShowEffect read back, so those methods expect a numbered frame
    /// rather than cammo or dead to be showing.
    /// </summary>
    public tk2dSprite sprite;
    /// <summary>
    /// When set and not in truck form, Moving draws separate walking frames (12 to 23 when
    /// offsetMovementSprite is 0) in place of the 0 to 11 facing frames.
    /// </summary>
    public bool usesExtraFrames = false;
	/// <summary>
	/// Scales per-step travel in Moving; Awake sets it to 300 for either side, replacing the
	/// inspector value.
	/// </summary>
	public float movementSpeed = 200f;
	/// <summary>
	/// Shifts every shooting facing chosen in RotateTowardsTarget, modulo 12: with 3, a target
	/// straight to the right turns the unit to frame 3 instead of 0.
	/// </summary>
	public int offsetShootSprite = 0;
	/// <summary>
	/// Added to the facing band in Moving before wrapping: with 2, a move straight along +x shows
	/// frame 2 instead of 0.
	/// </summary>
	public int offsetMovementSprite = 0;

	/// <summary>
	/// Set in Awake from the Entrench child and shown only while isEntrenched is true; MoveTo,
	/// TriggerAbility and SuppressedFallback refresh it when entrenchment changes.
	/// </summary>
	tk2dSprite entrenchIcon;
    GameObject oka;
	/// <summary>
	/// Preview panel shown on this unit when it is a possible target; ShowAttackable toggles it and
	/// fills it through AttackUI.SetParams.
	/// </summary>
	GameObject attackUI;
    /// <summary>
    /// Tens and ones digits of the drawn strength, set by Update from unitSizeAuxAnimation.
    /// </summary>
    TextMesh unitSizeText1;
    TextMesh unitSizeText2;
    tk2dSprite rank1;
    tk2dSprite rank2;
    tk2dSprite rank3;
    /// <summary>
    /// Sliced bar whose height Update sets from the fractional part of the drawn strength.
    /// </summary>
    tk2dSlicedSprite life_bar;
    /// <summary>
    /// Status icons faded in and out by UpdateModifierIcons through the material float
    /// _BlendFactor.
    /// </summary>
    Renderer icon_ammo;
    Renderer icon_gas;
    Renderer icon_suppressed;
    Renderer icon_fatigued;
    /// <summary>
    /// Target markers that ShowAttackable turns on when the selected attacker has a matching
    /// modifier; Start hides them.
    /// </summary>
    Renderer icon_atgrenade;
    Renderer icon_apcr;
    GameObject icon_charge;
    GameObject icon_bombard;
    /// <summary>
    /// Resupply price badge driven by ShowSupplyInfo.
    /// </summary>
    GameObject icon_supplyCost;
	/// <summary>
	/// Static copies of SelectedUnitPrefab made by GetSelectionPrefab for German units only, so
	/// they stay null for other units and callers test them first. The first tracks whether the
	/// unit may still fire, the second whether it may still move: frames ending in _a mean
	/// available, _b spent.
	/// </summary>
	[HideInInspector]
	public GameObject selectionIcon1, selectionIcon2;

	/// <summary>
	/// Clip names; when empty, MoveTo and Moving use tank_move2 for tanks and artillery and march
	/// for others, and ShowEffect picks a default gun sound by unitType.
	/// </summary>
	public string movementSound;
    public string shootingSound;

	/// <summary>
	/// Cached in Start from the scene object named HexMap and used for positions, captures and
	/// highlights alongside HexMap.Instance.
	/// </summary>
	HexMap theMap;
	/// <summary>
	/// True from a successful MoveTo until Moving finishes the last step; it gates the normal
	/// walking branch of Moving.
	/// </summary>
	bool isMoving = false;
	float interpolationFactor;
	/// <summary>
	/// World position of the hex being entered; Moving snaps onto it once within 0.02, or 0.03 for
	/// a retreat.
	/// </summary>
	Vector3 targetPosition;
	/// <summary>
	/// Path from HexMap.Pathfind as row/column offsets, walked from the last element to the first;
	/// each step adds the popped offset to row and column.
	/// </summary>
	List<Vector2> movementList;
	/// <summary>
	/// Best cost found per hex by the recursive walks, with 1000 meaning unseen. Its fixed 100 by
	/// 100 size is why those walks reject rows and columns of 100 or more.
	/// </summary>
	int[,] visitedHex;
	/// <summary>
	/// Added to each hex's map position whenever the unit is placed; Start pushes it 0.5 further in
	/// z for the object named arm_train.
	/// </summary>
	Vector3 mapOffset = new Vector3(-0.01f, 0f, -1f);
    /// <summary>
    /// Collections swapped by the Transport ability: truck_coll_data comes from the scene object
    /// Truck_0, my_coll_data is the unit's own, both taken in Start.
    /// </summary>
    tk2dSpriteCollectionData truck_coll_data;
    tk2dSpriteCollectionData my_coll_data;

	/// <summary>
	/// Per-unit nudge added, together with mapOffset, wherever the unit is placed on a hex.
	/// </summary>
	[HideInInspector]
	public float offsetPositionX;
	[HideInInspector]
	public float offsetPositionY;
	bool isIdle = true;

	/// <summary>
	/// Grid position. MoveTo and Moving advance it as soon as a step begins, so while a unit
	/// slides, row and column already name the hex it is entering.
	/// </summary>
	public int row;
	public int column;

	/// <summary>
	/// Truck form from the Transport ability: Health reads 75, MovementRange uses
	/// movementRangeAsTruck, CanAttack refuses, and HighLightAttack and HighLightEnemyRange draw
	/// nothing.
	/// </summary>
	bool isTransport = false;
	
	[HideInInspector]
	public bool IsToggled = false;

	/// <summary>
	/// Members left in the unit, possibly fractional. Damage is counted in HP: unitSize times
	/// Health is the unit's pool, and RecieveDamage divides what is left back into members.
	/// </summary>
	public float unitSize = 10f;
	/// <summary>
	/// Strength after the latest hit, written by RecieveDamage and copied into unitSize only by
	/// ApplyDamageResult, so the two differ while an exchange is under way.
	/// </summary>
	[HideInInspector]
	public float unitSizeAux = 10f;
    /// <summary>
    /// Strength as drawn; FixedUpdate lowers it 0.1 per physics step toward unitSizeAux, so a drop
    /// from 10 to 7 takes 30 steps.
    /// </summary>
    float unitSizeAuxAnimation = 10f;
	/// <summary>
	/// Full strength captured in Awake; the hurt hint, hurt smoke and supply price compare against
	/// it.
	/// </summary>
	[HideInInspector]
	public float maxUnitSize = 10f;
	/// <summary>
	/// HP per member. Awake multiplies the inspector value by 1.5, and Health adds the German
	/// level-2 bonus or replaces it with 75 in truck form.
	/// </summary>
	public float health = 100f;
	/// <summary>
	/// Shots left; each attack subtracts AttackModifiers.AmmoMultiplier, and below 1 CanAttack
	/// refuses and HighLightAttack stops marking targets as attackable.
	/// </summary>
	public int ammo = 501;
	[HideInInspector]
	public int maxAmmo = 501;
	/// <summary>
	/// Spent one per hex by tanks and artillery on normal moves; HighlighMovement caps their reach
	/// at it. Start sets maxFuel to 0 for infantry, so ShowSupplyInfo never counts them as short of
	/// fuel.
	/// </summary>
	public int fuel = 501;
	[HideInInspector]
	public int maxFuel = 501;
	/// <summary>
	/// Price per missing member in ShowSupplyInfo.
	/// </summary>
	public int supplyCostPerUnit = 50;

	[HideInInspector]
	public bool isFinishedRotatingAndCanAttack = true;
	/// <summary>
	/// Divides the 0.15 s wait per facing step while turning; at the default 2 each frame of the
	/// turn takes 0.075 s.
	/// </summary>
	[HideInInspector]
	public float turretRotationSpeed = 2f;
	/// <summary>
	/// Passed to ScrollTextManager's fire effects in ShowEffect.
	/// </summary>
	[HideInInspector]
	public float fireEffectSpeed = 1f;

	/// <summary>
	/// Effect name passed to ScrollTextManager; Katusha and Bf_Mg also select their own branches in
	/// ShowEffect.
	/// </summary>
	public string fireEffectName = string.Empty;
	/// <summary>
	/// Base hit chance in percent; Accuracy adds 5 per level unless an ability sets SuccessRate.
	/// </summary>
	public float successRatePercent = 100f;
	/// <summary>
	/// Lets a unit that kills its target during a first attack attack again that turn; Start clears
	/// it for Russian units.
	/// </summary>
	public bool hasInitiative = true;

	/// <summary>
	/// Distance from the unit acting on this one, set by FireOnWatchedHexagon and reset to 10000 by
	/// ApplyDamageResult.
	/// </summary>
	[HideInInspector]
	public int distanceFromDoer = 10000;

    /// <summary>
    /// XP thresholds read by Level: below level1 is level 0, below level2 level 1, below level3
    /// level 2, otherwise level 3.
    /// </summary>
    public int level1 = 100;
    public int level2 = 200;
    public int level3 = 300;

	/// <summary>
	/// Selects the flamethrower effect in ShowEffect, and while the selected unit has it,
	/// RecieveDamage skips the entrenchment divisor.
	/// </summary>
	public bool isFlamethrower = false;
	/// <summary>
	/// CombatState.Enable refuses Supressed for elite units, which also spares them the forced
	/// retreat.
	/// </summary>
	public bool isElite = false;

    /// <summary>
    /// Turn rules: cannotRetaliate blocks return fire in CanAttack, cannotShootAfterMove ends
    /// attacking when a normal move finishes, and cannotMoveAfterShoot ends movement after a first
    /// attack.
    /// </summary>
    public bool cannotRetaliate = false;
    public bool cannotShootAfterMove = false;
    public bool cannotMoveAfterShoot = false;
	/// <summary>
	/// Percent chances, rolled against Random.Range(0, 100), that a hit from a tank or from
	/// infantry is deflected in RecieveDamage; 0 turns the roll off.
	/// </summary>
	public float deflectAgainstTank = 0;
	public float deflectAgainstInfantry = 0;
    /// <summary>
    /// Per-member damage by distance: entry i-1 is the damage at range i, and each array's length
    /// is the base range against that target type. Awake fills one entry of 50 in each when
    /// tankDamage is empty.
    /// </summary>
    public float[] tankDamage;
    public float[] infantryDamage;
	public float[] artileryDamage;
    /// <summary>
    /// The unit currently fought. A first attack sets it on both sides, so RecieveDamage can read
    /// the attacker's modifiers and roll results through it.
    /// </summary>
    public WarUnit Target;
	private bool isSelected = false;
	private bool isEntrenched = false;
	private bool isCamouflaged = false;
	/// <summary>
	/// Cleared by ResetTurn and by the initiative rule in Attack; AttackedThisTurn reports it.
	/// </summary>
	public bool isDoneAttackingThisTurn = false;
	/// <summary>
	/// Set when the unit dies or surrenders; CanAttack, ApplyDamageResult and ShowAttackable then
	/// do nothing.
	/// </summary>
	[HideInInspector]
	public bool isDying = false;
    /// <summary>
    /// Experience; for German units it is reloaded from PlayerProfile in Start, SelectUnit and
    /// CheckPromotion(false), and Attack adds damage dealt.
    /// </summary>
    public float xp = 0f;
    /// <summary>
    /// Level last announced; CheckPromotion announces a promotion when Level differs from it.
    /// </summary>
    private int lastLevel;
    public Levels[] levels;
    /// <summary>
    /// The unit's two ability slots, fired through TriggerAbility1 and TriggerAbility2; None leaves
    /// a slot empty.
    /// </summary>
    public SpecialAbilities Ability1;
    public SpecialAbilities Ability2;

	/// <summary>
	/// Positions of Ability1 and Ability2 in AbilitiesManager.abilities, found in Awake; -1 when
	/// the ability is not listed, which MoveTo treats as not run-and-gun.
	/// </summary>
	int ability1Index = -1;
	int ability2Index = -1;

    /// <summary>
    /// True for the unit that started the current exchange; RecieveDamage uses it to word the log
    /// line as an attack or a retaliation.
    /// </summary>
    private bool isAttacker = true;
	/// <summary>
	/// Modifiers from the active ability and combat states. It is a struct held in a field, so
	/// calls such as AttackModifiers.Reset change this unit's copy in place.
	/// </summary>
	public AM AttackModifiers;

    /// <summary>
    /// Created in Awake; holds states such as suppression and fatigue with their one-turn counters.
    /// </summary>
    public CombatState combatState;

	/// <summary>
	/// Display name for logs, read in Awake from the tooltip title text.
	/// </summary>
	public string printableName = string.Empty;

	/// <summary>
	/// Direction of the current step, normalised by MoveTo and Moving; Moving translates along it
	/// each physics step.
	/// </summary>
	public Vector3 moveDir = new Vector3(0, 0, 0);
	/// <summary>
	/// False for moves that must not spend movement or fuel or end the turn; taken from MoveTo's
	/// argument and set back to true when a walk finishes.
	/// </summary>
	bool isNormalMovement = false;
	/// <summary>
	/// Set by SuppressedFallback for a one-hex retreat, which Moving handles ahead of normal walks.
	/// </summary>
	public bool isSpecialMove;
    /// <summary>
    /// Facing saved by RotateTowardsTarget before turning, restored when it is called with null.
    /// </summary>
    int old_sprite;
    /// <summary>
    /// Counts of German and Russian units near the hex, set from HexMap by UpdateSurroundingUnits
    /// and adjusted by NotifyUnitNear.
    /// </summary>
    int germansNearHex = 0;
    int russiansNearHex = 0;
    /// <summary>
    /// True while more than 3 enemies are counted nearby. Attack doubles damage against a flanked
    /// target, and Update draws its strength in red.
    /// </summary>
    public bool flanked = false;
    /// <summary>
    /// Deflection counter for the unit named Kv1Boss: -99 until its first mitigable hit, then 3 and
    /// counting down; ResetTurn keeps it from moving once the counter is 0 or below.
    /// </summary>
    int kv1Counter = -99;

	/// <summary>
	/// Runs after Awake has fixed base values and maxima. Finds the child UI, places the unit on
	/// its hex, registers it with HexMap, shows the idle frame and loads saved XP.
	/// </summary>
	void Start()
	{
	    interfaceUnit = transform.Find("Interface").GetComponent<UnitInterface>();
        // Awake already copied fuel into maxFuel; resetting it to 0 makes ShowSupplyInfo treat
        // infantry as never short of fuel.
        if (unitType == UnitType.Infantry)
            maxFuel = 0;
		visitedHex = new int[100, 100];
		ClearVisits();
        icon_ammo = transform.Find("Modifiers").transform.Find("Ammo").GetComponent<Renderer>();
        icon_gas = transform.Find("Modifiers").transform.Find("Gas").GetComponent<Renderer>();
        icon_suppressed = transform.Find("Modifiers").transform.Find("Suppressed").GetComponent<Renderer>();
        icon_fatigued = transform.Find("Modifiers").transform.Find("Fatigued").GetComponent<Renderer>();
		icon_atgrenade = transform.Find("ATGrenade").GetComponent<Renderer>();
		icon_atgrenade.enabled = false;
        icon_apcr = transform.Find("APCR").GetComponent<Renderer>();
        icon_apcr.enabled = false;
		icon_charge = transform.Find("Charge").gameObject;
		icon_charge.SetActive(false);
		icon_bombard = transform.Find("Bombard").gameObject;
		icon_bombard.SetActive(false);
        icon_supplyCost = transform.Find("SupplyCost").gameObject;
		icon_supplyCost.SetActive(false);

        rank1 = transform.Find("UnitParamsUI").transform.Find("rank1").GetComponent<tk2dSprite>();
        rank2 = transform.Find("UnitParamsUI").transform.Find("rank2").GetComponent<tk2dSprite>();
        rank3 = transform.Find("UnitParamsUI").transform.Find("rank3").GetComponent<tk2dSprite>();
        rank1.gameObject.SetActive(false);
        rank2.gameObject.SetActive(false);
        rank3.gameObject.SetActive(false);
        life_bar = transform.Find("UnitParamsUI").transform.Find("life_bar").GetComponent<tk2dSlicedSprite>();
        unitSizeText1 = transform.Find("UnitParamsUI").transform.Find("no1_text").GetComponent<TextMesh>();
        unitSizeText2 = transform.Find("UnitParamsUI").transform.Find("no2_text").GetComponent<TextMesh>();
        attackUI = transform.Find("AttackUI").gameObject;

		// Twelve fire points, one per facing frame, so each unit object needs FirePoint0 to
		// FirePoint11 under a FirePoints child.
		for (int i = 0; i < 12; i++)
        {
            firepoint[i] = transform.Find("FirePoints").Find("FirePoint" + i).transform;
        }
		
		sprite = gameObject.GetComponent<tk2dSprite>();
		movementList = new List<Vector2>();
		theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
        if (name == "arm_train")
            mapOffset += new Vector3(0, 0, .5f);
		// Places the unit on its starting hex from the inspector row and column.
		transform.position = (theMap.GetMapPos(row, column) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0f));
		GetSelectionPrefab();
		theMap.RegisterWarUnit(this);

        if (interfaceUnit != null && unitType == UnitType.Infantry)
        {
            interfaceUnit.transform.Find("fuel").gameObject.SetActive(false);
        }

		if (transform.Find("Interface") != null)
			transform.Find("Interface").gameObject.SetActive(false);
		if (transform.Find("AttackUI") != null)
			transform.Find("AttackUI").gameObject.SetActive(false);

		// Idle facing: frame 2 for German units and 5 for Russian ones, the same frames Moving
		// returns to after a walk; the offset term is multiplied by zero, so offsetShootSprite
		// does not change it.
		if(nationType == Nation.German)
		{
			sprite.spriteId = sprite.GetSpriteIdByName((2 + offsetShootSprite*0).ToString());
		}
		else
		{
			sprite.spriteId = sprite.GetSpriteIdByName((5 + offsetShootSprite*0).ToString());
		}

		if (nationType == Nation.German) {
            xp = PlayerProfile.Instance.GetSavedXP(gameObject);
		}

        // Recording the current level first makes the CheckPromotion call below skip the promotion
        // popups and only switch on the rank badges.
        lastLevel = Level;
        CheckPromotion(true);
        
        my_coll_data = sprite.Collection;
        // Borrowed from the scene object Truck_0 for the Transport ability, so that object must
        // exist in any scene with units.
        truck_coll_data = GameObject.Find("Truck_0").GetComponent<tk2dSprite>().Collection;

        if (nationType == Nation.Russian) {
		    hasInitiative = false;
		}

		// Records this unit's side at its hex in HexMap.
		HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
        // Delayed by 0.2 s, by which time other units started in the same frame have registered,
        // so the neighbour counts include them.
        Invoke("UpdateSurroundingUnits", 0.2f);
	}


    /// <summary>
    /// HexMap returns the nearby Russian count in x and the German count in y; NotifyUnitNear then
    /// judges flanking and surrender from these.
    /// </summary>
    void UpdateSurroundingUnits()
    {
        Vector2 temp = HexMap.Instance.UpdateSurroundingUnits(row, column);
        russiansNearHex = (int)temp.x;
        germansNearHex = (int)temp.y;
    }
    
    /// <summary>
    /// Needs to run before the unit walks onto a city, station or depot, since Moving adds captures
    /// to this player.
    /// </summary>
    public void SetOwnership(Player playah)
    {
        owningPlayer = playah;
    }

	/// <summary>
	/// Per-frame icon state through _BlendFactor: 1 fully shown, 0.3 a warning, 0 off. Ammo warns
	/// at 3 or less and is full at 0; fuel, only for tanks and artillery with a fuel maximum, warns
	/// at 5 or less.
	/// </summary>
	void UpdateModifierIcons()
	{
        if (ammo <= 0) {
            icon_ammo.material.SetFloat("_BlendFactor", 1f);
        } else if (ammo <= 3) {
            icon_ammo.material.SetFloat("_BlendFactor", 0.3f);
        } else {
            icon_ammo.material.SetFloat("_BlendFactor", 0f);
        }

        if (unitType == UnitType.Tank || unitType == UnitType.Artilery) {
            if (fuel <= 0 && maxFuel > 0) {
                icon_gas.material.SetFloat("_BlendFactor", 1f);
            } else if (fuel <= 5 && maxFuel > 0) {
                icon_gas.material.SetFloat("_BlendFactor", 0.3f);
            } else {
                icon_gas.material.SetFloat("_BlendFactor", 0f);
            }
        } else {
            icon_gas.material.SetFloat("_BlendFactor", 0f);
        }

		// Fatigue and suppression come from combatState; KnockedOut shares the suppressed icon.
		if (combatState.IsEnabled(CombatStates.CombatFatigue)) {
            icon_fatigued.material.SetFloat("_BlendFactor", 1f);
        } else {
            icon_fatigued.material.SetFloat("_BlendFactor", 0f);
        }

        if (combatState.IsEnabled(CombatStates.Supressed) || combatState.IsEnabled(CombatStates.KnockedOut)) {
            icon_suppressed.material.SetFloat("_BlendFactor", 1f);
        } else {
            icon_suppressed.material.SetFloat("_BlendFactor", 0f);
        }
	}

    /// <summary>
    /// Announces a level change once, compared against lastLevel, for German units only, then shows
    /// rank badges up to the current level. Passing false first reloads XP from PlayerProfile and
    /// suppresses the popups and the PromoteAll call; with true, HumanPlayer.PromoteAll is given
    /// this unit.
    /// </summary>
    public void CheckPromotion(bool showTooltip = true)
    {
        if (!showTooltip && nationType == Nation.German) {
            xp = PlayerProfile.Instance.GetSavedXP(gameObject);
        }

        // Level 1 unlocks the Ability2 button, level 2 announces the armour gain applied in
        // Health, level 3 the damage gain applied in the Damage methods.
        if (Level != lastLevel && nationType == Nation.German) {
            if (Level == 1) {
                if (showTooltip) {
                    if (name == "Inf_Mp40" && Application.loadedLevelName == "mission_01_Brest") {
                        BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_levelup"), transform.position, "LevelUp");
                    }
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>" + Ability2.ToString() + "</color> ability learned", string.Empty);
                }
                transform.Find("Interface").transform.Find("Ability2").GetComponent<tk2dUIItem>().Enable(true);
            } else if (Level == 2) {
                if (showTooltip) {
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>Armor</color> increased: +25% ", string.Empty);
                }
            } else if (Level == 3) {
                if (showTooltip) {
                    CameraScript.Instance.UnitPromote2(transform.position, "<color=#00ff00ff>Damage</color> increased: +15%", string.Empty);
                }
            }
            lastLevel = Level;
            ScrollTextManager.Instance.ShowPromotionEffect(transform.position);
            if (showTooltip)
                HumanPlayer.Instance.PromoteAll(this);
        }

        // Badges are switched on cumulatively: level 2 shows rank1 and rank2.
        if (Level >= 1)
            rank1.gameObject.SetActive(true);
        if (Level >= 2)
            rank2.gameObject.SetActive(true);
        if (Level >= 3)
            rank3.gameObject.SetActive(true);
    }

    /// <summary>
    /// Redraws the status icons and the strength counter every frame.
    /// </summary>
    void Update()
    {
        UpdateModifierIcons();

        // Digits come from the drawn value rounded up: 12.4 gives 13, drawn as 1 and 3; 7.3 gives
        // 8, drawn as a blank and 8.
        int value = Mathf.CeilToInt(unitSizeAuxAnimation);
        int firstNo = (value / 10);
        if (firstNo < 1)
        {
            unitSizeText1.text = " ";
        }
        else
        {
            unitSizeText1.text = firstNo.ToString();
        }
        unitSizeText2.text = (Mathf.CeilToInt(value) % 10).ToString();

        // Bar height is 13 times the fractional part, or the full 13 on a whole number: 7.3 gives
        // 3.9, 7.0 gives 13.
        float lifeAnimationBar = 13f * ((unitSizeAuxAnimation == Mathf.FloorToInt(unitSizeAuxAnimation)) ? 1f : (unitSizeAuxAnimation - Mathf.FloorToInt(unitSizeAuxAnimation)));

        life_bar.dimensions = new Vector2(life_bar.dimensions.x, lifeAnimationBar);

		// Colour: red when flanked, otherwise by the hex's defence bonus, white at exactly 1,
		// green above 1 and red below.
		if (flanked)
		{
			unitSizeText1.color = Color.red;
			unitSizeText2.color = Color.red;
		}
        else if (HexMap.Instance.GetDefenseBonusAtHex(row, column) == 1)
        {
            unitSizeText1.color = Color.white;
            unitSizeText2.color = Color.white;
        }
        else if (HexMap.Instance.GetDefenseBonusAtHex(row, column) > 1)
        {
            unitSizeText1.color = Color.green;
            unitSizeText2.color = Color.green;
        }
        else
        {
            unitSizeText1.color = Color.red;
            unitSizeText2.color = Color.red;
        }
    }

	/// <summary>
	/// Advances one physics step of either a suppression retreat or a normal path walk. On each
	/// arrival it snaps to the hex, applies captures, mines and movement costs, then either starts
	/// the next step from movementList or finishes the walk, restores the idle frame and hands
	/// control on through IsIdle.
	/// </summary>
	void Moving()
	{

		// Retreat set up by SuppressedFallback: moveDir there is the raw offset, not normalised,
		// and the retreat spends movement and fuel only while isNormalMovement is true.
		if(isSpecialMove)
		{
			transform.Translate(moveDir* .0001f * movementSpeed);
			if (Vector3.Distance(transform.position, targetPosition) < 0.03f)
	        {
	            transform.position = (targetPosition);
				if(isNormalMovement)
				{
		            movementLeft--;
					if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
					{
						fuel--;
					}
				}
				isSpecialMove = false;
				IsIdle = true;
				// The retreat ends the unit's part in the action: it goes idle, shows the
				// suppressed text and clears barbed wire on the hex it reached.
				ScrollTextManager.Instance.ShowText(this.transform.position, "Supressed");
				HexMap.Instance.DestroyBarbedWireAtHex(row, column);

				// One-time hint, remembered in PlayerPrefs and skipped in the tutorial scene.
				if (PlayerPrefs.GetInt("bubbleInfo_suppressed") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
				{
					PlayerPrefs.SetInt("bubbleInfo_suppressed", 1);
					BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_suppressed"), transform.position, TextManager.GetText("bubbleInfo_suppressed_Title"));
				}
			}
		}
		else if (isMoving && MovementLeft > 0)
		{
			// A normal step travels 0.00007 times movementSpeed per physics step; at the default
			// 300 that is 0.021 world units.
			transform.Translate(moveDir* .00007f * movementSpeed);
			// Signed angle of travel from +x, split into twelve 30-degree bands centred on
			// multiples of 30: under 15 or over 345 is band 0, 15 to 45 band 1, and so on to 315
			// to 345 for band 11. The integer divisions are exact, 540/12 being 45.
			float angle = Utils.AngleSigned(moveDir, new Vector3(1, 0, 0), new Vector3(0, 0, 1));
			if (usesExtraFrames && !isTransport)
			{
				// German walking frames: band 0 maps to frame 23 and bands 1 to 11 to frames 12 to
				// 22, each shifted by offsetMovementSprite and kept within 12 to 23 by the modulo.
				if (nationType == Nation.German)
				{
					if (angle < 180/12 || angle > 4140/12)
					{
                        sprite.spriteId = sprite.GetSpriteIdByName(((23 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 540/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((12 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 900/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((13 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 1260/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((14 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 1620/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((15 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 1980/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((16 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 2340/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((17 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 2700/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((18 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 3060/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((19 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 3420/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((20 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if (angle < 3780/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((21 + offsetMovementSprite) % 12 + 12).ToString());
					}
					else if(angle < 4140/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((22 + offsetMovementSprite) % 12 + 12).ToString());
					}
				}
				// Russian walking frames run in another order: with no offset, band 0 is frame 19,
				// bands 1 to 4 are 20 to 23 and bands 5 to 11 are 12 to 18, wrapping modulo 24.
				if (nationType == Nation.Russian) {
					if (angle < 180/12 || angle > 4140/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((19 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 540/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((20 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 900/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((21 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 1260/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((22 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 1620/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((23 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 1980/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((12 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 2340/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((13 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 2700/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((14 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 3060/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((15 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 3420/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((16 + offsetMovementSprite) % 24).ToString());
					}
					else if (angle < 3780/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((17 + offsetMovementSprite) % 24).ToString());
					}
					else if(angle < 4140/12)
					{
						sprite.spriteId = sprite.GetSpriteIdByName(((18 + offsetMovementSprite) % 24).ToString());
					}
				}            
			}
			else if (angle < 180/12 || angle > 4140/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName((0 + offsetMovementSprite % 12).ToString());
			}
			else if (angle < 540/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((1 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 900/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((2 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 1260/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((3 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 1620/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((4 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 1980/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((5 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 2340/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((6 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 2700/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((7 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 3060/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((8 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 3420/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((9 + offsetMovementSprite) % 12).ToString());
			}
			else if (angle < 3780/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((10 + offsetMovementSprite) % 12).ToString());
			}
			else if(angle < 4140/12)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(((11 + offsetMovementSprite) % 12).ToString());
			}
			// Arrival: within 0.02 of the target the unit is snapped onto it.
			if (Vector3.Distance(transform.position, targetPosition) < 0.02f)
			{
				transform.position = (targetPosition);
				// Entering a city, rail station or depot hands it to owningPlayer; at most one of
				// these applies per hex.
				if(theMap.IsCityHex(row, column)) {
					owningPlayer.AddCity(theMap.GetCityAtPos(row, column));
				} else if(theMap.IsRailStationHex(row, column)) {
					owningPlayer.AddStation(theMap.GetStationAtPos(row, column));
				} else if(theMap.IsDepotHex(row, column)) {
					owningPlayer.AddDepot(theMap.GetDepotAtPos(row, column));
				}
				transform.position = targetPosition;

				// Only normal moves cost movement and fuel, set off mines or crush barbed wire.
				if(isNormalMovement)
				{
					movementLeft--;
					if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
					{
						fuel--;
					}
					// Mines hurt German units only, for a quarter of unitSize times health before
					// the divisors in RecieveDamage: a unit of 8 at health 150 takes 300 and, with
					// no divisors, drops to 6.
					if(HexMap.Instance.IsMineHex(row, column) && nationType == Nation.German)
					{
						ShowEffect("shrapnel");
						RecieveDamage(unitSize / 4f * health);
						ApplyDamageResult();
					}
					if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
						HexMap.Instance.DestroyBarbedWireAtHex(row, column);
				}
				
				// More path left and movement to spend: aim at the next hex. Row and column move
				// ahead at once, as in MoveTo's first step.
				if(movementList.Count > 0 && MovementLeft > 0)
				{
					interpolationFactor = 0;
					targetPosition = theMap.GetMapPos(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0f);
					row = row + (int)movementList[movementList.Count - 1].x;
					column = column + (int)movementList[movementList.Count - 1].y;					
					movementList.RemoveAt(movementList.Count - 1);
					moveDir = targetPosition - transform.position;
					moveDir.Normalize();
				}
				else
				{
					// Walk finished: record the new hex, recount neighbours and, by calling
					// NotifyUnitNear with 0, re-judge flanking and surrender from the fresh
					// counts.
					HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
					UpdateSurroundingUnits();
                    NotifyUnitNear(0, nationType);
					if (nationType == Nation.German)
						sprite.spriteId = sprite.GetSpriteIdByName(2.ToString());
					else
						sprite.spriteId = sprite.GetSpriteIdByName(5.ToString());
					// A finished normal move ends movement for the turn, and ends attacking too
					// for units that cannot shoot after moving.
					if(isNormalMovement)
					{
						if (cannotShootAfterMove)
							isDoneAttackingThisTurn = true;
						movementLeft = -3;
					}
					// Passes false for the same clip MoveTo started with true.
					if ((unitType == UnitType.Tank || unitType == UnitType.Artilery))
					{
						if(movementSound == string.Empty)
						{
							SoundManager.Instance.PlaySoundContinously("tank_move2", gameObject, false);
						}
						else
						{
							SoundManager.Instance.PlaySoundContinously(movementSound, gameObject, false);
						}
					}
					else
					{
						if(movementSound == string.Empty)
						{
							SoundManager.Instance.PlaySoundContinously("march", gameObject, false);
						}
						else
						{
							SoundManager.Instance.PlaySoundContinously(movementSound, gameObject, false);
						}
					}
					// isNormalMovement returns to its default so later retreats and moves start
					// from true.
					isMoving = false;
					isNormalMovement = true;
					// A busy AI unit may go straight on to fire after moving; when
					// CheckEnemiesAfterMove reports that, the unit stays busy and highlights are
					// left alone.
					if (gameObject.GetComponent<AIController>() != null && !IsIdle)
					{
						if (gameObject.GetComponent<AIController>().CheckEnemiesAfterMove()) { 
							return; // in this case we don't set IsIdle
						}
					}
					IsIdle = true;
					ReHighLighting(true);
					// Final placement recomputed from row and column, so the resting place matches
					// the grid hex.
					transform.position = theMap.GetMapPos(row, column) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0f);
				}
				// Checked after each arrival of a Russian unit. When HexMap reports ambush fire,
				// the walk is cut short and the unit stops at the hex it is already heading for.
				if (nationType == Nation.Russian && HexMap.Instance.CheckAmbushFire(this)) 
				{ // Ambush fire!
					// Sum the remaining offsets onto the current hex to find the planned final
					// hex, call NotifyDeath on that hex and RegisterWarUnit at the current one, so
					// HexMap's record follows the shortened walk.
					int i = row;
					int j = column;
					// reverse backward walking
					for (int iter = movementList.Count - 1; iter >= 0; iter--) {
						i += (int)movementList [iter].x;
						j += (int)movementList [iter].y;
					}
					HexMap.Instance.NotifyDeath (i, j);
					HexMap.Instance.RegisterWarUnit (this);
					// Removing movement
					movementList.Clear();
				}
		    }
        }
	}
	
	/// <summary>
	/// Moves the unit, then eases the drawn strength down toward unitSizeAux; rises are applied at
	/// once. When unitSizeAux is 0 or less the drawn value stays where it was, since the gradual
	/// decrease needs a positive target.
	/// </summary>
	void FixedUpdate()
	{
		Moving();

        if (unitSizeAuxAnimation > unitSizeAux && unitSizeAux > 0)
        {
            unitSizeAuxAnimation -= 0.1f;
        }
        if (unitSizeAuxAnimation < unitSizeAux) 
		{
			unitSizeAuxAnimation = unitSizeAux;
		}
        if (unitSizeAuxAnimation < 0)
        {
            unitSizeAuxAnimation = 0;
        }
	}

	/// <summary>
	/// Starts a walk toward (x, y) and returns true when a path with at least one step was found
	/// and movement remains; otherwise the unit goes idle at once, HexMap.CheckoutEventToActionID
	/// is called and it returns false. Entrenchment, camouflage and current highlights are dropped
	/// before pathfinding.
	/// </summary>
	public bool MoveTo(int x, int y, bool isNormalMovement = true)
	{
		IsIdle = false;
		isEntrenched = false;
		if (isCamouflaged)
			IsCamouflaged = false;
        entrenchIcon.gameObject.SetActive(isEntrenched);

		ReHighLighting(false);
		movementList.Clear();
		movementList = HexMap.Instance.Pathfind(row, column, x, y, MovementLeft);
		if(movementList.Count > 0 && MovementLeft > 0) {
            // A positive MovementBonus makes MovementLeft exceed movementLeft; walking with such a
            // bonus gives up the attack for this turn.
            if (movementLeft < MovementLeft)
                isDoneAttackingThisTurn = true;
			// AI units: a path longer than their movement is cut to its first MovementLeft steps.
			// Since steps are taken from the end of the list, RemoveRange at index 0 drops the far
			// end: a 5-step path with 3 moves loses its last 2 steps. The reachable hex is then
			// summed and handed to AIController.moveTo.
			if(nationType == AIPlayer.Instance.nation && movementList.Count > MovementLeft)
			{
				Vector2 to = new Vector2(row, column);
				int count = 0;
				if(MovementLeft > 0 && movementList.Count > MovementLeft)
				{
					movementList.RemoveRange(0, movementList.Count - MovementLeft);
				}
				for(int i = movementList.Count - 1; i >= 0; i--)
				{
					count += 1;
					to += movementList[i];
				}
				gameObject.GetComponent<AIController>().moveTo = to;
			}
            this.isNormalMovement = isNormalMovement;
			isMoving = true;
			// First step set up as in Moving: target the hex of the last offset, advance row and
			// column, then pop it.
			targetPosition = theMap.GetMapPos(row + (int)movementList[movementList.Count - 1].x, column + (int)movementList[movementList.Count - 1].y)
				+ mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0f);
			row = row + (int)movementList[movementList.Count - 1].x;
			column = column + (int)movementList[movementList.Count - 1].y;
			movementList.RemoveAt(movementList.Count - 1);
			moveDir = targetPosition - transform.position;
			moveDir.Normalize();
            // Marks the move icon as spent.
            if (isNormalMovement && (bool)selectionIcon2) {
                selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
            }
            // Starts the movement sound with true; Moving passes false for the same clip at the
            // end of the walk.
            if (isNormalMovement)
	        {
				if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
				{
					if(movementSound == string.Empty)
					{
						SoundManager.Instance.PlaySoundContinously("tank_move2", this.gameObject, true);
					}
					else
					{
						SoundManager.Instance.PlaySoundContinously(movementSound, this.gameObject, true);
					}

					DebugVerbose("Moving sound");
				}
				else
				{
					if(movementSound == string.Empty)
					{
						SoundManager.Instance.PlaySoundContinously("march", this.gameObject, true);
					}
					else
					{
						SoundManager.Instance.PlaySoundContinously(movementSound, this.gameObject, true);
					}
				}
		    }
            // An ability button is disabled while walking when its ability is not run-and-gun (or
            // not listed), the unit has not yet attacked, and the ability is not Ambush.
            if (isNormalMovement)
            {
                if (ability1Index == -1 || !AbilitiesManager.Instance.abilities[ability1Index].canRunAndGun)
                    if (!isDoneAttackingThisTurn && Ability1 != SpecialAbilities.Ambush)
                        interfaceUnit.SetAbility(1, false);
                if (ability2Index == -1 || !AbilitiesManager.Instance.abilities[ability2Index].canRunAndGun)
                    if (!isDoneAttackingThisTurn && Ability2 != SpecialAbilities.Ambush)
                        interfaceUnit.SetAbility(2, false);
            }
			return true;
	    }
        // No path, or no movement left.
        IsIdle = true;
        HexMap.Instance.CheckoutEventToActionID();
	    return false;
	}

	/// <summary>
	/// German units only: clones the scene's SelectedUnitPrefab twice as child markers on the
	/// unit's hex and removes the animator and SelectedUnitPrefab script from each copy, leaving
	/// static sprites set to the fresh fire and move frames.
	/// </summary>
	public void GetSelectionPrefab()
	{
		if (nationType == Nation.German) {
			selectionIcon1 = Instantiate(GameObject.Find("SelectedUnitPrefab"));
			selectionIcon2 = Instantiate(GameObject.Find("SelectedUnitPrefab"));
			selectionIcon1.transform.parent = transform;
			selectionIcon2.transform.parent = transform;
			selectionIcon1.transform.position = HexMap.Instance.GetMapPos(row, column);
			selectionIcon2.transform.position = HexMap.Instance.GetMapPos(row, column);
			Destroy(selectionIcon1.GetComponent<tk2dSpriteAnimator>());
			Destroy(selectionIcon1.GetComponent<SelectedUnitPrefab>());
			Destroy(selectionIcon2.GetComponent<tk2dSpriteAnimator>());
			Destroy(selectionIcon2.GetComponent<SelectedUnitPrefab>());
			selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_a");
			selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_a");
		}
	}

    /// <summary>
    /// Resets every visitedHex entry to 1000 so the next recursive walk treats each hex as unseen.
    /// </summary>
    void ClearVisits()
    {
        for (int i = 0; i < 100; i++)
		{
			for (int j = 0; j < 100; j++)
			{
				visitedHex[i, j] = 1000;
			}
		}
    }

    /// <summary>
    /// Selects or deselects the unit for the human player and returns true only when it did. It
    /// refuses while the unit or its Target is busy, and deselecting an unselected unit does
    /// nothing. Selecting a German unit reloads XP, makes it the InputManager selection and may
    /// show one-time hints; AI-owned units stop after HexMap has been told.
    /// </summary>
    public bool SelectUnit(bool select)
	{
        if (!isSelected && !select)
            return false;
        if (!isIdle) {
            return false;
        }

        if (Target != null && !Target.isIdle) {
            return false;
        }
		if (select)
		{
			HexMap.Instance.SelectWarUnit(row, column, select);

			if (nationType == Nation.German) {
			    xp = PlayerProfile.Instance.GetSavedXP(gameObject);
			}
			// Refreshing lastLevel here means a later CheckPromotion only announces levels gained
			// after this selection.
			lastLevel = Level;

			if (nationType == Nation.German)
				InputManager.Instance.selectedUnit = this;

            // Hint for a damaged unit: between 0 and 5 members left from a full size above 5, not
            // shown for Art_Karl.
            if (unitSizeAux < 5 && unitSizeAux > 0 && maxUnitSize > 5 && nationType == Nation.German && PlayerPrefs.GetInt("bubbleInfo_HurtUnit") == 0 && name != "Art_Karl" && BubbleInfo.Instance != null)
			{
				PlayerPrefs.SetInt("bubbleInfo_HurtUnit", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("BubbleInfo_hurtUnit"), transform.position, TextManager.GetText("BubbleInfo_hurtUnit_Title"));
			}
			if (name == "Pz2" && Application.loadedLevelName == "mission_02_Alitus" && PlayerPrefs.GetInt("bubbleInfo_barbedWire") == 0 && BubbleInfo.Instance != null)
			{
				PlayerPrefs.SetInt("bubbleInfo_barbedWire", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_barbedWire"), transform.position, TextManager.GetText("bubbleInfo_barbedWire_Title"));
			}
			if (name == "Pak40" && Application.loadedLevelName == "mission_04_Brody" && PlayerPrefs.GetInt("bubbleInfo_transportAbil") == 0 && BubbleInfo.Instance != null)
			{
				PlayerPrefs.SetInt("bubbleInfo_transportAbil", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_transportAbil"), transform.position, TextManager.GetText("bubbleInfo_transportAbil_Title"));
			}
			if (name == "Inf_Flamethrower" && Application.loadedLevelName == "mission_04_Brody" && PlayerPrefs.GetInt("bubbleInfo_flamethrower") == 0 && BubbleInfo.Instance != null)
			{
				PlayerPrefs.SetInt("bubbleInfo_flamethrower", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_flamethrower"), transform.position, TextManager.GetText("bubbleInfo_flamethrower_Title"));
			}
            if (unitType == UnitType.Infantry && Application.loadedLevelName == "mission_05_Mogilev" && PlayerPrefs.GetInt("bubbleInfo_infantry") == 0 && name == "Inf_Mp40" && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_infantry", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_infantry"), transform.position, TextManager.GetText("bubbleInfo_infantry_Title"));
            }
            if (isMobileArtilery && Application.loadedLevelName == "mission_05_Mogilev" && PlayerPrefs.GetInt("bubbleInfo_artillery") == 0 && BubbleInfo.Instance != null)
            {
                PlayerPrefs.SetInt("bubbleInfo_artillery", 1);
                BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_artillery"), transform.position, TextManager.GetText("bubbleInfo_artillery_Title"));
            }
		}

		// AI-owned units get no highlights or selection UI.
		if (owningPlayer == AIPlayer.Instance) {
			return false;
		}

		// Highlight 1 marks the unit's own hex as selected and 3 clears it; the walks below use
		// the same codes.
		theMap.HighlightHex(select ? 1 : 3, row, column);

		if (!select && !isSelected)
			return false;

		isSelected = select;
		transform.Find("Interface").gameObject.SetActive(select);

		// Movement and attack ranges are drawn or cleared together, from the current MovementLeft
		// and attack state.
		HighlighMovement(select, MovementLeft, row, column);
		HighLightAttack(select, 0, row, column);

		if (!select)
			HexMap.Instance.SelectWarUnit(row, column, select);

		// Deselecting drops any non-persistent ability choice.
		if (!select)
			AttackModifiers.Reset(false);

		if (select)
		{
            // While selected, the shared SelectedUnitPrefab marker takes over from the unit's own
            // icons; on deselect each icon returns only if its action is still available.
            if ((bool)selectionIcon1)
                selectionIcon1.SetActive(false);
            if ((bool)selectionIcon2)
                selectionIcon2.SetActive(false);
			SelectedUnitPrefab.Instance.SelectUnit(this);	
		}
		else
		{
            if ((bool)selectionIcon1 && !isDoneAttackingThisTurn)
                selectionIcon1.SetActive(true);
            if ((bool)selectionIcon2 && movementLeft > 0)
                selectionIcon2.SetActive(true);
			SelectedUnitPrefab.Instance.Deselect();
			UndoSystem.Instance.Reset();
		}

		// Consistency check: HexMap must agree that a unit is selected.
		if(isSelected && HexMap.Instance.selectedUnit == null)
		{
			Debug.LogError("SELECTION BUG!!!");
		}

		return true;
	}

    /// <summary>
    /// Shows or hides both icons; with select true it returns false when no movement is left. Icons
    /// for spent actions are shown with their _b frames rather than hidden.
    /// </summary>
    public bool ShowSelectionIcon(bool select)
    {
        if (select)
        {
            if ((bool)selectionIcon1 && !isDoneAttackingThisTurn)
                selectionIcon1.SetActive(true);
            else
            {
                
                selectionIcon1.SetActive(true);
                selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
            }
            if ((bool)selectionIcon2 && movementLeft > 0)
                { selectionIcon2.SetActive(true); return true; }
            else
            {
                selectionIcon2.SetActive(true);
                selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
                return false;
            }
        }
        else if (!select)
        {
            selectionIcon1.SetActive(false);
            selectionIcon2.SetActive(false);
        }
        return true;
    }

    /// <summary>
    /// Clears and redraws this unit's ranges for its current state; skipped while the AI is acting.
    /// </summary>
    public void RefreshSelect()
    {
		if (AIPlayer.Instance.Active) {
			return;
		}
        HighlighMovement(false, MovementLeft, row, column);
        HighLightAttack(false, 0, row, column);
        HighlighMovement(true, MovementLeft, row, column);
        HighLightAttack(true, 0, row, column);
    }

	/// <summary>
	/// Depth-first flood of reachable hexes. length is the steps still available, so a hex's cost
	/// is MovementLeft minus length; visitedHex keeps the lowest cost found and a hex reached again
	/// at a higher cost is dropped. With select false the same area is cleared with highlight 3.
	/// </summary>
	void HighlighMovement(bool select, int length, int currentRow, int currentColumn)
	{
		// AI units draw nothing, and a negative length ends the branch.
		if (nationType == AIPlayer.Instance.nation) {
			return;
		}

		if(length < 0)
			return;

		// Tanks and artillery reach no further than their fuel: with MovementLeft 3 and fuel 1 the
		// walk starts with length 1.
		if(unitType == UnitType.Tank || unitType == UnitType.Artilery)
		{
			if(length > fuel)
				length = fuel;
		}

        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100)
			return;

		// Prune a hex already reached more cheaply; an equal cost passes, so ties are walked
		// again.
		if (visitedHex[currentRow, currentColumn] < MovementLeft - length)
			return;

        // Reaching the unit's own hex starts a fresh walk.
        if (currentColumn == column && row == currentRow)
			ClearVisits();

        visitedHex[currentRow, currentColumn] = MovementLeft - length;

        // When selecting, the unit's own hex is not drawn; other reached hexes are classified by
        // HexMap.IsValidHighlightHex.
        if (length < MovementLeft)
        {
            if (!select)
            {
                theMap.HighlightHex(3, currentRow, currentColumn);
            }
            else if (currentColumn != column || currentRow != row)
            {
                // 0 ends the branch; 1 and 6 are drawn with 0 and walked through; 2, 7 and 8,
                // which HighLightAttack pairs with infantry, tank and artillery range, stop the
                // walk, except 8 on a bridge hex, which is walked through; 3 is drawn with 1 and
                // stops; 4 and 5 are drawn with 0 and stop.
                int tileType = theMap.IsValidHighlightHex(currentRow, currentColumn);
                if (tileType == 0)
                    return;
                if (tileType == 1 || tileType == 6)
                    theMap.HighlightHex(0, currentRow, currentColumn);
                if (tileType == 2 || tileType == 7 || (tileType == 8 && !HexMap.Instance.IsBridge(currentRow, currentColumn)))
                    //don't allow infantry to pass through enemy tanks without attacking
                    return;
                if (tileType == 3 || (tileType == 2 && isDoneAttackingThisTurn)) // (can't be tank, because value can't be 7 if isDoneAttacking is true
                {
                    theMap.HighlightHex(1, currentRow, currentColumn);
                    return;
                }
                if (tileType == 4)
                {
                    //ally unit is on that hex
                    theMap.HighlightHex(0, currentRow, currentColumn);
                    return;
                }

                if (tileType == 5)
                {
                    //battle and run
                    theMap.HighlightHex(0, currentRow, currentColumn);
                    return;
                }
            }
        }
		// Out of steps: no neighbours.
		if (length == 0)
			return;

		// Six neighbours on an offset grid: four straight ones, then the two diagonals on the
		// column+1 side for odd rows and on the column-1 side for even rows.
		HighlighMovement(select, length - 1, currentRow - 1, currentColumn);
		HighlighMovement(select, length - 1, currentRow, currentColumn - 1);
		HighlighMovement(select, length - 1, currentRow + 1, currentColumn);

		HighlighMovement(select, length - 1, currentRow, currentColumn + 1);
		if (currentRow % 2 == 1)
		{
			HighlighMovement(select, length - 1, currentRow - 1, currentColumn + 1);
			HighlighMovement(select, length - 1, currentRow + 1, currentColumn + 1);
		}
		else
		{
			HighlighMovement(select, length - 1, currentRow - 1, currentColumn - 1);
			HighlighMovement(select, length - 1, currentRow + 1, currentColumn - 1);
		}
	}

	/// <summary>
	/// Marks each hex within the unit's largest attack range through HighlightAttackHex with its
	/// last argument true, counting distance up from 0 and walking the same six neighbours as
	/// HighlighMovement.
	/// </summary>
	void HighLightEnemyRange(bool select, int length, int currentRow, int currentColumn)
	{
		if (isTransport)
			return;
		if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100)
			return;

		if (visitedHex[currentRow, currentColumn] < length)
			return;

		if (currentColumn == column && row == currentRow)
			ClearVisits();

		HexMap.Instance.HighlightAttackHex(select, currentRow, currentColumn, true);

		// Stop spreading once the distance reaches all three ranges.
		if (length >= DamageRangeTank && length >= DamageRangeInfantry && length >= DamageRangeArtilery)
				return;

		HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn);
		HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn);
		HighLightEnemyRange(select, length + 1, currentRow, currentColumn - 1);

		HighLightEnemyRange(select, length + 1, currentRow, currentColumn + 1);
		if (currentRow % 2 == 1)
		{
			HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn + 1);
			HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn + 1);
		}
		else
		{
			HighLightEnemyRange(select, length + 1, currentRow - 1, currentColumn - 1);
			HighLightEnemyRange(select, length + 1, currentRow + 1, currentColumn - 1);
		}
	}

	/// <summary>
	/// Queue entry for the breadth-first walks: row in x, column in y, and the hex distance from
	/// the unit.
	/// </summary>
	struct pos {
		public int x, y;
		public int length;
		public pos(int a, int b, int c) {
			x = a;
			y = b;
			length = c;
		}
	};
	/// <summary>
	/// Shared by HighLightAttack, CheckEnemySurroundings and AddHexagonsToWatch, which each rebuild
	/// them at the start; -1000 marks an unseen hex, and IsMoveValid treats any negative entry as
	/// unseen.
	/// </summary>
	Queue<pos> pos1;
	int[,] visitedHex1;



	/// <summary>
	/// Breadth-first walk from the unit's own row and column that draws its attack range and marks
	/// enemies it can hit; the parameters other than select only feed the first checks. Since the
	/// queue yields hexes in order of distance, the walk ends as a whole at the first hex beyond
	/// all three ranges and draws the range border.
	/// </summary>
	void HighLightAttack(bool select, int length, int currentRow, int currentColumn)
	{
		if (nationType == AIPlayer.Instance.nation) {
			return;
		}

		if (isTransport)
			return;

		// A unit that has already attacked draws nothing when selecting, but still clears when
		// deselecting.
		if (isDoneAttackingThisTurn && select)
			return;
		
		if ( (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) )
			return;
		pos1 = new Queue<pos>();
		int start0 = row;
		int start1 = column;
		pos1.Clear ();
		visitedHex1 = new int[50,50];
		for(int i = 0; i < 50; i++) {
			for(int j = 0; j < 50; j++) 
				visitedHex1 [i, j] = -1000;
		}
		pos1.Enqueue (new pos(row, start1, 0));
		// The start hex is marked with distance 0 so it is never queued again.
		visitedHex1 [start0, start1] = 0;
		while (pos1.Count > 0) {
			pos now = pos1.Dequeue ();
			// With infantry range 3 and tank and artillery range 2, the first dequeued hex at
			// distance 4 ends the walk.
			if (now.length > DamageRangeTank && now.length > DamageRangeInfantry && now.length > DamageRangeArtilery)
			{
				HexMap.Instance.HighLightAttackBorder (select, 3, false);
				return;
			}

			int tileType = HexMap.Instance.IsValidHighlightHex(now.x, now.y);
			HexMap.Instance.HighlightAttackHex(select, now.x, now.y, false);
			// Deselecting clears each hex in range and hides any attack preview, passing distance
			// 10000 to ShowAttackable.
			if (!select)
			{ 
                HexMap.Instance.HighlightHex(3, now.x, now.y);
				HexMap.Instance.ShowAttackable(select, now.x, now.y, 10000, false);
			}
			else if (now.length > 0)
            {
				int LOS = 0;
                // Enemy hexes 2, 7 and 8 are checked against the infantry, tank and artillery
                // ranges. GetLOS 0 blocks unless the unit is artillery or mobile artillery; 1
                // marks an indirect shot, drawn with 11 and sent to the preview as broken-arrow
                // unless the unit is mobile artillery. Special-ability and sniper modes draw 7 and
                // 1 instead.
                if (tileType == 2 && !isDoneAttackingThisTurn && now.length <= DamageRangeInfantry && ammo > 0)
                {
                    if ((LOS = HexMap.Instance.GetLOS(row, column, now.x, now.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    { //no shots across arty lines
                        theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : (LOS == 1 ? 11 : 2), now.x, now.y);
                        theMap.ShowAttackable(select, now.x, now.y, now.length, LOS == 1 && !isMobileArtilery);
                    }
                }
                if (tileType == 7 && !isDoneAttackingThisTurn && now.length <= DamageRangeTank && ammo > 0)
                {
                    if ((LOS = HexMap.Instance.GetLOS(row, column, now.x, now.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    { //no shots across arty lines

                        theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : (LOS == 1 ? 11 : 2), now.x, now.y);
                        theMap.ShowAttackable(select, now.x, now.y, now.length, LOS == 1 && !isMobileArtilery);
                    }
                }
                if (tileType == 8 && !isDoneAttackingThisTurn && now.length <= DamageRangeArtilery && ammo > 0)
                {
                    if ((LOS = HexMap.Instance.GetLOS(row, column, now.x, now.y, isSPG)) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                    {
                        theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : (LOS == 1 ? 11 : 2), now.x, now.y);
                        theMap.ShowAttackable(select, now.x, now.y, now.length, LOS == 1 && !isMobileArtilery);
                    }
                }
                // Hex type 3, and infantry or tank enemies while the unit has attacked or has no
                // ammo, are drawn with 1.
                if (tileType == 3 || ((tileType == 2 || tileType == 7) && (isDoneAttackingThisTurn || ammo < 1)))
                    theMap.HighlightHex(1, now.x, now.y);
            }

			//down
			if (IsMoveValid(now.x - 1, now.y)) {
				visitedHex1 [now.x - 1, now.y] = now.length + 1;
				pos1.Enqueue (new pos (now.x - 1, now.y, now.length + 1));
			}

			//up
			if (IsMoveValid(now.x + 1, now.y)) {
				visitedHex1 [now.x + 1, now.y] = now.length + 1;
				pos1.Enqueue (new pos (now.x + 1, now.y, now.length + 1));
			}

			//left
			if (IsMoveValid(now.x, now.y - 1)) {
				visitedHex1 [now.x, now.y - 1] = now.length + 1;
				pos1.Enqueue (new pos (now.x, now.y - 1, now.length + 1));
			}

			//right
			if (IsMoveValid(now.x, now.y + 1)) {
				visitedHex1 [now.x, now.y + 1] = now.length + 1;
				pos1.Enqueue (new pos (now.x, now.y + 1, now.length + 1));
			}

			if (now.x % 2 == 0) {
				if (IsMoveValid(now.x - 1, now.y - 1))
				{
					visitedHex1[now.x - 1, now.y - 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x - 1, now.y - 1, now.length + 1));
				}
				if (IsMoveValid(now.x + 1, now.y - 1))
				{
					visitedHex1[now.x + 1, now.y - 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x + 1, now.y - 1, now.length + 1));
				}
			} else {
				if (IsMoveValid(now.x - 1, now.y + 1))
				{
					visitedHex1[now.x - 1, now.y + 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x - 1, now.y + 1, now.length + 1));
				}
				if (IsMoveValid(now.x + 1, now.y + 1))
				{	
					visitedHex1[now.x + 1, now.y + 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x + 1, now.y + 1, now.length + 1));
				}
			}
		}
	}

	/// <summary>
	/// Recursive form of the attack drawing, carrying distance in length, pruning through
	/// visitedHex and drawing no separate code for indirect shots.
	/// </summary>
	void HighLightAttack1(bool select, int length, int currentRow, int currentColumn)
	{
		if (nationType == AIPlayer.Instance.nation) {
			return;
		}

		if (isTransport)
			return;

		if (isDoneAttackingThisTurn && select)
			return;
		
		if ( (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100) )
			return;

		if (visitedHex[currentRow, currentColumn] < length)
			return;

		if (currentColumn == column && row == currentRow)
			ClearVisits();

		HexMap.Instance.HighlightAttackHex(select, currentRow, currentColumn, false);

		visitedHex[currentRow, currentColumn] = length;
		if (!select)
		{ 
            theMap.HighlightHex(3, currentRow, currentColumn);
			theMap.ShowAttackable(select, currentRow, currentColumn, 10000, false);
		}
		else if (currentColumn != column || currentRow != row)
		{
			int tileType = theMap.IsValidHighlightHex(currentRow, currentColumn);

            if (tileType == 2 && !isDoneAttackingThisTurn && length <= DamageRangeInfantry && ammo > 0)
            {
                if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                { //no shots across arty lines
                    theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                    theMap.ShowAttackable(select, currentRow, currentColumn, length, false);
                }
            }
            if (tileType == 7 && !isDoneAttackingThisTurn && length <= DamageRangeTank && ammo > 0)
            {
                if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                { //no shots across arty lines
                    theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                    theMap.ShowAttackable(select, currentRow, currentColumn, length, false);
                }
            }
            if (tileType == 8 && !isDoneAttackingThisTurn && length <= DamageRangeArtilery && ammo > 0)
            {
                if (HexMap.Instance.GetLOS(row, column, currentRow, currentColumn, isSPG) > 0 || unitType == UnitType.Artilery || isMobileArtilery)
                {
                    theMap.HighlightHex(AttackModifiers.isSpecialAbility ? 7 : AttackModifiers.isSniperAttack ? 1 : 2, currentRow, currentColumn);
                    theMap.ShowAttackable(select, currentRow, currentColumn, length, false);
                }
            }
            if (tileType == 3 || ((tileType == 2 || tileType == 7) && (isDoneAttackingThisTurn || ammo < 1)))
				theMap.HighlightHex(1, currentRow, currentColumn);
		}

		if (length >= DamageRangeTank && length >= DamageRangeInfantry && length >= DamageRangeArtilery)
			return;

		HighLightAttack(select, length + 1, currentRow - 1, currentColumn);
		HighLightAttack(select, length + 1, currentRow + 1, currentColumn);
		HighLightAttack(select, length + 1, currentRow, currentColumn - 1);

		HighLightAttack(select, length + 1, currentRow, currentColumn + 1);
		if (currentRow % 2 == 1)
		{
			HighLightAttack(select, length + 1, currentRow - 1, currentColumn + 1);
			HighLightAttack(select, length + 1, currentRow + 1, currentColumn + 1);
		}
		else
		{
			HighLightAttack(select, length + 1, currentRow - 1, currentColumn - 1);
			HighLightAttack(select, length + 1, currentRow + 1, currentColumn - 1);
		}
		if (length == 0) {
			HexMap.Instance.HighLightAttackBorder (select, 3, false);
		}
	}

    /// <summary>
    /// Draws an anti-aerial unit's reach with highlight 1, or clears it with 3. With the defaults,
    /// length -100 marks the top call, which starts from the unit's hex and clears visitedHex;
    /// recursive calls pass real values. Fogged hexes stop the spread, and reach is the larger of
    /// the tank and infantry ranges.
    /// </summary>
    public void HighlightCoverage(bool select, int length = -100, int currentRow = -100, int currentColumn = -100)
    {
        if (!isAntiAerial)
            return;

        if (gameObject == null)
            return;

        if (length == -100)
        {
            length = 0;
            currentRow = row;
            currentColumn = column;
            ClearVisits();
        }

        if (HexMap.Instance.IsUnderFog(currentRow, currentColumn))
            return;

        if (currentColumn < 0 || currentRow < 0 || currentColumn >= 100 || currentRow >= 100)
            return;

        if (visitedHex[currentRow, currentColumn] < length)
            return;
        visitedHex[currentRow, currentColumn] = length;
        if (!select)
        {
            theMap.HighlightHex(3, currentRow, currentColumn);
        }
        else if (currentColumn != column || currentRow != row)
        {
            theMap.HighlightHex(1, currentRow, currentColumn);
        }

        if (length >= DamageRangeTank && length >= DamageRangeInfantry)
            return;
        HighlightCoverage(select, length + 1, currentRow - 1, currentColumn);
        HighlightCoverage(select, length + 1, currentRow + 1, currentColumn);
        HighlightCoverage(select, length + 1, currentRow, currentColumn - 1);

        HighlightCoverage(select, length + 1, currentRow, currentColumn + 1);
        if (currentRow % 2 == 1)
        {
            HighlightCoverage(select, length + 1, currentRow - 1, currentColumn + 1);
            HighlightCoverage(select, length + 1, currentRow + 1, currentColumn + 1);
        }
        else
        {
            HighlightCoverage(select, length + 1, currentRow - 1, currentColumn - 1);
            HighlightCoverage(select, length + 1, currentRow + 1, currentColumn - 1);
        }
    }

	/// <summary>
	/// Gate for first attacks and return fire: refuses while dying, with no ammo, in truck form,
	/// beyond this unit's range for the target's type, for a first attack after one was made this
	/// turn, for return fire without ReturnFire or when barred from retaliating, and, except for
	/// artillery and mobile artillery, without line of sight.
	/// </summary>
	public bool CanAttack(WarUnit target, int attackRange, bool firstAttack)
	{
		if (isDying)
			return false;

		if (ammo < 1)
			return false;
		if (isTransport)
			return false;

		if (!firstAttack && cannotRetaliate)
			return false;
		if (target.unitType == UnitType.Tank && attackRange > DamageRangeTank)
			return false;
		if (target.unitType == UnitType.Infantry && attackRange > DamageRangeInfantry)
			return false;
		if (target.unitType == UnitType.Artilery && attackRange > DamageRangeArtilery)
			return false;

		// The object named Fw190 also cannot return fire once it has attacked this turn.
		if (firstAttack || name == "Fw190")
		{
			if (AttackedThisTurn())
				return false;
		}

		if (!firstAttack && !combatState.IsEnabled(CombatStates.ReturnFire))
			return false;

		if (unitType != UnitType.Artilery && !isMobileArtilery)
        {
            if (HexMap.Instance.GetLOS(row, column, target.row, target.column, isSPG) == 0)
            {
                return false;
            }
        }
		return true;
	}

    /// <summary>
    /// Any type other than infantry or tank uses the artillery table.
    /// </summary>
    private float CalcDamage(UnitType target, int attackRange)
    {
        if (target == UnitType.Infantry)
            return DamageInfantry(attackRange);
        else
            if (target == UnitType.Tank)
                return DamageTank(attackRange);
            else
                return DamageArtilery(attackRange);
    }


    /// <summary>
    /// Yielding inside this coroutine does not pause a caller that only starts it.
    /// </summary>
    IEnumerator WaitASec(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
    }

    /// <summary>
    /// Turns the sprite one facing frame at a time toward the target, or back to the facing saved
    /// before the last turn when target is null. Attack yields on it, so firing waits until the
    /// turn ends.
    /// </summary>
    public IEnumerator RotateTowardsTarget(WarUnit target)
    {
		if (isBuilding)
			yield break;

        int desiredSprite = 0;
        if (target != null)
        {
            // Facing from the normalised map direction: level or downward targets (y at most 0.01)
            // map to frames 0 to 6 sweeping from right to left, upward ones to 11 down to 7 by x.
            // A target straight right gives frame 0; straight up has x 0, above -0.22, so frame 9.
            Vector3 dir = theMap.GetMapPos(target.row, target.column) - theMap.GetMapPos(row, column);
            dir.Normalize();
            if (dir.y <= 0.01f)
            {
                if (dir.x > 0.99f)
                {
                    desiredSprite = 0;
                }
                else
                    if (dir.x > 0.66)
                    {
                        desiredSprite = 1;
                    }
                    else
                        if (dir.x > 0.54)
                        {
                            desiredSprite = 2;
                        }
                        else
                            if (dir.x > -0.22)
                            {
                                desiredSprite = 3;
                            }
                            else
                                if (dir.x > -0.55)
                                {
                                    desiredSprite = 4;
                                }
                                else
                                    if (dir.x > -0.66)
                                    {
                                        desiredSprite = 5;
                                    }
                                    else
                                        if (dir.x>= -1)
                                        {
                                            desiredSprite = 6;
                                        }

            }
            else
            {
                if (dir.x > 0.66)
                {
                    desiredSprite = 11;
                }
                else
                    if (dir.x > 0.54)
                    {
                        desiredSprite = 10;
                    }
                    else
                        if (dir.x > -0.22)
                        {
                            desiredSprite = 9;
                        }
                        else
                            if (dir.x > -0.55)
                            {
                                desiredSprite = 8;
                            }
                            else
                            {
                                desiredSprite = 7;
                            }
            }
            // The current facing is saved so RotateTowardsTarget(null) can turn back after firing;
            // the shooting offset is then added modulo 12.
            old_sprite = System.Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
            desiredSprite = (desiredSprite + offsetShootSprite) % 12;
        }
        else
        {
            desiredSprite = old_sprite;
        }
		if (desiredSprite >= 12) {
			desiredSprite -= 12;
		}
		if (desiredSprite < 0) {
			desiredSprite += 12;
		}
        // Turn the short way round a 12-frame circle: from 2 to 9 the gap is 7, more than 6, so
        // the count goes down through 1, 0, 11, 10 to 9, five steps; at speed 2 each waits 0.075
        // s.
        int aux = System.Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
        int di = 1;
        if ( (aux > desiredSprite && aux - desiredSprite < 6) || ( aux < desiredSprite && desiredSprite - aux > 6) )
            di = -1;

		while (aux != desiredSprite)
        {
            aux += di;
            if (aux >= 12)
				aux = 0;
            else if (aux <= -1)
				aux = 11;
			yield return new WaitForSeconds(.15f / turretRotationSpeed);
			if (sprite != null)
            {
                sprite.spriteId = sprite.GetSpriteIdByName(aux.ToString());
            }
        }
    }

	/// <summary>
	/// Same turn for the unit named Kv1Boss, whose facings are frames 24 to 35, wrapping from 35 to
	/// 24, with no shooting offset. The 6-frame rule still picks the short way, since this circle
	/// also has 12 frames.
	/// </summary>
	public IEnumerator RotateTowardsTarget_Kv1Boss(WarUnit target)
	{
		if (isBuilding)
			yield break;

		int desiredSprite = 0;
		if (target != null)
		{
			Vector3 dir = theMap.GetMapPos(target.row, target.column) - theMap.GetMapPos(row, column);
			dir.Normalize();
            if (dir.y <= 0.01f)
			{
				if (dir.x > 0.99f)
				{
					desiredSprite = 31;
				}
				else
					if (dir.x > 0.66)
				{
					desiredSprite = 32;
				}
				else
					if (dir.x > 0.54)
				{
					desiredSprite = 33;
				}
				else
					if (dir.x > -0.22)
				{
					desiredSprite = 34;
				}
				else
					if (dir.x > -0.55)
				{
					desiredSprite = 35;
				}
				else
					if (dir.x > -0.66)
				{
					desiredSprite = 24;
				}
				else
					if (dir.x>= -1)
				{
					desiredSprite = 25;
				}
                
            }
			else
			{
				if (dir.x > 0.66)
				{
					desiredSprite = 30;
				}
				else
					if (dir.x > 0.54)
				{
					desiredSprite = 29;
				}
				else
					if (dir.x > -0.22)
				{
					desiredSprite = 28;
				}
				else
					if (dir.x > -0.55)
				{
					desiredSprite = 27;
				}
				else
				{
					desiredSprite = 26;
				}
			}
			old_sprite = System.Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
		}
		else
		{
			desiredSprite = old_sprite;
		}
		int aux = System.Convert.ToInt32(sprite.Collection.spriteDefinitions[sprite.spriteId].name);
		int di = 1;
		if ( (aux > desiredSprite && aux - desiredSprite < 6) || ( aux < desiredSprite && desiredSprite - aux > 6) )
			di = -1;

		while (aux != desiredSprite)
		{
			aux += di;
			if (aux > 35)
				aux = 24;
			else
				if (aux < 24)
				aux = 35;

			yield return new WaitForSeconds(.15f / turretRotationSpeed);
			if (sprite != null)
			{
				sprite.spriteId = sprite.GetSpriteIdByName(aux.ToString());
			}
		}
	}

    /// <summary>
    /// Plays the sound and visual for a named effect and returns its duration, which
    /// FiringAnimation splits into a wait before and after the hit. fire picks a sound from the
    /// attack modifiers, the unit's own clip or a default by unitType, then an effect by
    /// fireEffectName, flamethrower, unit name, unitType or barrage; shrapnel plays at this unit;
    /// any other name returns 0.
    /// </summary>
    public float ShowEffect(string effName)
    {
        if (effName == "fire")
        {

            if (AttackModifiers.isSniperAttack)
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Sniper);
            else if (AttackModifiers.isATGrenadeAttack)
				SoundManager.Instance.PlayEffect(SoundManager.SoundType.AtGrenade);
            else if (AttackModifiers.isIncendiaryAttack)
                SoundManager.Instance.PlayEffect(SoundManager.SoundType.Molotov);
            else
                if (!string.IsNullOrEmpty(shootingSound))
                    SoundManager.Instance.PlaySound(shootingSound); else
                {
                    if (unitType == UnitType.Infantry)
                        SoundManager.Instance.PlaySound("machine_gun");
                    else
                        SoundManager.Instance.PlaySound("Grenade Explosion-SoundBible.com-2100581469");
                    if (AttackModifiers.isSuppressiveAttack)
						SoundManager.Instance.PlayEffect(SoundManager.SoundType.SuppressionFire);
                }
                

            // The muzzle direction is the angle from the fire point for the current facing to its
            // first child transform; GetComponentsInChildren lists the fire point itself first,
            // hence index 1.
            Vector3 targetPos = Vector3.zero;
            if (!isBuilding)
            {
                targetPos = firepoint[int.Parse(sprite.CurrentSprite.name)].transform.GetComponentsInChildren<Transform>()[1].position;
            }
            else
            {
                // Buildings fire from point 0 whatever their frame.
                return ScrollTextManager.Instance.ShowRifleEffect(firepoint[0].position, fireEffectName);
            }

            // Katusha fire is drawn from the unit to its Target and returns 0, so FiringAnimation
            // applies damage without waiting.
            if (fireEffectName == "Katusha") {
                ScrollTextManager.Instance.ShowKatushaFire(transform.position, Target.transform.position);
                return 0f;
            }
            else if (fireEffectName == "Bf_Mg") 
            {
                return ScrollTextManager.Instance.ShowFireEffectNonRotation(firepoint[int.Parse(sprite.CurrentSprite.name)].position, Utils.AngleSigned(targetPos - firepoint[int.Parse(sprite.CurrentSprite.name)].position, new Vector3(1, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName) / 2f;
            }
            else if (isFlamethrower)
            {
                return ScrollTextManager.Instance.ShowFlamethrower(firepoint[int.Parse(sprite.CurrentSprite.name)].position, Utils.AngleSigned(targetPos - firepoint[int.Parse(sprite.CurrentSprite.name)].position, new Vector3(1, 0, 0), new Vector3(0, 0, 1)));
            }
            else if (name == "Inf_Mg34" || name == "Maxim" || name == "Inf_Paratrooper" || name == "Dp28")
            {
                return ScrollTextManager.Instance.ShowMachineGunEffect(firepoint[int.Parse(sprite.CurrentSprite.name)].position, Target.transform.position,
                    (Target.transform.position - transform.position).normalized, fireEffectName);
            }
            else if (unitType == UnitType.Infantry)
            {
                return ScrollTextManager.Instance.ShowRifleEffect(firepoint[int.Parse(sprite.CurrentSprite.name)].position, fireEffectName);
            }
            else if (name == "Gustav")
            {
                gameObject.GetComponent<GustavScript>().canShoot = true;
                // Gustav marks its GustavScript ready to shoot, and its effect time is doubled.
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[0].position, 300f, fireEffectSpeed, fireEffectName) * 2f;
            }
            else if (AttackModifiers.isBarrageAttack)
            {
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[int.Parse(sprite.CurrentSprite.name)].position, Utils.AngleSigned(targetPos - firepoint[int.Parse(sprite.CurrentSprite.name)].position, new Vector3(1, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName, 1);
            }
            else
            {
                if(!isBuilding)
                return ScrollTextManager.Instance.ShowFireEffect(firepoint[int.Parse(sprite.CurrentSprite.name)].position, Utils.AngleSigned(targetPos - firepoint[int.Parse(sprite.CurrentSprite.name)].position, new Vector3(1, 0, 0), new Vector3(0, 0, 1)), fireEffectSpeed, fireEffectName) / 2f;
            }
        }
        else if (effName == "shrapnel")
        {
            return ScrollTextManager.Instance.ShowShrapnel(transform.position);
        }
        return 0f;
    }

	/// <summary>
	/// Adds coming to the count for the given nation and re-judges the unit against the enemy
	/// count: more than 5 enemies make it surrender, more than 3 flank it. A Russian unit with 4
	/// Germans near is flanked, with 6 it surrenders. Passing 0 re-judges without changing counts.
	/// </summary>
	public void NotifyUnitNear(int coming, Nation nation)
	{
		if (nation == Nation.German)
			germansNearHex += coming;
		else
			russiansNearHex += coming;

        if ((nationType == Nation.Russian && germansNearHex > 5) || (nationType == Nation.German && russiansNearHex > 5))
		{
			// Surrender reuses the death fade: iTween runs a value from 1 to 0 over 1.5 s after
			// 0.5 s, calling DyingAnimation each update for alpha and KillUnit at the end; HexMap
			// is told of the death at once.
			isDying = true;
            ScrollTextManager.Instance.ShowText(transform.position, "Surrendered");
			sprite.spriteId = sprite.GetSpriteIdByName("dead");
			HexMap.Instance.NotifyDeath(row, column);
			
			Hashtable hash = new Hashtable();

			hash.Add("from", 1f);
			hash.Add("to", 0f);
			hash.Add("delay", 0.5f);
			hash.Add("time", 1.5f);
			hash.Add("easetype", iTween.EaseType.easeInExpo);
			hash.Add("onupdate", "DyingAnimation");
			hash.Add("oncomplete", "KillUnit");

			iTween.ValueTo(gameObject, hash);

		}
		else if ((nationType == Nation.Russian && germansNearHex > 3) || (nationType == Nation.German && russiansNearHex > 3))
        {
            // The Flanked text shows only when the state turns on.
            if (!flanked)
            {
                ScrollTextManager.Instance.ShowText(transform.position, "Flanked");
            }
            flanked = true;
        }
        else
            flanked = false;
	}
    /// <summary>
    /// Redraws or clears this unit's movement and attack highlights and the shared selection
    /// marker, only on the human player's turn. When selecting it first lets HexMap advance its
    /// queue and stops unless HexMap.WhatIsSelected returns 1 for this unit.
    /// </summary>
    void ReHighLighting(bool select)
    {
		if (!HumanPlayer.Instance.Active) {
			return;
		}

        if(select)
        {
            HexMap.Instance.SelectUnitInQueue();
            if (HexMap.Instance.WhatIsSelected(this) != 1)
            {
                return;
            }
        }
        HighlighMovement(select, MovementLeft, row, column);
        HighLightAttack(select, 0, row, column);
        if(select == false)
            SelectedUnitPrefab.Instance.Deselect();
        else
            SelectedUnitPrefab.Instance.SelectUnit(this);
    }

    /// <summary>
    /// Plays recoil and fire, applies the hit halfway through the effect, then any follow-up
    /// effects. It relies on aux1, aux2 and calculatedDamage set by Attack just before it starts.
    /// </summary>
    public IEnumerator FiringAnimation(WarUnit target)
    {
		if (!isBuilding)
		{
			// Recoil for tanks and artillery: a shove of 1/40 of a unit vector away from the
			// target (a quarter of that for Pz2) over 0.2 s with a bounce, then back over 0.6 s
			// after a 0.2 s delay.
			Vector3 dir = theMap.GetMapPos(target.row, target.column) - theMap.GetMapPos(row, column);
			dir.Normalize();
			dir /= -40;
			if (name == "Pz2")
				dir /= 4f;
			Hashtable hash = new Hashtable();
			hash.Add("amount", dir);
			hash.Add("time", .2f);
			hash.Add("easetype", iTween.EaseType.easeOutBounce);
			if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
				iTween.MoveBy(gameObject, hash);
			Hashtable hash2 = new Hashtable();
			hash2.Add("amount", -dir);
			hash2.Add("time", .6f);
			hash2.Add("delay", .2f);
			hash2.Add("easetype", iTween.EaseType.linear);
			if (unitType == UnitType.Tank || unitType == UnitType.Artilery)
				iTween.MoveBy(gameObject, hash2);
		}
        float kiki = ShowEffect("fire");
        yield return new WaitForSeconds(kiki / 2f);
        // On a hit the target takes per-member damage times this unit's members rounded up: 20 per
        // member from 7.4 members is 20 times 8, 160. multiplier keeps what RecieveDamage returns,
        // the members lost or the whole strength on a kill, for XP in Attack.
        if (aux1 < aux2)
		{
			multiplier = target.RecieveDamage(calculatedDamage * Mathf.CeilToInt(unitSize));
		}
		// Artillery, mobile artillery and the Mortar show shrapnel on the target 0.4 s later.
		if (unitType == UnitType.Artilery || isMobileArtilery || name == "Mortar")
        {
            yield return new WaitForSeconds(0.4f);
            target.ShowEffect("shrapnel");
        }
        if (AttackModifiers.isIncendiaryAttack)
        {
            ScrollTextManager.Instance.ShowBurningEffect(target.transform.position);
            yield return new WaitForSeconds(2.5f);
        }
		// GOLIATH destroys itself after firing: 10000 unmitigable damage, then its renderer is
		// hidden.
		if (name == "GOLIATH")
		{
			HexMap.Instance.SelectWarUnit(row, column, false);
			RecieveDamage(10000f, false);
			GetComponent<Renderer>().enabled = false;
		}
		yield return new WaitForSeconds(kiki / 2f);
    }

    /// <summary>
    /// One side of an exchange. A first attack sets roles and targets, fires, then yields on the
    /// target's Attack with firstAttack false as return fire. Each call ends by committing its own
    /// unit's damage through ApplyDamageResult, so the defender's loss is applied inside the
    /// return-fire call and the attacker's after it. If CanAttack refuses, the target is set idle
    /// and only the damage commit runs.
    /// </summary>
    public IEnumerator Attack(WarUnit target, bool firstAttack, int attackRange)
    {
		Target = target;
        if (firstAttack)
        {
            isAttacker = true;
            target.isAttacker = false;
            isBrokenArrowAttack = false;
            target.isBrokenArrowAttack = false;
            isCriticalHit = false;
            target.isCriticalHit = false;
            target.Target = this;
        }
        if (CanAttack(target, attackRange, firstAttack))
        {
            IsIdle = false;
            UndoSystem.Instance.Reset();
            interfaceUnit.SetAbility(1, false);
            interfaceUnit.SetAbility(2, false);
            if ((bool)selectionIcon2)
                selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");
            // AI attacks pause 0.8 s before turning.
            if (nationType == AIPlayer.Instance.nation)
            {
                yield return new WaitForSeconds(.8f);
            }

            ReHighLighting(false);

            // The turn reads the shown facing frame, which the camouflage frame is not; a unit
            // firing from cover turns from frame 2, as one firing on its watched hex does.
            if (isCamouflaged)
                sprite.spriteId = sprite.GetSpriteIdByName("2");
            yield return StartCoroutine(RotateTowardsTarget(target));
            if (isCamouflaged)
            {
                IsCamouflaged = false; // first shoot at full power
            // Damage uses the range-1 table entry whatever the distance.
            calculatedDamage = CalcDamage(target.unitType, 1);
			}
            else
                calculatedDamage = CalcDamage(target.unitType, attackRange);


			// Damage steps multiply in order: return fire 0.8, smoke on the target 0.1, flanked
			// target 2, indirect line of sight (GetLOS 1) 0.5 for direct-fire units. A table value
			// of 40 fired back at a flanked target over indirect sight gives 40 x 0.8 x 2 x 0.5 =
			// 32.
			if (!firstAttack) {
				calculatedDamage *= 0.8f;
			}

            if (Target.combatState.IsEnabled(CombatStates.SmokeScreen))
                calculatedDamage *= .1f;
            if (Target.flanked)
                calculatedDamage *= 2.0f;
            if (HexMap.Instance.GetLOS(row, column, target.row, target.column, isSPG) == 1 && unitType != UnitType.Artilery && !isMobileArtilery)
            {
                isBrokenArrowAttack = true;
                calculatedDamage *= .5f;
            }

			// Hit roll: Random.Range(0, 100) % 10 lands in 0 to 10 and hits below Accuracy / 10,
			// so accuracy 75 hits when the roll is under 7.5, about three times in four. At range
			// 1 aux1 is -1, a sure hit.
			aux1 = UnityEngine.Random.Range(0f, 100f) % 10f;
			aux2 = Accuracy/10f;
			if (attackRange == 1)
			{
				aux1 = -1f;
			}

			if (aux1 < aux2 || (PlayerPrefs.GetInt("missedHit" + nationType.ToString()) == 1 && nationType == Nation.German))
			{
				// A German shot after a miss hits whatever the roll, so FiringAnimation and the XP
				// step must see a hit too.
				aux1 = -1f;
				if (nationType == Nation.German)
					PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 0);
				// Critical roll: an integer 0 to 99 whose tens digit is even and ones digit 0,
				// that is 0, 20, 40, 60 or 80, 5 chances in 100. It needs the nation's criticalHit
				// flag at 0 and sets it, so two criticals cannot come back to back; a German
				// non-critical hit clears the flag.
				float probCritial = UnityEngine.Random.Range (0, 100);
				if ((int)probCritial/10 % 2 == 0 && (int)probCritial % 10 == 0 && PlayerPrefs.GetInt("criticalHit" + nationType.ToString()) == 0) {
					isCriticalHit = true;
					PlayerPrefs.SetInt("criticalHit" + nationType.ToString(), 1);
					calculatedDamage *= 2f;
					if (target.unitType == UnitType.Infantry)
					{
						ScrollTextManager.Instance.ShowText(target.transform.position, "Routed");
					}
					else
					{
						ScrollTextManager.Instance.ShowText(target.transform.position, "Penetrated");
					}
					// After a critical, the next German shot is forced to hit through missedHit.
					if (nationType == Nation.German)
						PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 1);

					// Setting the target's deflectedHit flag makes its next mitigable
					// RecieveDamage skip the deflection roll and clear the flag, unless it is a
					// Hetzer or Js2; after a critical that is this very hit, after a miss the next
					// one.
					PlayerPrefs.SetInt("deflectedHit" + target.nationType.ToString(), 1);
				}
				else
				{
					if(nationType == Nation.German)
						PlayerPrefs.SetInt("criticalHit" + nationType.ToString(), 0);
				}

                // Barrage and suppressive modifiers add their state to a target that was hit.
                if (AttackModifiers.isBarrageAttack)
                    target.combatState.Enable(CombatStates.ShellShocked);
                if (AttackModifiers.isSuppressiveAttack)
                    target.combatState.Enable(CombatStates.Supressed);
			}
			else
			{
                
				if (nationType == Nation.German)
					PlayerPrefs.SetInt("missedHit" + nationType.ToString(), 1);
				PlayerPrefs.SetInt("deflectedHit" + target.nationType.ToString(), 1);
			}

            yield return StartCoroutine(FiringAnimation(target));
		// XP, for German units, is damage per member times members lost: 20 with 3 lost gives 60.
		if (aux1 < aux2)
		{
            if (nationType == WarUnit.Nation.German) { //highscores cannot be influenced by AI
		        xp += calculatedDamage * multiplier;
		        PlayerProfile.Instance.AddXP(gameObject, calculatedDamage * multiplier);
		    }
		}
		else
		{
            if (nationType == Nation.Russian)
            {
                Console.Instance.AddEvent(printableName + " missed.");
            }
            else
            {
                Console.Instance.AddEvent("<color=#960000ff>" + printableName + " missed. </color>");
            }
			ScrollTextManager.Instance.ShowText(transform.position, "Missed");
		}
			// Ammo is spent hit or miss, by AttackModifiers.AmmoMultiplier.
			ammo -= AttackModifiers.AmmoMultiplier;

            yield return StartCoroutine(RotateTowardsTarget(null)); //first attacker has no target, after attack he rotates back

            // Only the first attacker runs return fire and the initiative rule; a return-fire call
            // instead counts toward combat fatigue through Retaliate.
            if (firstAttack)
            {
                if (cannotMoveAfterShoot)
					movementLeft = -3;
                if (target != null)
                {
                    yield return StartCoroutine(target.Attack(this, false, attackRange));
                }
                isDoneAttackingThisTurn = true;

                // Initiative: if the exchange left the target dying and this unit is not artillery
                // and has initiative, it may attack again this turn.
                if (target != null && target.isDying && unitType != UnitType.Artilery && unitType != UnitType.Artilery && hasInitiative)//if it killed, round2
                {
                    ScrollTextManager.Instance.ShowText(this.transform.position, "Initiative");

					if (PlayerPrefs.GetInt("bubbleInfo_initiative") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
					{
						PlayerPrefs.SetInt("bubbleInfo_initiative", 1);
						BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_initiative"), transform.position, "Initiative");
					}
					isDoneAttackingThisTurn = false; 
                }
                // Non-persistent ability modifiers end with the exchange.
                AttackModifiers.Reset(false);
            }
            else
            {
				combatState.Retaliate();
            }
            // Commits the damage this unit took, from return fire or, in the return-fire call,
            // from the first attack.
            ApplyDamageResult();
           
            // A first attacker that lives and may still attack redraws its highlights unless
            // HexMap selected another queued unit.
            if (firstAttack && !HexMap.Instance.SelectUnitInQueue() && !isDying)
                if (!isDoneAttackingThisTurn)
                    ReHighLighting(true);
            if (AIPlayer.Instance.Active)
            {
                SelectedUnitPrefab.Instance.Deselect();
            }
        }
        else
        {
            DebugVerbose("Cannot attack: " + target);
            DebugVerbose("Setting target idle: " + target.name);
            // No attack: the target is released and damage already taken by this unit is still
            // committed.
            target.IsIdle = true;
            ApplyDamageResult();
        }
    }

	/// <summary>
	/// Plays frames 12 to 23 at twelve per second, one second in all, then returns to frame 2 and
	/// shows Dodge.
	/// </summary>
	IEnumerator DoDodgeAnimation()
	{
		for(int i = 12; i <= 23; i++)
		{
			sprite.spriteId = sprite.GetSpriteIdByName(i.ToString());
			yield return new WaitForSeconds(1f/12f);
		}
		sprite.spriteId = sprite.GetSpriteIdByName(2.ToString());

		ScrollTextManager.Instance.ShowText(this.transform.position, "Dodge");
	}

	/// <summary>
	/// Results of this unit's latest shot, shared by Attack, FiringAnimation and the target's
	/// RecieveDamage, which reads isBrokenArrowAttack and isCriticalHit through Target for its log
	/// text. aux1 is the roll and aux2 the threshold; a hit is aux1 below aux2.
	/// </summary>
	float aux1;
	float aux2;
	float calculatedDamage;
	bool isBrokenArrowAttack = false;
    bool isCriticalHit = false;
	float multiplier;
    /// <summary>
    /// Turns incoming HP damage into a new strength in unitSizeAux and logs it, committing it at
    /// once only on a kill. Returns the members lost, the whole unitSize on a kill, or 0 when
    /// dodged or deflected. mitigableDamage false skips dodge and deflection but not the terrain,
    /// entrenchment and defence divisors.
    /// </summary>
    public float RecieveDamage(float damage, bool mitigableDamage = true)
    {
		string enemyBonusType = string.Empty;
		string brokenArrowString = string.Empty;
		string range = string.Empty;
		string deflect = string.Empty;

		// Log text from the attacker's state: its first set modifier, indirect fire, critical, and
		// range as the Manhattan distance in hundreds of metres, 3 hexes giving 300m.
		if (Target != null)
		{
			if (Target.AttackModifiers.isAPCRAttack)
				enemyBonusType = "(APCR)";
			else if(Target.AttackModifiers.isATGrenadeAttack)
				enemyBonusType = "(AT Grenade)";
			else if(Target.AttackModifiers.isBarrageAttack)
				enemyBonusType = "(Barrage)";
			else if(Target.AttackModifiers.isChargeAttack)
				enemyBonusType = "(Charge)";
			else if(Target.AttackModifiers.isIncendiaryAttack)
				enemyBonusType = "(Incendiary)";
			else if(Target.AttackModifiers.isSniperAttack)
				enemyBonusType = "(Sniper)";
			else if(Target.AttackModifiers.isSuppressiveAttack)
				enemyBonusType = "(Suppresive)";
			
			if (Target.isBrokenArrowAttack)
				brokenArrowString = "(indirect)";
            if (Target.isCriticalHit)
                enemyBonusType += " (Critical)";

			range = " " + HexMap.Instance.ManhattanDistance(row, column, Target.row ,Target.column) + "00m";
		}

		// Preference overrides: GOD zeroes damage to German units and ONESHOT sets 10000 on
		// Russian ones.
		if (PlayerPrefs.GetInt("GOD") == 1 && nationType == Nation.German)
		{
			damage = 0f;
		}
		if (PlayerPrefs.GetInt("ONESHOT") == 1 && nationType == Nation.Russian)
		{
			damage = 10000f;
		}
		if (mitigableDamage)
		{
			// Fw190 dodges when a 0 to 10 roll is under 6, 60 percent of the time, and may then
			// not attack this turn.
			float dodgeRand = UnityEngine.Random.Range(0f, 10f);
			if (name == "Fw190" && dodgeRand < 6f)
			{
				StartCoroutine(DoDodgeAnimation());
				isDoneAttackingThisTurn = true;
				return 0f;
			}
			// Kv1Boss deflects its first three mitigable hits; the fourth immobilises it, swapping
			// to frame 4 of the Kv1Boss_Example collection, and still takes damage, as do later
			// hits once the counter is below 0.
			if (name == "Kv1Boss")
			{
				if (kv1Counter == -99)
					kv1Counter = 3;
				if (kv1Counter > 0)
				{
					ScrollTextManager.Instance.ShowText(this.transform.position, "Deflected");
					Console.Instance.AddEvent("<color=#960000ff>" + printableName + " deflected the hit. </color>");
					kv1Counter--;
					return 0f;
				}
				else if (kv1Counter == 0)
				{
					kv1Counter--;
					ScrollTextManager.Instance.ShowText(this.transform.position, "Immobile");
					Console.Instance.AddEvent(printableName + "'s tracks got damaged and is now immobile.");
					sprite.SetSprite(GameObject.Find("Kv1Boss_Example").GetComponent<tk2dSprite>().Collection, 4);
					movementLeft = -3;
				}
			} 
			// Hetzer and Js2 deflect on an integer above 50 that is even, 52 to 98, 24 chances in
			// 100, whatever the deflectedHit flag says.
			if (name == "Hetzer" || name == "Js2")
			{
				int probDef = UnityEngine.Random.Range(0, 100);
				if (probDef > 50 && probDef % 2 == 0)
				{
					ScrollTextManager.Instance.ShowText(this.transform.position, "Deflected");
					if (nationType == Nation.German) {
						Console.Instance.AddEvent (printableName + " deflected the hit.");
					} else {
						Console.Instance.AddEvent ("<color=#960000ff>" + printableName + " deflected the hit. </color>");
					}
					return 0f;
				}
			}
			else if (PlayerPrefs.GetInt("deflectedHit" + nationType.ToString()) == 0)
			{
				if (deflectAgainstTank > 0f && Target != null && Target.unitType == UnitType.Tank)
				{
					int rand = UnityEngine.Random.Range (0, 100);
					if (rand < deflectAgainstTank) {
						ScrollTextManager.Instance.ShowText (this.transform.position, "Deflected");
						PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 1);
						if (PlayerPrefs.GetInt("bubbleInfo_deflect") == 0 && BubbleInfo.Instance != null)
						{
							PlayerPrefs.SetInt("bubbleInfo_deflect", 1);
							BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_deflect"), transform.position, TextManager.GetText("bubbleInfo_deflect_Title"));
						}
						if (nationType == Nation.German) {
							Console.Instance.AddEvent (printableName + " deflected the hit.");
						} else {
							Console.Instance.AddEvent ("<color=#960000ff>" + printableName + " deflected the hit. </color>");
						}
						return 0f;
					}
				}
				else if (deflectAgainstInfantry > 0f && Target != null && Target.unitType == UnitType.Infantry)
				{
					int rand = UnityEngine.Random.Range (0, 100);
					if (rand < deflectAgainstInfantry) {
						ScrollTextManager.Instance.ShowText (this.transform.position, "Deflected");
						PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 1);
						if (nationType == Nation.German) {
							Console.Instance.AddEvent (printableName + " deflected the hit.");
						} else {
							Console.Instance.AddEvent ("<color=#960000ff>" + printableName + " deflected the hit. </color>");
						}
						return 0f;
					}
				}
			}
			else
			{
				PlayerPrefs.SetInt("deflectedHit" + nationType.ToString(), 0);
			}
		}
		// Divisors: terrain bonus, entrenchment 1.25 unless the selected unit is a flamethrower,
		// and this unit's DefenseMultiplier. 300 damage on a 1.5 hex while entrenched becomes 300
		// / 1.5 / 1.25 = 160.
		damage /= HexMap.Instance.GetDefenseBonusAtHex(row, column);
        if (isEntrenched && HexMap.Instance.selectedUnit != null && !HexMap.Instance.selectedUnit.isFlamethrower)
        {
            damage /= 1.25f;
        }
        damage /= AttackModifiers.DefenseMultiplier;
        // HP pool minus damage, turned back into members: 10 members at Health 150 hit for 300
        // leaves 1200 / 150 = 8. The objective tally counts damage capped at the pool.
        float newSize = unitSize * Health - damage;
		ObjectivesManager.Instance.DamageReceived(nationType, (damage < (unitSize * Health)) ? damage : (unitSize * Health));
        unitSizeAux = newSize / Health;
		// Killed: log and commit at once, returning the full strength.
		if (unitSizeAux <= 0)
		{
			float retVal = unitSize;
			if (Target != null)
			{
				if (nationType == Nation.German) {
					Console.Instance.AddEvent ("<color=#960000ff>" + Target.printableName + " attacked" + brokenArrowString + " " + printableName + " from" + range + " for " 
						+ Mathf.FloorToInt (damage) + " damage " + enemyBonusType + ". </color>");
				} else {
					Console.Instance.AddEvent (Target.printableName + " attacked" + brokenArrowString + " " + printableName + " from" + range + " for " 
						+ Mathf.FloorToInt (damage) + " damage " + enemyBonusType + ".");

				}
			}
			ApplyDamageResult();
			return retVal;
		}
		// Hurt smoke for non-infantry below 5 members, added once, detected by looking for a
		// SmokeHurt child.
		if (transform.Find("SmokeHurt") == null && unitSizeAux < maxUnitSize && unitSizeAux < 5 && unitType != UnitType.Infantry)
		{
			ScrollTextManager.Instance.ShowHurtSmoke(true, transform);
		}
        // Losing more than 6 members against the committed unitSize suppresses the unit;
        // SustainLosses in ApplyDamageResult also suppresses at 6 or more.
        if (unitSize - unitSizeAux > 6)
        {
            combatState.Enable(CombatStates.Supressed);
        }

		// isAttacker tells whether this hit came as an attack or as return fire.
		if (!isAttacker) {
			if (Target != null) {
				if (nationType == Nation.German) {
					Console.Instance.AddEvent ("<color=#960000ff>" + Target.printableName + " attacked" + brokenArrowString + " " + printableName + " from" + range + " for " 
						+ Mathf.FloorToInt (damage) + " damage " + enemyBonusType + ". </color>");
				} else {
					Console.Instance.AddEvent (Target.printableName + " attacked" + brokenArrowString + " " + printableName + " from" + range + " for " 
						+ Mathf.FloorToInt (damage) + " damage " + enemyBonusType + ".");

				}
			}
		} else {
			if (Target != null) {
				if (nationType == Nation.German) {
					Console.Instance.AddEvent ("<color=#960000ff>" + Target.printableName + " retaliated" + brokenArrowString + " " + printableName + " from" + range + " for " + Mathf.FloorToInt (damage) + " damage. </color>");
				} else {
					Console.Instance.AddEvent (Target.printableName + " retaliated" + brokenArrowString + " " + printableName + " from" + range + " for " + Mathf.FloorToInt (damage) + " damage.");
				}
			}
		}



		// Reports fatigue or suppression, which stop return fire this turn.
		if (nationType == Nation.Russian) {
			if (combatState.IsEnabled (CombatStates.CombatFatigue)) {
				Console.Instance.AddEvent (printableName + " is now fatigued and won't retaliate this turn.");
			}
			if (combatState.IsEnabled (CombatStates.Supressed)) {
				Console.Instance.AddEvent (printableName + " is now suppressed and won't retaliate this turn.");
			}
		} else {
			if (combatState.IsEnabled (CombatStates.CombatFatigue)) {
				Console.Instance.AddEvent ("<color=#960000ff>" + printableName + " is now fatigued and won't retaliate this turn.</color>");
			}
			if (combatState.IsEnabled (CombatStates.Supressed)) {
				Console.Instance.AddEvent ("<color=#960000ff>" + printableName + " is now suppressed and won't retaliate this turn.</color>");
			}

		}

        return unitSize - unitSizeAux > 0 ? unitSize - unitSizeAux : unitSize;
    }

    /// <summary>
    /// When set, DebugVerbose logs with the turn count and this object as context.
    /// </summary>
    public bool debugVerbose = false;
    public void DebugVerbose(string toPrint)
    {
        if (debugVerbose)
            Debug.Log(ObjectivesManager.Instance.turnsPassed + " " + toPrint, gameObject);
    }

    /// <summary>
    /// Becoming idle asks HexMap to select the next unit in its queue; moves, attacks and deaths
    /// set it to pass control on.
    /// </summary>
    public bool IsIdle
    {
        get { return isIdle; }
        set { isIdle = value; 
            if (value == true)
            {
                DebugVerbose("YES " + name);
                HexMap.Instance.SelectUnitInQueue();
            }
            else
				DebugVerbose("NO " + name);
        }
    }

    /// <summary>
    /// Public wrapper for marking the unit busy through IsIdle.
    /// </summary>
    public void NotIdle()
    {
        IsIdle = false;
    }

	/// <summary>
	/// Goes idle after a pause, 1 s for an AI unit while the AI is active and 0.05 s otherwise; a
	/// German unit that has attacked is then deselected.
	/// </summary>
	IEnumerator beginBeingIdle()
	{
        if (nationType == AIPlayer.Instance.nation && AIPlayer.Instance.Active) {
            yield return new WaitForSeconds(1f);
        } else {
            yield return new WaitForSeconds(0.05f);
        }
		DebugVerbose("Unit is now idle");
		    IsIdle = true;
            if (nationType == Nation.German && isDoneAttackingThisTurn)
                SelectUnit(false);
	}

	/// <summary>
	/// Commits unitSizeAux into unitSize. A surviving unit records losses in combatState, goes idle
	/// after a short delay and checks promotion; a unit at 0 or below reports its death, frees its
	/// Target, deselects and fades out before KillUnit, or hands off to SpecialTrain.
	/// </summary>
	public void ApplyDamageResult()
	{
		if (isDying)
			return;
        // unitSize minus unitSizeAux is this exchange's loss; 6 or more suppresses the unit.
        if (unitSizeAux > 0)
        {
            combatState.SustainLosses(unitSize - unitSizeAux);
        }
		unitSize = unitSizeAux;
		distanceFromDoer = 10000;
		if (unitSize <= 0)
		{
            ObjectivesManager.Instance.UnitDied(nationType);
			IsIdle = true;
			GetComponent<Collider>().enabled = false;
            isDying = true;
            if (Target != null)
				Target.IsIdle = true;

            SelectUnit(false);
			
			HexMap.Instance.NotifyDeath(row, column);
            // Trains with SpecialTrain handle their own death in place of the explosion and fade.
            if (GetComponent<SpecialTrain>() != null)
            {
                GetComponent<SpecialTrain>().NotifyDeath();
            }
            else
            {
                if(Target!= null)
                    ScrollTextManager.Instance.ShowDieEffect(transform.position, (transform.position - Target.transform.position).normalized, unitType != UnitType.Infantry);
                SoundManager.Instance.PlaySound("die_explosion");
                sprite.spriteId = sprite.GetSpriteIdByName("dead");
                Hashtable hash = new Hashtable();
                
                hash.Add("from", 1f);
                hash.Add("to", 0f);
                hash.Add("delay", 0.5f);
                hash.Add("time", 1.5f);
                hash.Add("easetype", iTween.EaseType.easeInExpo);
                hash.Add("onupdate", "DyingAnimation");
                hash.Add("oncomplete", "KillUnit");

                iTween.ValueTo(gameObject, hash);
            }
        }
        else
        {
            StartCoroutine(beginBeingIdle());
            CheckPromotion();
        }
	}

    /// <summary>
    /// iTween update callback: sets the sprite's alpha to the faded value.
    /// </summary>
    void DyingAnimation(float val)
    {
        sprite.color = new Color(1f, 1f, 1f, val);
    }

    /// <summary>
    /// End of the death or surrender fade: clears the unit from its hex in HexMap, tells AIPlayer
    /// of Russian losses, shows a one-time hint for German losses and destroys the object, except
    /// Officer_Car, which opens the documents window instead.
    /// </summary>
    [ContextMenu("Kill unit")]
	void KillUnit()
	{
		HexMap.Instance.NotifyMovedUnit(row, column, false, nationType);
		if (nationType == Nation.Russian)
        {
            isDying = true;
            AIPlayer.Instance.RussianDied();
        }

        if (nationType == Nation.German && PlayerPrefs.GetInt("bubbleInfo_additionalUnits") == 0 && BubbleInfo.Instance != null) 
		{
			PlayerPrefs.SetInt("bubbleInfo_additionalUnits", 1);
			BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_additionalUnits"), transform.position, "AdditionalUnits");
		}
        if (name == "Officer_Car") {
            StartCoroutine(CameraScript.Instance.ShowDocumentsWindow(gameObject));
        } else {
            Destroy(gameObject);
        }
	}

	/// <summary>
	/// Start-of-turn refresh: icons back to fresh frames, combat state counters stepped, all
	/// modifiers reset including persistent ones, ability buttons enabled and movement restored.
	/// </summary>
	public void ResetTurn()
	{
        if ((bool)selectionIcon1)
        {
            selectionIcon1.SetActive(true);
            selectionIcon1.GetComponent<tk2dSprite>().spriteId = selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_a");
        }
        if ((bool)selectionIcon2)
        {
            selectionIcon2.SetActive(true);
            selectionIcon2.GetComponent<tk2dSprite>().spriteId = selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_a");
        }
        combatState.EndTurn();
        AttackModifiers.Reset(true);
        interfaceUnit.SetAbility(1, true);
        interfaceUnit.SetAbility(2, true);
        // Hedgehog, swamp and forest hexes limit the turn to 1 hex; shell shock and an immobilised
        // Kv1Boss allow none.
        if (theMap.IsHedgehogHex(row, column) || theMap.IsSwampHex(row, column) || theMap.IsForestHex(row, column))
        {
            movementLeft = 1;
        }
        else
        {
            movementLeft = MovementRange;
        }
        if (combatState.IsEnabled(CombatStates.ShellShocked))
        {
            movementLeft = -3; //shell shocked
        }
        if (name == "Kv1Boss" && kv1Counter <= 0)
            movementLeft = -3;
        isDoneAttackingThisTurn = false;
		// Units not of the AI's nation standing on a mine lose a fifth of their HP pool each turn,
		// before divisors.
		if (theMap.IsMineHex(row, column) && nationType != AIPlayer.Instance.nation)
		{
			RecieveDamage(Health * unitSize * .2f);
		}

		if (gameObject.GetComponent<AIController>() != null) {
			gameObject.GetComponent<AIController>().movement = 0;
		}
	}

    /// <summary>
    /// Springs a watch: removes this unit's watched hexes, releases the target, leaves the
    /// camouflage frame for frame 2, records the distance and asks HexMap.Action to resolve the
    /// attack.
    /// </summary>
    public void FireOnWatchedHexagon(WarUnit target)
    {
        AddHexagonsToWatch(false);
        target.IsIdle = true;
        sprite.spriteId = sprite.GetSpriteIdByName(2.ToString());
        
        target.distanceFromDoer = HexMap.Instance.ManhattanDistance(row, column, target.row, target.column);
		HexMap.Instance.Action(this, target);
    }

    /// <summary>
    /// True for an in-map hex not yet queued by the current breadth-first walk; bounds come from
    /// HexMap.rows and columns.
    /// </summary>
    bool IsMoveValid(int x, int y)
    {
		if (x < 0 || y < 0 || x >= HexMap.Instance.rows || y >= HexMap.Instance.columns)
			return false;
        return visitedHex1[x, y] < 0;
    }

    /// <summary>
    /// Breadth-first search within 3 hexes for enemies that are not camouflaged; finding one shows
    /// a message and returns false. Returns true once the walk passes distance 3 or runs out of
    /// hexes.
    /// </summary>
    public bool CheckEnemySurroundings()
    {
	        pos1 = new Queue<pos>();
	        visitedHex1 = new int[HexMap.Instance.rows, HexMap.Instance.columns];
	        for (int i = 0; i < HexMap.Instance.rows; i++)
			{
				for (int j = 0; j < HexMap.Instance.columns; j++) 
	           		visitedHex1 [i, j] = -1000;
			}
	        pos1.Enqueue (new pos(row, column, 0));

	        while (pos1.Count > 0)
	        {
	           	pos now = pos1.Dequeue ();
	            if (now.length > 3)
	            {
	                return true;
	            }
                int tileType = HexMap.Instance.IsValidHighlightHex(now.x, now.y);
                // Enemy hex types 2, 7 and 8; HexMap is expected to hold a unit at such a hex.
                if (tileType == 2 || tileType == 7 || (tileType == 8))
                {
                    if (!HexMap.Instance.GetWarUnitAtPos(now.x, now.y).IsCamouflaged)
                    {
                        CameraScript.Instance.ShowMessage("Cannot camouflage. Enemies are nearby.", 0.03f);
                        return false;
                    }
                }

				//down
				if (IsMoveValid(now.x - 1, now.y)) {
					visitedHex1[now.x - 1, now.y] = now.length + 1;
					pos1.Enqueue (new pos (now.x - 1, now.y, now.length + 1));
				}
				
				//up
				if (IsMoveValid(now.x + 1, now.y)) {
					visitedHex1[now.x + 1, now.y] = now.length + 1;
					pos1.Enqueue (new pos (now.x + 1, now.y, now.length + 1));
				}
				
				//left
				if (IsMoveValid(now.x, now.y - 1)) {
					visitedHex1[now.x, now.y - 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x, now.y - 1, now.length + 1));
				}			
				
				//right
				if (IsMoveValid(now.x, now.y + 1)) {
					visitedHex1[now.x, now.y + 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x, now.y + 1, now.length + 1));
				}			
				
				if (now.x % 2 == 0) {
                    if (IsMoveValid(now.x - 1, now.y - 1))
                    {
						visitedHex1[now.x - 1, now.y - 1] = now.length + 1;
						pos1.Enqueue (new pos (now.x - 1, now.y - 1, now.length + 1));
					}
                    if (IsMoveValid(now.x + 1, now.y - 1))
                    {
						visitedHex1[now.x + 1, now.y - 1] = now.length + 1;
						pos1.Enqueue (new pos (now.x + 1, now.y - 1, now.length + 1));
					}
				} else {
					if (IsMoveValid(now.x - 1, now.y + 1))
                    {
						visitedHex1[now.x - 1, now.y + 1] = now.length + 1;
						pos1.Enqueue (new pos (now.x - 1, now.y + 1, now.length + 1));
					}
                    if (IsMoveValid(now.x + 1, now.y + 1))
                    {	
						visitedHex1[now.x + 1, now.y + 1] = now.length + 1;
						pos1.Enqueue (new pos (now.x + 1, now.y + 1, now.length + 1));
					}
				}
	        }
            return true;
    }

    /// <summary>
    /// Registers (select true) or removes this unit as a watcher on each hex within its range,
    /// checking artillery, tank and infantry ranges separately at each distance. Stops at the first
    /// hex beyond all three ranges.
    /// </summary>
    public void AddHexagonsToWatch(bool select)
    {
        pos1 = new Queue<pos>();
		visitedHex1 = new int[HexMap.Instance.rows, HexMap.Instance.columns];
		for (int i = 0; i < HexMap.Instance.rows; i++) {
			for (int j = 0; j < HexMap.Instance.columns; j++) 
				visitedHex1 [i, j] = -1000;
		}

        pos1.Enqueue(new pos(row, column, 0));

		while (pos1.Count > 0)
		{
			pos now = pos1.Dequeue ();
            if (now.length > DamageRangeArtilery && now.length > DamageRangeInfantry && now.length > DamageRangeTank)
            {
                return;
            }
            if (now.length <= DamageRangeArtilery)
            {
                HexMap.Instance.RegisterWatch(select, now.x, now.y, UnitType.Artilery, this);
            }
            if (now.length <= DamageRangeTank)
            {
                HexMap.Instance.RegisterWatch(select, now.x, now.y, UnitType.Tank, this);
            }
            if (now.length <= DamageRangeInfantry)
            {
                HexMap.Instance.RegisterWatch(select, now.x, now.y, UnitType.Infantry, this);
            }
			
			//down
			if (IsMoveValid(now.x - 1, now.y)) {
				visitedHex1[now.x - 1, now.y] = now.length + 1;
				pos1.Enqueue (new pos (now.x - 1, now.y, now.length + 1));
			}
			
			//up
			if (IsMoveValid(now.x + 1, now.y)) {
				visitedHex1[now.x + 1, now.y] = now.length + 1;
				pos1.Enqueue (new pos (now.x + 1, now.y, now.length + 1));
			}
			
			//left
			if (IsMoveValid(now.x, now.y - 1)) {
				visitedHex1[now.x, now.y - 1] = now.length + 1;
				pos1.Enqueue (new pos (now.x, now.y - 1, now.length + 1));
			}			
			
			//right
			if (IsMoveValid(now.x, now.y + 1)) {
				visitedHex1[now.x, now.y + 1] = now.length + 1;
				pos1.Enqueue (new pos (now.x, now.y + 1, now.length + 1));
			}			
			
			if (now.x % 2 == 0) {
				if (IsMoveValid(now.x - 1, now.y - 1))
				{
					visitedHex1[now.x - 1, now.y - 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x - 1, now.y - 1, now.length + 1));
				}
				if (IsMoveValid(now.x + 1, now.y - 1))
				{
					visitedHex1[now.x + 1, now.y - 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x + 1, now.y - 1, now.length + 1));
				}
			} else {
				if (IsMoveValid(now.x - 1, now.y + 1))
				{
					visitedHex1[now.x - 1, now.y + 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x - 1, now.y + 1, now.length + 1));
				}
				if (IsMoveValid(now.x + 1, now.y + 1))
				{	
					visitedHex1[now.x + 1, now.y + 1] = now.length + 1;
					pos1.Enqueue (new pos (now.x + 1, now.y + 1, now.length + 1));
				}
			}
		}
    }

    /// <summary>
    /// Applies an ability chosen from a button. Ambush, Entrench and Transport are toggles that
    /// return early; Smoke applies its effect and then, like the remaining abilities, copies its
    /// parameters from AbilitiesManager into AttackModifiers.
    /// </summary>
    public void TriggerAbility(SpecialAbilities abil)
    {
        if (abil == SpecialAbilities.None)
            return;

		// Starts from default modifiers unless they are persistent.
		AttackModifiers.Reset(false);
		if (nationType == Nation.German)
		{
			ObjectivesManager.Instance.UseAbility(abil);
		}

		// Ambush: allowed only with no visible enemy within 3 hexes. It doubles damage against
		// tanks and infantry, toggles camouflage, ends movement, and registers watches when now
		// camouflaged or removes them when not.
		if (abil == SpecialAbilities.Ambush)
		{
            if (!CheckEnemySurroundings())
                return;
			if (PlayerPrefs.GetInt("bubbleInfo_ambush") == 0 && BubbleInfo.Instance != null && Application.loadedLevelName != "tutorial")
			{
				PlayerPrefs.SetInt("bubbleInfo_ambush", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_ambush"), transform.position, "Ambush");
			}
			AttackModifiers.DamageMultiplierTank *= 2f;
			AttackModifiers.DamageMultiplierInfantry *= 2f;

			IsCamouflaged = !isCamouflaged;
            if (IsCamouflaged)
				SoundManager.Instance.PlayEffect(SoundManager.SoundType.Cammouflage);

			HighlighMovement(false, MovementLeft, row, column);
			HighLightAttack(false, 0, row, column);
			movementLeft = -3;

			AddHexagonsToWatch(isCamouflaged);

			return;
		}
        else if (abil == SpecialAbilities.Entrench)
		{
			// Entrench toggles and uses up the unit's attack and movement for the turn;
			// RecieveDamage divides damage by 1.25 while entrenched.
			isEntrenched = !isEntrenched;

		    if (IsEntrenched && ObjectivesManager.Instance.loaded) {
				SoundManager.Instance.PlayEffect(SoundManager.SoundType.Entrench);
			}
            entrenchIcon.gameObject.SetActive(isEntrenched);
            HighlighMovement(false, MovementLeft, row, column);
            HighLightAttack(false, 0, row, column);
            isDoneAttackingThisTurn = true;
			movementLeft = -3;
            if(nationType != AIPlayer.Instance.nation)
			    HexMap.Instance.HighlightHex(1, row, column);
            HighLightAttack(true, 0, row, column);
			if (nationType == Nation.German)
				interfaceUnit.SetAbility(2, false);
			return;
		}
		else if (abil == SpecialAbilities.Transport)
		{
			// Transport switches truck form: highlights are cleared with the old range, movement
			// is refilled from the new MovementRange and redrawn. In truck form the sprite comes
			// from truck_coll_data and Ability2 is disabled; back on foot it returns if Level is
			// above 0, matching the unlock at level 1.
			HighlighMovement(false, movementLeft, row, column);
			HighLightAttack(false, 0, row, column);
			isTransport = !isTransport;
			movementLeft = MovementRange;
			HighlighMovement(true, MovementRange, row, column);
			tk2dUIItem ability2 = transform.Find("Interface").transform.Find("Ability2").GetComponent<tk2dUIItem>();
			tk2dSprite ability1 = transform.Find("Interface").transform.Find("Ability1").transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
			if (isTransport)
			{
				sprite.SetSprite(truck_coll_data, truck_coll_data.GetSpriteIdByName("2"));
				ability2.Enable(false);
				ability1.SetSprite(ability1.GetSpriteIdByName("abil_transportup"));
			}
			else
			{
                if (Level > 0)
				    ability2.Enable(true);
				sprite.SetSprite(my_coll_data, my_coll_data.GetSpriteIdByName("2"));
				ability1.SetSprite(ability1.GetSpriteIdByName("abil_transportdn"));
				HighLightAttack(true, 0, row, column);
			}
			return;
		}
		else if (abil == SpecialAbilities.Smoke)
		{
			// Smoke ends the unit's actions and sets SmokeScreen, which cuts its own damage to a
			// tenth in the Damage methods and damage against it by the same factor in Attack.
			HighlighMovement(false, MovementLeft, row, column);
			HighLightAttack(false, 0, row, column);
			isDoneAttackingThisTurn = true;
			movementLeft = -3;
			ScrollTextManager.Instance.ShowSmokeWall(transform);
			SoundManager.Instance.PlayEffect(SoundManager.SoundType.Smoke);
			combatState.Enable(CombatStates.SmokeScreen);
			HighlighMovement(true, MovementLeft, row, column);
			HighLightAttack(true, 0, row, column);
		}


        // Find the ability's entry by name; the loop leaves i at the first match.
        int i = 0;
		for (; i < AbilitiesManager.Instance.abilities.Length; i++)
		{
			if (abil == AbilitiesManager.Instance.abilities[i].AbilityName)
			{
				break;
			}
		}
		HighLightAttack(false, 0, row, column);
		AttackModifiers.isAPCRAttack = AbilitiesManager.Instance.abilities[i].isAPCRAttack;
		AttackModifiers.isATGrenadeAttack = AbilitiesManager.Instance.abilities[i].isATGrenadeAttack;
		AttackModifiers.isBarrageAttack = AbilitiesManager.Instance.abilities[i].isBarrageAttack;
		AttackModifiers.isIncendiaryAttack = AbilitiesManager.Instance.abilities[i].isIncendiaryAttack;
		AttackModifiers.isChargeAttack = AbilitiesManager.Instance.abilities[i].isChargeAttack;
		AttackModifiers.isSpecialAbility = AbilitiesManager.Instance.abilities[i].isSpecialAbility;
		AttackModifiers.isSuppressiveAttack = AbilitiesManager.Instance.abilities[i].isSuppressiveAttack;
		AttackModifiers.isSniperAttack = AbilitiesManager.Instance.abilities[i].isSniperAttack;
		// Range bonuses are stored as the difference from the table's base range, because
		// DamageRange adds them to the table length: an ability range of 4 with a 2-entry table
		// stores 2, giving 4. A non-positive range, or any sniper range, is stored as given and
		// added in full.
		if (AbilitiesManager.Instance.abilities[i].RangeTank <= 0 || AttackModifiers.isSniperAttack)
			AttackModifiers.RangeTank = AbilitiesManager.Instance.abilities[i].RangeTank;
		else
			AttackModifiers.RangeTank = AbilitiesManager.Instance.abilities[i].RangeTank - DamageRangeTank;
		if (AbilitiesManager.Instance.abilities[i].RangeInfantry <= 0 || AttackModifiers.isSniperAttack)
			AttackModifiers.RangeInfantry = AbilitiesManager.Instance.abilities[i].RangeInfantry;
		else
			AttackModifiers.RangeInfantry = AbilitiesManager.Instance.abilities[i].RangeInfantry - DamageRangeInfantry;
		// Damage multipliers multiply onto any already set, such as Ambush's doubling; the other
		// fields replace.
		AttackModifiers.DamageMultiplierTank *= AbilitiesManager.Instance.abilities[i].DamageMultiplierTank;
		AttackModifiers.DamageMultiplierInfantry *= AbilitiesManager.Instance.abilities[i].DamageMultiplierInfantry;
		AttackModifiers.AmmoMultiplier = AbilitiesManager.Instance.abilities[i].AmmoMultiplier;
		AttackModifiers.SuccessRate = AbilitiesManager.Instance.abilities[i].SuccessRate;
		AttackModifiers.DefenseMultiplier = AbilitiesManager.Instance.abilities[i].DefenseMultiplier;
		AttackModifiers.MultiplierPersistent = AbilitiesManager.Instance.abilities[i].MultiplierPersistent;
		// Movement highlights are cleared with the old MovementLeft before MovementBonus changes
		// it, then redrawn with the new one.
		HighlighMovement(false, MovementLeft, row, column);
		AttackModifiers.MovementBonus = AbilitiesManager.Instance.abilities[i].MovementBonus;
		HighlighMovement(true, MovementLeft, row, column);
		HighLightAttack(true, 0, row, column);
    }

    public void TriggerAbility1()
    {
        TriggerAbility(Ability1);
    }
	
    public void TriggerAbility2()
    {
        TriggerAbility(Ability2);
    }
	
	/// <summary>
	/// Modifiers for the current attack and ability: range fields add to table length, multipliers
	/// scale damage and defence, SuccessRate -1 means no accuracy override, and MovementBonus adds
	/// to MovementLeft.
	/// </summary>
	public struct AM //AttackModifier
	{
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
		public bool isSpecialAbility;
		public bool isBarrageAttack;
        public bool isSuppressiveAttack;
        public bool isIncendiaryAttack;
        public bool isChargeAttack;

		/// <summary>
		/// An end-of-turn reset also drops persistence and the movement bonus; otherwise persistent
		/// modifiers survive and only non-persistent ones go back to defaults.
		/// </summary>
		public void Reset(bool endTurn)
		{
			if (endTurn)
			{
				MultiplierPersistent = false;
				MovementBonus = 0;
			}
			if (!MultiplierPersistent)
			{
				isSpecialAbility = false;
				RangeTank = 0;
				RangeInfantry = 0;
				DamageMultiplierTank = 1f;
				DamageMultiplierInfantry = 1f;
				AmmoMultiplier = 1;
				DefenseMultiplier = 1f;
				SuccessRate = -1f;
				isBarrageAttack = false;
                isIncendiaryAttack = false;
				isSniperAttack = false;
				isATGrenadeAttack = false;
                isSuppressiveAttack = false;
                isAPCRAttack = false;
                isChargeAttack = false;
			}
		}
	}

	public bool AttackedThisTurn()
	{
		return isDoneAttackingThisTurn;
	}

    /// <summary>
    /// Called on a possible target to show or hide the attack preview from the selected unit: the
    /// arrow, AttackUI values and a marker matching the attacker's modifier. A broken-arrow preview
    /// halves the shown attack; a sniper preview swaps this unit to ab_sniper and back to frame 5.
    /// HexMap.selectedUnit must be set.
    /// </summary>
    public void ShowAttackable(bool isShowing, float enemyHP, float enemyAttack, float enemySize, UnitType eneymyUnitType, bool isEntr, float enemyDefenseMultiplier, bool brokenArrow)
	{
		if (isDying)
			return;
		if(brokenArrow)
		{
			enemyAttack /= 2f;
			if (PlayerPrefs.GetInt("bubbleInfo_BrokenArrow") == 0 && BubbleInfo.Instance != null)
			{
				PlayerPrefs.SetInt("bubbleInfo_BrokenArrow", 1);
				BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_BrokenArrow"), transform.position, TextManager.GetText("bubbleInfo_BrokenArrow_Title"));
			}
		}
		// One-time hint the first time a target stands on a hex whose defence bonus is not 1.
		if (PlayerPrefs.GetInt("bubbleInfo_TerrainBonus") == 0) {
			if (HexMap.Instance.GetDefenseBonusAtHex(row, column) != 1) {
				if (BubbleInfo.Instance != null) {
					PlayerPrefs.SetInt ("bubbleInfo_TerrainBonus", 1);
					BubbleInfo.Instance.ShowText (TextManager.GetText ("bubbleInfo_TerrainBonus"), transform.position, TextManager.GetText ("bubbleInfo_TerrainBonus_Title"));
				}
			} else if (HexMap.Instance.GetDefenseBonusAtHex (row, column) < 1 && BubbleInfo.Instance != null) {
				PlayerPrefs.SetInt("bubbleInfo_TerrainBonus", 1);
				BubbleInfo.Instance.ShowText ("Low ground TEXT.", transform.position, string.Empty);
			}
		}
		ScrollTextManager.Instance.ShowAttackArrow(isShowing, transform.position, HexMap.Instance.selectedUnit.transform.position, brokenArrow);

		attackUI.SetActive(isShowing);
		if (isShowing)
		{
			attackUI.GetComponent<AttackUI>().SetParams(enemyHP, enemyAttack, enemySize, eneymyUnitType, isEntr, enemyDefenseMultiplier, brokenArrow);
		}
		if (HexMap.Instance.selectedUnit.AttackModifiers.isSniperAttack)
		{
			if (isShowing)
			{
				sprite.SetSprite(sprite.GetSpriteIdByName("ab_sniper"));
			}
			else
			{
				sprite.SetSprite(sprite.GetSpriteIdByName(5.ToString()));
			}
		}
		else if(HexMap.Instance.selectedUnit.AttackModifiers.isATGrenadeAttack || HexMap.Instance.selectedUnit.AttackModifiers.isIncendiaryAttack)
		{
			icon_atgrenade.enabled = isShowing;
		}
        else if (HexMap.Instance.selectedUnit.AttackModifiers.isAPCRAttack)
        {
            icon_apcr.enabled = isShowing;
        }
		else if(HexMap.Instance.selectedUnit.AttackModifiers.isBarrageAttack)
		{
			icon_bombard.SetActive(isShowing);
		}
		else if(HexMap.Instance.selectedUnit.AttackModifiers.isChargeAttack || HexMap.Instance.selectedUnit.AttackModifiers.isSuppressiveAttack)
		{
			icon_charge.SetActive(isShowing);
		}
	}

    /// <summary>
    /// Per-level record of required XP and bonuses; Level itself reads level1 to level3.
    /// </summary>
    [System.Serializable]
    public class Levels
    {
        public int attainableAtXP;
        public int IncreasedAccuracy;
        public int IncreasedDefense;
        public int IncreasedAttack;
    }

    /// <summary>
    /// Runs before Start and fixes base values: display name, speed, a hover handler, full
    /// movement, combat state, default modifiers, the 1.5 health factor and the maxima, taken from
    /// the inspector values of fuel, ammo and unitSize.
    /// </summary>
    void Awake()
    {
        printableName = name;
		printableName = transform.Find("Tooltip").Find("Title").Find("text").GetComponent<TextMesh>().text;
        if(nationType == Nation.German)
			movementSpeed = 300f;
        else
			movementSpeed = 300f;
		// Adds an ObjectHandler when missing, with a 0.6 delay for Russian units.
		if(GetComponent<ObjectHandler>() == null)
		{
			ObjectHandler objHandler = gameObject.AddComponent<ObjectHandler>();
			if (nationType == WarUnit.Nation.Russian)
				objHandler.delay = 0.6f;
			objHandler.Object_Name = name;
		}
        movementLeft = MovementRange;

        combatState = new CombatState(this);
		AttackModifiers.Reset(true);
		health *= 1.5f;
		maxFuel = fuel;
		maxAmmo = ammo;
		maxUnitSize = unitSize;
		unitSizeAux = unitSize;
        unitSizeAuxAnimation = unitSize;
		// With no tank damage table set, the unit gets range 1 and 50 damage against every type.
		if(tankDamage.Length < 1)
		{
			tankDamage = new float[1];
			infantryDamage = new float[1];
			artileryDamage = new float[1];
			tankDamage[0] = 50f;
			infantryDamage[0] = 50f;
			artileryDamage[0] = 50f;
		}
        if (transform.Find("Entrench") != null)
			entrenchIcon = transform.Find("Entrench").GetComponent<tk2dSprite>();
        entrenchIcon.gameObject.SetActive(isEntrenched);

		// Locate both abilities by name; a later duplicate name overrides an earlier one.
		for(int i = 0; i < AbilitiesManager.Instance.abilities.Length; i++)
		{
			if (Ability1 == AbilitiesManager.Instance.abilities[i].AbilityName)
			{
				ability1Index = i;
			}
			if (Ability2 == AbilitiesManager.Instance.abilities[i].AbilityName)
			{
				ability2Index = i;
			}
		}
    }

    

    /// <summary>
    /// Debug overlay when HexMap.showDebugInfo is on: red labels for busy units, a busy Russian
    /// unit's target, and the nearby German and Russian counts.
    /// </summary>
    void OnGUI()
    {
		if (HexMap.Instance.showDebugInfo) {
			Vector3 aux = Camera.main.WorldToScreenPoint (transform.position);
			if (!IsIdle) {
				GUI.color = Color.red;
				if (nationType == Nation.Russian && Target != null) {
					GUI.Label (new Rect (aux.x - 25, Screen.height - aux.y - 90, 150, 50), "T: " + Target.name);
				}
			}
			GUI.Label (new Rect (aux.x - 25, Screen.height - aux.y - 60, 150, 50), "g:" + germansNearHex + " r:" + russiansNearHex);
		}
    }

    /// <summary>
    /// Full per-turn range, the truck range while in truck form.
    /// </summary>
    private int MovementRange
    {
        get
        {
            if (isTransport)
                return movementRangeAsTruck;
            return movementRange;
        }
    }

    /// <summary>
    /// movementLeft plus MovementBonus: 2 with a bonus of 1 gives 3, and the -3 sentinel with no
    /// bonus stays -3.
    /// </summary>
    private int MovementLeft
    {
        get
        {
            return movementLeft + AttackModifiers.MovementBonus;
        }
    }

    /// <summary>
    /// HP per member: 75 in truck form; German units at level 2 or more get 25 percent more, so 150
    /// becomes 187.5.
    /// </summary>
    public float Health
    {
        get
        {
            if (isTransport)
                return 75f;
            float mult = 1f;
            if (Level >= 2 && nationType == Nation.German)
                mult = 1.25f;
            return health * mult;
        }
    }

    /// <summary>
    /// With the default thresholds, 150 XP is level 1 and 300 or more level 3.
    /// </summary>
    public int Level
    {
        get
        {
            if (xp < level1)
                return 0;
            if (xp < level2)
                return 1;
            if (xp < level3)
                return 2;
            return 3;
        }
    }

    /// <summary>
    /// Percent: an ability's SuccessRate wins, otherwise base plus 5 per level, so 70 at level 2
    /// gives 80.
    /// </summary>
    private float Accuracy
    {
        get
        {
            if (AttackModifiers.SuccessRate != -1f)
                return AttackModifiers.SuccessRate;
            return successRatePercent + 5 * Level;
        }
    }

    public bool IsEntrenched
    {
        get { return isEntrenched; }
    }

    /// <summary>
    /// Setting it swaps German units between the cammo frame and frame 2; other units keep their
    /// frame.
    /// </summary>
    public bool IsCamouflaged
    {
        get { return isCamouflaged; }
        private set
        {
            isCamouflaged = value;
            if (nationType == Nation.German)
            {
                Debug.Log("kiki", gameObject);
                if (isCamouflaged)
                    sprite.spriteId = sprite.GetSpriteIdByName("cammo");
                else
                    sprite.spriteId = sprite.GetSpriteIdByName("2");
            }
        }
    }

    /// <summary>
    /// Called when suppression or knockout is enabled; the unit is marked busy and retreats 0.1 s
    /// later.
    /// </summary>
    public void StartSuppressedFallback()
    {
        IsIdle = false;
        Invoke("SuppressedFallback", 0.1f);
    }

    /// <summary>
    /// Moves the unit one hex away from its Target, as chosen by HexMap.MoveFromTarget, when that
    /// hex is open; entrenchment is lost whenever a Target exists. HexMap is told of the move
    /// before Moving slides the sprite, and the unit stays busy until Moving finishes. Without a
    /// Target or an open hex it just goes idle.
    /// </summary>
    public void SuppressedFallback()
    {
        IsIdle = false;
        if (gameObject == null)
            return;
        if (Target == null)
        {
            Debug.Log("NOOO TARGET TO RETREAT!");
            IsIdle = true;
            return;
        }
        if (isEntrenched)
        {
            isEntrenched = false;
            entrenchIcon.gameObject.SetActive(isEntrenched);
        }
        HexMap.Instance.HighlightHex(3, row, column);
        Vector2 retreatDir = HexMap.Instance.MoveFromTarget(row, column, Target.row, Target.column);
        int tileType = HexMap.Instance.IsValidHighlightHex(row + (int)retreatDir.x, column + (int)retreatDir.y);
        // Types 0, 2, 3, 7 and 8 block the retreat; any other type is entered.
        if (tileType != 0 && tileType != 2 && tileType != 3 && tileType != 7 && tileType != 8)
        {
            targetPosition = theMap.GetMapPos(row + (int)retreatDir.x, column + (int)retreatDir.y) + mapOffset + new Vector3(offsetPositionX, offsetPositionY, 0f);
            HexMap.Instance.SpecialMoveTo(row + (int)retreatDir.x, column + (int)retreatDir.y, this);
            // Occupancy moves from the old hex to the new before row and column change, and
            // neighbour counts are refreshed at the new hex.
            HexMap.Instance.NotifyMovedUnit(row, column, false, nationType);
            row += (int)retreatDir.x;
            column += (int)retreatDir.y;
            HexMap.Instance.NotifyMovedUnit(row, column, true, nationType);
            UpdateSurroundingUnits();
            moveDir = targetPosition - transform.position;
            isSpecialMove = true;
        }
        else
        {
            IsIdle = true;
        }
    }

    /// <summary>
    /// Tooltip lines, built once by UpdateTooltipInfo.
    /// </summary>
    private List<TooltipHandler.Info> infos;

    /// <summary>
    /// Builds the tooltip lines once and hands them to ObjectHandler; later calls leave them as
    /// they are, so state and hex defence show their values from the first call. The hex line shows
    /// the bonus as a percent: 1.25 reads +25%.
    /// </summary>
    public void UpdateTooltipInfo()
    {
        if (infos == null)
        {
            infos = new List<TooltipHandler.Info>();
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Title, name));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Armored              " + tankDamage[0]));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "vs Infantry                " + infantryDamage[0]));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "HP/unit                     " + health));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "State              " + combatState.GetCurrentState()));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Stats, "Hex def                    +" + (HexMap.Instance.GetDefenseBonusAtHex(row, column)*100f - 100f) + "%"));
            infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Information, "The standard fighting unity of WW2"));
            gameObject.GetComponent<ObjectHandler>().infos = infos;
        }
    }
    public void UpdateTooltipInfoFocus()
    {
    }
    public void UpdateTooltipInfoLostFocus()
    {
    }

    public void ShowBombardByPlane(bool select)
    {
        icon_bombard.SetActive(select);
    }

    /// <summary>
    /// Shows the resupply price badge and returns true, or with select true returns false when the
    /// unit is full on fuel, ammo and members, has attacked, or has moved. Price: missing members
    /// times supplyCostPerUnit, plus 10 each for short ammo or fuel, rounded up: 2.5 missing at 50
    /// with short ammo gives 135.
    /// </summary>
    public bool ShowSupplyInfo(bool select)
    {
        if (select)
        {
            if (fuel >= maxFuel && ammo >= maxAmmo && unitSize >= maxUnitSize)
                return false;
            if (isDoneAttackingThisTurn)
                return false;
            if (movementLeft < MovementRange)
                return false;
        }
        icon_supplyCost.SetActive(select);
        if (select)
        {
            TextMesh icon = icon_supplyCost.GetComponentInChildren<TextMesh>();
			icon.text = (Mathf.CeilToInt((maxUnitSize - unitSize) * supplyCostPerUnit + (ammo < maxAmmo ? 10 : 0) + (fuel < maxFuel ? 10 : 0))).ToString();
        }
        return true;
    }

    /// <summary>
    /// Per-member damage at range i, counted from 1; outside the table gives 0. Level-3 German
    /// units add 15 percent, PanzerShreck adds 15 percent per level, own smoke divides by 10, and a
    /// multiplier of exactly 0 counts as 1. The result is floored: 30 for a level-3 German unit is
    /// 34.5, so 34.
    /// </summary>
    public float DamageTank(int i) {
        if (i > 0 && i <= tankDamage.Length)
        {
			float mult = 1;
			if (Level == 3 && nationType == Nation.German)
				mult = 1.15f;
            if (name == "PanzerShreck")
                mult += 0.15f * Level;
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
                mult /= 10f;
            if (AttackModifiers.DamageMultiplierTank == 0f)
				return Mathf.FloorToInt(tankDamage [i - 1] * mult);
            return Mathf.FloorToInt(tankDamage[i - 1] * AttackModifiers.DamageMultiplierTank * mult);
		}
		return 0f;
	}
	
    /// <summary>
    /// As DamageTank for the infantry table, except a sniper attack passes at any range, uses the
    /// first entry and is not floored.
    /// </summary>
    public float DamageInfantry(int i) {
        if (i > 0 && i <= infantryDamage.Length || AttackModifiers.isSniperAttack)
        {
			float mult = 1;
			if (Level == 3 && nationType == Nation.German)
				mult = 1.15f;
            if (name == "PanzerShreck")
                mult += 0.15f * Level;
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
                mult /= 10f;
            if (AttackModifiers.isSniperAttack)
				return infantryDamage[0] * AttackModifiers.DamageMultiplierInfantry * mult;

            if (AttackModifiers.DamageMultiplierInfantry == 0f)
                return Mathf.FloorToInt(infantryDamage[i - 1] * mult);
            return Mathf.FloorToInt(infantryDamage[i - 1] * AttackModifiers.DamageMultiplierInfantry * mult);
		}
		return 0f;
	}

    /// <summary>
    /// Artillery table, scaled by the tank damage multiplier, with no special case for a zero
    /// multiplier.
    /// </summary>
    public float DamageArtilery(int i) {
        if (i > 0 && i <= artileryDamage.Length)
        {
			float mult = 1;
			if (Level == 3 && nationType == Nation.German)
				mult = 1.15f;
            if (name == "PanzerShreck")
                mult += 0.15f * Level;
            if (combatState.IsEnabled(CombatStates.SmokeScreen))
                mult /= 10f;
            return Mathf.FloorToInt(artileryDamage[i - 1] * AttackModifiers.DamageMultiplierTank * mult);
        }
        return 0f;
	}

    /// <summary>
    /// Reach against infantry: table length plus the ability's range change, 3 entries with +2
    /// giving 5.
    /// </summary>
    public int DamageRangeInfantry
    {
        get{
        return infantryDamage.Length + AttackModifiers.RangeInfantry;
        }
    }

    public int DamageRangeTank
    {
        get
        {
            return tankDamage.Length + AttackModifiers.RangeTank;
        }
    }

    /// <summary>
    /// Artillery reach shares the tank range change.
    /// </summary>
    public int DamageRangeArtilery
    {
        get
        {
            return artileryDamage.Length + AttackModifiers.RangeTank;
        }
    }

    public enum Nation
    {
        Russian,
        German
    };

    /// <summary>
    /// Bit flags combined in CombatState's currentState; each value is its own bit, so several
    /// states can hold at once.
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum CombatStates
    {
        None = 0,
        ReturnFire = 1,
        Supressed = 2,
        KnockedOut = 4,
        Overwhelmed = 8,
        Surrounded = 16,
        CombatFatigue = 32,
        Windeed = 64,
        ShellShocked = 128,
        Penetrated = 256,
		SmokeScreen = 512
    }

	/// <summary>
	/// Per-unit state flags plus one-turn counters. Enable sets a counter to 1 and EndTurn lowers
	/// every counter, clearing a state when it reaches exactly 0, so a state lasts until the unit's
	/// next ResetTurn; counters keep falling below 0 afterwards.
	/// </summary>
	[System.Serializable]
	public class CombatState
	{
		WarUnit unit;
		public CombatState(WarUnit unit)
		{
			// A new unit can return fire.
			currentState = WarUnit.CombatStates.ReturnFire;
			this.unit = unit;

			retaliationsThisTurn = 0;
			integrityLostThisTurn = 0f;
			supressedTurns = 0;
			windeedTurns = 0;
			shellshockedTurns = 0;
			overwhelmedTurns = 0;
			combatiFatigueTurns = 0;
			smokeScreenTurns = 0;
		}
		
		/// <summary>
		/// Active states as a bit set.
		/// </summary>
		WarUnit.CombatStates currentState;
		/// <summary>
		/// Return fires this turn, counted by Retaliate; the integrity total sums members lost
		/// through SustainLosses; EndTurn resets both.
		/// </summary>
		int retaliationsThisTurn;
		float integrityLostThisTurn;
		
		int supressedTurns;
		int windeedTurns;
		int shellshockedTurns;
		int overwhelmedTurns;
		int combatiFatigueTurns;
		int smokeScreenTurns;
		
		/// <summary>
		/// A flags enum prints set names joined by commas, such as ReturnFire, SmokeScreen.
		/// </summary>
		public string GetCurrentState()
		{
			return currentState.ToString();
		}
		
		/// <summary>
		/// KnockedOut and Overwhelmed always clear; ReturnFire comes back only when none of the
		/// suppression, shell shock, overwhelm or fatigue counters is above 0; smoke clears at 0
		/// like the others.
		/// </summary>
		public void EndTurn()
		{
			retaliationsThisTurn = 0;
			integrityLostThisTurn = 0f;
			supressedTurns--;
			windeedTurns--;
			shellshockedTurns--;
			overwhelmedTurns--;
			combatiFatigueTurns--;
			smokeScreenTurns--;
			if (supressedTurns == 0)
			{
				Disable(CombatStates.Supressed);
			}
			if (windeedTurns == 0)
			{
				Disable(CombatStates.Windeed);
			}
			if (shellshockedTurns == 0)
			{
				Disable(CombatStates.ShellShocked);
			}
			if (overwhelmedTurns == 0)
			{
				Disable(CombatStates.Overwhelmed);
			}
			if (combatiFatigueTurns == 0)
			{
				Disable(CombatStates.CombatFatigue);
			}
			
			if(supressedTurns == 0)
			{
				Disable(CombatStates.Supressed);
			}
			
			Disable(CombatStates.KnockedOut);
			Disable(CombatStates.Overwhelmed);
			if (supressedTurns < 1 && shellshockedTurns < 1 && overwhelmedTurns < 1 && combatiFatigueTurns < 1)
			{
				Enable(WarUnit.CombatStates.ReturnFire);
			}
			if (smokeScreenTurns == 0)
			{
				Disable(WarUnit.CombatStates.SmokeScreen);
			}
		}

		/// <summary>
		/// True when every bit of st is set, so None always reports as enabled.
		/// </summary>
		public bool IsEnabled(WarUnit.CombatStates st)
		{
			return ((currentState & st) == st);
		}
		
		/// <summary>
		/// Adds a state and its side effects once. Elite units ignore suppression; fatigue excludes
		/// suppression and knockout both ways. Suppression or knockout ends return fire and starts
		/// the retreat; fatigue ends return fire and halves damage multipliers; shell shock ends
		/// return fire.
		/// </summary>
		public void Enable(WarUnit.CombatStates st)
		{
			if (st == CombatStates.Supressed && unit.isElite)
				return;
			// Already set: no repeat, so fatigue cannot halve damage twice.
			if (IsEnabled(st))
				return;
			if(IsEnabled(CombatStates.CombatFatigue))
			{
				if(st == CombatStates.KnockedOut || st == CombatStates.Supressed)
					return;
			}
			if(st == CombatStates.CombatFatigue)
			{
				if(IsEnabled(CombatStates.KnockedOut) || IsEnabled(CombatStates.Supressed))
					return;
			}
			currentState |= st;
			
			//apply the changes
			if (st == CombatStates.Supressed || st == CombatStates.KnockedOut)
			{
				Disable(WarUnit.CombatStates.ReturnFire);
				supressedTurns = 1;
                unit.StartSuppressedFallback();
			}
			if (st == CombatStates.CombatFatigue)
			{
				Disable(WarUnit.CombatStates.ReturnFire);
				combatiFatigueTurns = 1;
				unit.AttackModifiers.DamageMultiplierInfantry *= 0.5f;
				unit.AttackModifiers.DamageMultiplierTank *= 0.5f;
				ScrollTextManager.Instance.ShowText(unit.transform.position, st.ToString());
			}
			if (st == CombatStates.ShellShocked)
			{
				ScrollTextManager.Instance.ShowText(unit.transform.position, "Shell Shocked");
				shellshockedTurns = 1;
				Disable(WarUnit.CombatStates.ReturnFire);
			}
			if (st == CombatStates.SmokeScreen)
			{
				smokeScreenTurns = 1;
			}
		}
		
		/// <summary>
		/// XOR is applied only after the bit is known set, so it clears without toggling on. Ending
		/// fatigue doubles the multipliers back; ending smoke destroys the first scene object named
		/// SmokeScreen.
		/// </summary>
		public void Disable(WarUnit.CombatStates st)
		{
			if (IsEnabled(st))
			{
				currentState ^= st;
				
				//remove the changes
				if (st == CombatStates.CombatFatigue)
				{
					unit.AttackModifiers.DamageMultiplierInfantry *= 2f;
					unit.AttackModifiers.DamageMultiplierTank *= 2f;
				}
				if (st == CombatStates.SmokeScreen)
				{
					UnityEngine.Object.Destroy(GameObject.Find("SmokeScreen"));
				}
			}
		}
		
		/// <summary>
		/// Adds a commit's losses to the turn total; 6 or more members at once suppresses the unit.
		/// </summary>
		public void SustainLosses(float dyingUnits)
		{
			integrityLostThisTurn += dyingUnits;
			if (dyingUnits >= 6)
			{
				Enable(WarUnit.CombatStates.Supressed);
			}
		}
		
		/// <summary>
		/// The third return fire in one turn brings combat fatigue, except for Kv1Boss; EndTurn
		/// resets the count.
		/// </summary>
		public void Retaliate()
		{
			retaliationsThisTurn++;
			if (retaliationsThisTurn == 3 && unit.name != "Kv1Boss")
			{
				if (PlayerPrefs.GetInt("bubbleInfo_fatigue") == 0 && BubbleInfo.Instance != null)
				{
					PlayerPrefs.SetInt("bubbleInfo_fatigue", 1);
					BubbleInfo.Instance.ShowText(TextManager.GetText("bubbleInfo_fatigue"), unit.transform.position, "CombatFatigue");
				}
				Enable(WarUnit.CombatStates.CombatFatigue);
				Disable(CombatStates.ReturnFire);
			}
		}
	}

    /// <summary>
    /// None marks an empty slot, which TriggerAbility ignores.
    /// </summary>
    public enum SpecialAbilities
    {
        Entrench,
        APCR,
        ATGrenade,
        Barrage,
        Charge,
        Incendiary,
        March,
        Smoke,
        Snipe,
        Suppressive,
        Transport,
        Ambush,
        None
    };

    public enum UnitType
    {
        Tank,
        Infantry,
        Artilery
    };
}
