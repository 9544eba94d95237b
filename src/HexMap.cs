/*
 * Keeps the state of a hex-grid battlefield for a turn-based game: a row-major grid of Hexagon1
 * tiles found by child name in Awake, a matching grid holding the WarUnit on each hex, the
 * selected unit, and two players whose turns alternate. Other scripts ask it about terrain and
 * occupancy, movement paths, hex distances and line of sight, and call it to move, register or
 * remove units so the unit grid matches each unit's row and column. Highlight methods set tile
 * sprites and flags, and the border methods turn those flags into a VectorLine outline. EndTurn
 * only sets a flag; Update finishes the turn change once every unit is idle. ProcessActions takes
 * queued ActionProcessable items one at a time, each only after the previous one's event count has
 * reached zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using System;

public class HexMap : MonoBehaviour {

	/* FIELDS */
	/* 1.) Public */
	public bool updateContinously = false;
	/// <summary>
	/// When true, debug information is shown.
	/// </summary>
	public bool showDebugInfo = false;
	/// <summary>
	/// Line material for the movement outline when not aerial.
	/// </summary>
	public Material matBorderMove;
	/// <summary>
	/// Line material for the aerial movement outline and for every attack outline.
	/// </summary>
	public Material matBorderAerial;
	/* 2.) Private */
	private Queue<ActionProcessable> actions;
	private Dictionary<int, int> actionEvents;
	private int actionIndex;
	/// <summary>
	/// The action being run. Its events counter is raised and lowered through
	/// RegisterEventToActionID and CheckoutEventToActionID, and the next action starts when it
	/// reaches zero or below.
	/// </summary>
	private ActionProcessable currentProcessingAction;
	private HumanPlayer humanPlayer;
	private AIPlayer aiPlayer;

	/// <summary>
	/// Index into players of the side whose turn it is: 0 is the human player object and 1 the AI
	/// object, as set in Awake.
	/// </summary>
	public int currentPlayer;
	public Player[] players;
	/// <summary>
	/// The unit that most queries here act for (pathfinding rules, highlight codes, attack
	/// previews, MoveTo). Many methods read its fields without a null check.
	/// </summary>
	public WarUnit selectedUnit;
	/// <summary>
	/// Grid coordinates recorded by SelectWarUnit and updated by MoveTo after a move.
	/// </summary>
	public int selectedI, selectedJ;
	/// <summary>
	/// Tiles indexed [row, column]. Each is the child named "Hexagon" + (row * columns + column).
	/// </summary>
	public Hexagon1[,] hexagons;
	/// <summary>
	/// Occupant of each hex, or null. A bridge hex holds its bridgeLink unit whenever no other unit
	/// stands on it.
	/// </summary>
	private WarUnit[,] units;
	[HideInInspector] public int startX, startY;
	[HideInInspector] public int EndX, EndY;
	/// <summary>
	/// Set by EndTurn and cleared by ProcessEndTurn. While it is set, MoveTo and Action refuse to
	/// run.
	/// </summary>
	bool isEndingTurn;
	GameObject endTurnButton;

	private static HexMap instance;

	/// <summary>
	/// The end-turn button's starting x scale, captured on first use. A value of -1 means it has
	/// not been read yet.
	/// </summary>
	private float initialEndButtonScale = -1f;

	/// <summary>
	/// Returns the registered map. If none exists, it creates a new GameObject with a HexMap
	/// component.
	/// </summary>
	public static HexMap Instance {
		get {
			if (instance == null) {
				instance = new GameObject("HexMap").AddComponent<HexMap>();
			}
			return instance;
		}
	}

	/// <summary>
	/// The grid size; Awake needs rows * columns child tiles, and every bounds check uses these two
	/// values.
	/// </summary>
	public int rows = 10;
	public int columns = 10;
	Transform child1;
	public GameObject[] points;
	private VectorLine spline;
	private VectorLine spline2;

	/// <summary>
	/// Clears the static reference only when it points to this object, so destroying a second map
	/// does not unregister the live one.
	/// </summary>
	void OnDestroy()
        
	{
		
		if (instance == this)
			
		{
			
			instance = null;
			
		}
		
	}

	/// <summary>
	/// Needs children named "Hexagon0" up to "Hexagon" + (rows * columns - 1). It also needs scene
	/// objects named "Player_Human" and "PlayerAI", and a main camera with an "EndTurnButton"
	/// child. Any missing one makes the Find or GetComponent chain fail.
	/// </summary>
	void Awake() {
		/* INSTANCE */
		// HexMap label registered as singleton
		instance = this;
		/* HEXES */
		currentPlayer = 0;
		actions = new Queue<ActionProcessable>();
		actionEvents = new Dictionary<int, int>();
		// Initialize units array
		units = new WarUnit[rows, columns];
		selectedUnit = null;
		// Initialize hexes array and assign void gameobject references
		hexagons = new Hexagon1[rows, columns];
		Hexagon1 h;
		for(int i = 0 ; i < rows * columns; i++) {
			// Tile numbers run row-major. With 10 columns, i = 23 gives "Hexagon23", stored at [23
			// / 10, 23 % 10] = [2, 3].
			h = transform.Find("Hexagon"+(i)).GetComponent<Hexagon1>();
			hexagons[i/columns, i%columns] = h;
		}
		/* PLAYERS */
		players = new Player[2];
		players[0] = GameObject.Find("Player_Human").GetComponent<Player>();
		players[1] = GameObject.Find("PlayerAI").GetComponent<Player>();
		// Only player 0 starts active; ProcessEndTurn and the EndTurn action hand activity on from
		// there.
		players[currentPlayer].Active = true;
		endTurnButton = Camera.main.transform.Find("EndTurnButton").gameObject;
	}

	/// <summary>
	/// With select true, it pulses the button by ping-ponging its scale to 1.15 times the starting
	/// scale. For example, 0.8 pulses toward 0.92 over 0.6 s per leg. With select false, it
	/// restores the starting scale and stops the tween, which is named "endturn" so it can be
	/// stopped by name. doneMainObj also switches the button graphic's sprite id.
	/// </summary>
	public void SignalEndTurn(bool select, bool doneMainObj = false) {
		if(select) {
			// The first call records the unscaled size. Later calls reuse it, so a call made while
			// the button is mid-pulse does not start from an enlarged scale.
			if(initialEndButtonScale < 0) {
				initialEndButtonScale = endTurnButton.transform.localScale.x;
			}
			Hashtable hash = new Hashtable();
			hash.Add("name", "endturn");
			hash.Add("scale", new Vector3(initialEndButtonScale * 1.15f, initialEndButtonScale * 1.15f, initialEndButtonScale* 1.15f));
			hash.Add("time", 0.6);
			hash.Add("easetype", iTween.EaseType.easeInOutSine);
			hash.Add("looptype", iTween.LoopType.pingPong);
			iTween.ScaleTo(endTurnButton, hash);
		}
		else {
			if(initialEndButtonScale > 0) {
				endTurnButton.transform.localScale = new Vector3(initialEndButtonScale, initialEndButtonScale, initialEndButtonScale);
			}
			if(endTurnButton.GetComponent<iTween>())
				iTween.StopByName("endturn");
		}
		if(doneMainObj) {
			var tkSprite = endTurnButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
			tkSprite.spriteId = 17;
		}
	}

	/* INITIAL STATE */
	void Start () {
	}

	/// <summary>
	/// Runs the end-turn check every frame, then works out whether Console is on. Each later test
	/// overrides the earlier ones: on when no unit is selected, forced on while the AI is active,
	/// then forced off when objectives are not loaded, when the supply depot bar is tweening or
	/// enabled, or when time is paused.
	/// </summary>
	void Update () {
		/* END TURN */
		ProcessEndTurn();
		/* INPUT */
		Console.Instance.isOn = !selectedUnit;
		if (AIPlayer.Instance.Active) {
			Console.Instance.isOn = true;
		}
		if(!ObjectivesManager.Instance.loaded) {
			Console.Instance.isOn = false;
		}
		else if(SupplyDepotBar.Instance) {
			if((SupplyDepotBar.Instance.GetComponent<iTween>()))
			{
				Console.Instance.isOn = false;
			}
			if(SupplyDepotBar.Instance.isEnabled) {
				Console.Instance.isOn = false;	
			}
		}
		if(Time.timeScale == 0) {
			Console.Instance.isOn = false;
		}
	}

	/// <summary>
	/// Samples 20 points on the straight line between the two hexes' world positions and maps each
	/// one to its nearest hex. Step 0 lands on the end hex, and step i lies i/20 of the way from
	/// the end toward the start, so the start position itself is never sampled. Returns 0 at the
	/// first sampled hex that is Forest, Hills or BlackFuckingHole. Returns 1 at an occupied hex
	/// when a unit is selected, unless isSPG is set or the selected unit is artillery. Otherwise
	/// returns 2.
	/// </summary>
	public int GetLOS(int startX, int startY, int EndX, int EndY, bool isSPG) { // 0 = blocked, 1 = enemy in path, 2 = cool
		for (int i = 0; i < 20 ; i++) {
			float x, y;
			x = (GetMapPos(startX, startY).x * i/20) + (GetMapPos(EndX, EndY).x * (20-i) / 20);
			y = (GetMapPos(startX, startY).y * i/20) + (GetMapPos(EndX, EndY).y * (20-i) / 20);

			int ci = 0, cj = 0;
			float dist = 10000;
			// Nearest-hex search by brute force over the whole grid: 20 samples × rows × columns
			// distance checks, so 2000 for a 10×10 map.
			for (int m = 0; m < rows; m++) {
				for (int n = 0; n < columns; n++) {
					if (Vector2.Distance(new Vector2(x,y), new Vector2(GetMapPos(m,n).x, GetMapPos(m,n).y)) < dist) {
						ci = m;
						cj = n;
						dist = Vector2.Distance(new Vector2(x,y), new Vector2(GetMapPos(m,n).x, GetMapPos(m,n).y));
					}
				}
			}

			// The two end hexes themselves never block, so a unit on the target or on the
			// shooter's own hex does not count.
			if (ci == startX && cj == startY) {
				continue;
			}
			if (ci == EndX && cj == EndY) {
				continue;
			}
			if(hexagons[ci, cj].hexType == HexType.Forest || hexagons[ci, cj].hexType == HexType.Hills) { 
				return 0;
			}
			if(hexagons[ci, cj].hexType == HexType.BlackFuckingHole) {
				return 0;
			}
			if(selectedUnit && units[ci, cj] != null && !isSPG && selectedUnit.unitType != WarUnit.UnitType.Artilery) {
				return 1;
			}
		}
		return 2; // Cool
	}
	/// <summary>
	/// World position of the tile's transform. Other methods offset from this to place outline
	/// points.
	/// </summary>
	public Vector3 GetMapPos(int x, int y) {
		return (hexagons[x,y]).transform.position;
	}
	/// <summary>
	/// Converts the tile's whole-number percentage to a multiplier; 25 gives 0.25. Out-of-range
	/// coordinates log a warning and return 1.
	/// </summary>
	public float GetDefenseBonusAtHex(int x, int y) {
		if(x >= rows || x < 0 || y >= columns || y < 0)
		{
			UnityEngine.Debug.LogWarning("Map out of bounds "+x+" "+y);
			return 1;
		}
		return hexagons[x,y].defenseBonus/100.0f;
	}
	public City GetCityAtPos(int x, int y) {
		return hexagons[x,y].city;
	}
	public RailStation GetStationAtPos(int x, int y) {
		return hexagons[x,y].station;
	}
	public SupplyDepot GetDepotAtPos(int x, int y) {
		return hexagons[x,y].depot;
	}
	public WarUnit GetWarUnitAtPos(int x, int y) {
		return units[x,y];
	}
	/// <summary>
	/// Linear scan of the unit grid. Returns (-1, -1) when the unit is not registered.
	/// </summary>
	public Vector2 GetHexagonOfUnit(WarUnit wu) {
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				if(units[i,j] == wu) return new Vector2(i,j);
			}
		}
		return new Vector2(-1,-1);
	}

	public void SetUnit(WarUnit unit) {
		selectedUnit = unit;
	}
	/// <summary>
	/// Inverse of the row-major tile numbering: with 10 columns, h = 23 gives (2, 3).
	/// </summary>
	public Vector2 NumberOnMatrix(int h) {
		return new Vector2(h/columns, h%columns);
	}
	/// <summary>
	/// Coordinates outside the grid are ignored. In enemy-range mode, the first highlight stores
	/// the tile's sprite id and unhighlighting puts it back; the flag keeps a second highlight from
	/// overwriting the stored id. Normal mode only toggles the flag that HighLightAttackBorder
	/// reads.
	/// </summary>
	public void HighlightAttackHex(bool select, int x, int y, bool forEnemyRange = false) {
		if(x < rows && y < columns && x >= 0 && y >= 0) {
			if(select) {
				if(forEnemyRange && !hexagons[x,y].isAttackHighlightedForEnemies) {
					hexagons[x,y].isAttackHighlightedForEnemies = true;
					hexagons[x,y].oldSpriteToChangeBackTo = hexagons[x,y].sprite.spriteId;
				}
				else if(!forEnemyRange)
					hexagons[x,y].isAttackHighlighted = true;
			}
			else {
				if(forEnemyRange && hexagons[x,y].isAttackHighlightedForEnemies) {
					hexagons[x,y].isAttackHighlightedForEnemies = false;
					hexagons[x,y].sprite.spriteId = hexagons[x,y].oldSpriteToChangeBackTo;
				}
				else if(!forEnemyRange)
					hexagons[x,y].isAttackHighlighted = false;
			}
		}
	}
	/// <summary>
	/// Treats select == 3 as "off" and every other value as highlighted. That test runs before 1 is
	/// turned into 3, so select 1 leaves the tile highlighted with sprite id 3. The value becomes
	/// the tile's sprite id. Values 2 and 11 start the tile animation; any other value stops it and
	/// resets the scale to 1.
	/// </summary>
	public void HighlightHex(int select, int x, int y) {
		if(x < rows && y < columns && x >= 0 && y >= 0) {
			hexagons[x,y].isHighLighted = (select != 3);
			if (select == 1) select = 3;
			hexagons[x,y].sprite.spriteId = select;
			if(select == 2 || select == 11) {
				(hexagons[x,y]).GetComponent<Animation>().Play();
			}
			else {
				(hexagons[x,y]).GetComponent<Animation>().Stop();
				(hexagons[x,y]).transform.localScale = new Vector3(1,1,1);
			}
		}
	}
	/// <summary>
	/// A neighbour counts as outside the movement area when it is not highlighted, or, in aerial
	/// mode, when its sprite id is not 3. There is no bounds check, so callers only pass neighbours
	/// they have already kept inside the grid.
	/// </summary>
	private bool IsOutsideBorder(int i, int j, bool aerial)
	{
		if(aerial && hexagons[i,j].sprite.spriteId != 3) return true;
		if(!hexagons[i,j].isHighLighted) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// A neighbour is outside the attack area when its hex distance from the selected unit exceeds
	/// DamageRangeInfantry. Needs selectedUnit set. Off-grid coordinates give distance 10000, so
	/// they count as outside.
	/// </summary>
	private bool IsOutsideAttackBorder(int i, int j)
	{
		if(ManhattanDistance(selectedUnit.row, selectedUnit.column, i , j) > selectedUnit.DamageRangeInfantry)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Builds a closed outline around all highlighted hexes. In aerial mode, only highlighted hexes
	/// with sprite id 3 count. For each such hex, it adds a corner point on every side that faces
	/// an outside neighbour or the map edge. It then orders the points into a chain, pulls in far
	/// stragglers and draws a looping spline with the line width. Calling it with select false
	/// destroys the current outline.
	/// </summary>
	public void HighLightMovementBorder(bool select, int width = 3, bool aerial = false) {
		if(!select) {
			VectorLine.Destroy(ref spline);
			return;
		}
		List<Vector3> mypoints = new List<Vector3>();
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				if(hexagons[i,j].isHighLighted)
				{
					if(aerial && hexagons[i,j].sprite.spriteId != 3)continue;
					//COORNER DOWN & COORNER UP
					if((i == 0))
					{
						// UP
						Debug.Log("adding UP: " + (i) + " " + (j));
						// Corner offsets from the tile centre: ±0.07 in x and +0.11 in y for the
						// two upper corners, -0.11 for the lower ones, and ±0.15 in x for the side
						// points. The top row always gets its upper edge, since nothing lies
						// beyond it.
						mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0));
						mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0));
					}
					else if((i == rows-1))
					{
						// DOWN
						Debug.Log("adding DOWN: " + (i) + " " + (j));
						mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0));
						mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0));
					}
					else {
						// Rows are offset by parity. The hex straight below or above meets an even
						// row on its right and an odd row on its left, so the matching corner is
						// added.
						if(IsOutsideBorder(i + 1, j, aerial)) {
							if (i % 2 == 0) {
								Debug.Log("adding RD: " + (i) + " " + (j));
								mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0)); // RD
							}
							else {
								Debug.Log("adding LD: " + (i) + " " + (j));
								mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
							}
						}
						if(IsOutsideBorder(i - 1, j, aerial)) {
							if (i % 2 == 0) {
								Debug.Log("adding RU: " + (i) + " " + (j));
								mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0)); // RU
							}
							else {
								Debug.Log("adding LU: " + (i) + " " + (j));
								mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
							}
						}
						// The second diagonal neighbour is in column j - 1 for even rows and j + 1
						// for odd rows. The column guard keeps that index inside the grid.
						if (i % 2 == 0) {
							if(j > 0)
							{
								if(IsOutsideBorder(i - 1, j - 1, aerial)) {
									Debug.Log("adding LU: " + (i) + " " + (j));
									mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
								}
								if(IsOutsideBorder(i + 1, j - 1, aerial)) {
									Debug.Log("adding LD: " + (i) + " " + (j));
									mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
								}
							}
							
						}
						else {
							if(j < columns-1)
							{							
								if(IsOutsideBorder(i - 1, j + 1, aerial)) {
									Debug.Log("adding RU: " + (i) + " " + (j));
									mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0)); // RU
								}
								if(IsOutsideBorder(i + 1, j + 1, aerial)) {
									Debug.Log("adding RD: " + (i) + " " + (j));
									mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0)); // RD
								}
							}
						}
					}
					//COORNER LEFT & COORNER RIGHT
					if((j == 0))
					{
						// Edge columns always get their side point. The left column also gets both
						// left corners on even rows, and the right column both right corners on
						// odd rows.
						mypoints.Add(GetMapPos(i, j) + new Vector3(-0.15f,  0f, 0));
						if(i % 2 == 0) {
							Debug.Log("adding LEFT: " + (i) + " " + (j));
							mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
							mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
						}
					}
					else if((j == columns-1))
					{
						mypoints.Add(GetMapPos(i, j) + new Vector3(+0.15f,  0f, 0));
						if(i % 2 != 0) {
							Debug.Log("adding RIGHT: " + (i) + " " + (j));
							mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0)); // RU
							mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0)); // RD
						}
					}
					else
					{
						// Interior columns add a side point only when the left or right neighbour
						// is outside.
						if(IsOutsideBorder(i, j - 1, aerial)) {
							mypoints.Add(GetMapPos(i, j) + new Vector3(-0.15f,  0f, 0));
						}
						if(IsOutsideBorder(i, j + 1, aerial)) {
							mypoints.Add(GetMapPos(i, j) + new Vector3(+0.15f,  0f, 0));
						}
					}
				}
			}
		}
		// No highlighted hex means no outline. It returns here before any VectorLine is created,
		// so the old spline is kept.
		if(mypoints.Count < 1) {
			UnityEngine.Debug.LogWarning("Border spline doesn't have enough points. Aborting.");
			return;
		}
		// Greedy ordering: for each point, the nearest of the points after it is swapped into the
		// next slot, so consecutive points follow the outline instead of grid scan order.
		int smallestIndex = 0;
		float smallestDist = 0;
		// TRIER 
		for (int k = 0; k < mypoints.Count-1; k++) {
			smallestDist = 1000;
			for (int l = k+1; l < mypoints.Count; l++) {
				if(Vector3.Distance(mypoints[k], mypoints[l]) < smallestDist) {
					smallestDist = Vector3.Distance(mypoints[k], mypoints[l]);
					smallestIndex = l;
				}
			}
			Vector3 c = mypoints[smallestIndex];
			mypoints[smallestIndex] = mypoints[k+1];
			mypoints[k+1] = c;
		}
		// A point more than 0.16 from its predecessor is moved onto the predecessor. This happens
		// in order, so one collapse can pull in the points after it too, and jumps across the map
		// do not appear as lines through the area.
		for (int k = 0; k < mypoints.Count-1; k++) {
			if(Vector3.Distance(mypoints[k], mypoints[k+1]) > 0.16f)
			{
				mypoints[k+1] = mypoints[k];
			}
		}
		// The spline gets three segments per control point. The point array holds one more entry
		// than the segment count, and the last argument to MakeSpline closes the loop.
		spline = new VectorLine ("Spline", new Vector3 [mypoints.Count * 3 + 1], null, width, LineType.Continuous);
		if(!aerial) {
			spline.material = matBorderMove;
		}
		else {
			spline.material = matBorderAerial;
		}
		spline.MakeSpline(mypoints.ToArray (), mypoints.Count * 3, true);
		spline.Draw3D();
	}

	/// <summary>
	/// Same outline method as HighLightMovementBorder, built from hexes flagged by
	/// HighlightAttackHex. A neighbour counts as outside when it is beyond the selected unit's
	/// infantry damage range. Always uses the aerial material and keeps its own spline2, so both
	/// outlines can show at once. Needs selectedUnit set whenever any interior hex is flagged.
	/// </summary>
	public void HighLightAttackBorder(bool select, int width = 3, bool aerial = false) {
		if(!select) {
			VectorLine.Destroy(ref spline2);
			return;
		}
		List<Vector3> mypoints = new List<Vector3>();
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				if(hexagons[i,j].isAttackHighlighted)
				{
					//COORNER DOWN & COORNER UP
					if((i == 0))
					{
						//UP
						mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0));
						mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0));
					}
					else if((i == rows-1))
					{
						//DOWN
						mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0));
						mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0));
					}
					else {
						// The same parity rules for corners as in the movement outline, using the
						// range test instead of the highlight test.
						if(IsOutsideAttackBorder(i + 1, j)) {
							if (i % 2 == 0) {
								mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0)); // RD
							}
							else {
								mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
							}
						}
						if(IsOutsideAttackBorder(i - 1, j)) {
							if (i % 2 == 0) {
								mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0)); // RU
							}
							else {
								mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
							}
						}
						if (i % 2 == 0) {
							if(j > 0)
							{
								if(IsOutsideAttackBorder(i - 1, j - 1)) {
									mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
								}
								if(IsOutsideAttackBorder(i + 1, j - 1)) {
									mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
								}
							}
							
						}
						else {
							if(j < columns-1)
							{							
								if(IsOutsideAttackBorder(i - 1, j + 1)) {
									mypoints.Add(GetMapPos(i, j) + new Vector3(+0.07f,  0.11f, 0)); // RU
								}
								if(IsOutsideAttackBorder(i + 1, j + 1)) {
									mypoints.Add(GetMapPos(i, j) + new Vector3(+0.07f, -0.11f, 0)); // RD
								}
							}
						}
					}
					//COORNER LEFT & COORNER RIGHT
					if((j == 0))
					{
						mypoints.Add(GetMapPos(i, j) + new Vector3(-0.15f,  0f, 0));
						if(i % 2 == 0) {
							mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f,  0.11f, 0)); // LU
							mypoints.Add(GetMapPos(i, j) + new Vector3( -0.07f, -0.11f, 0)); // LD
						}
					}
					else if((j == columns-1))
					{
						mypoints.Add(GetMapPos(i, j) + new Vector3(+0.15f,  0f, 0));
						if(i % 2 != 0) {
							mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f,  0.11f, 0)); // RU
							mypoints.Add(GetMapPos(i, j) + new Vector3( +0.07f, -0.11f, 0)); // RD
						}
					}
					else
					{
						if(IsOutsideAttackBorder(i, j - 1)) {
							mypoints.Add(GetMapPos(i, j) + new Vector3(-0.15f,  0f, 0));
						}
						if(IsOutsideAttackBorder(i, j + 1)) {
							mypoints.Add(GetMapPos(i, j) + new Vector3(+0.15f,  0f, 0));
						}
					}
				}
			}
		}
		// With no flagged hexes, it returns before the fade effect is scheduled.
		if(mypoints.Count < 1) {
			UnityEngine.Debug.LogWarning("Border spline doesn't have enough points. Aborting.");
			return;
		}
		int smallestIndex = 0;
		float smallestDist = 0;
		// TRIER 
		for (int k = 0; k < mypoints.Count-1; k++) {
			smallestDist = 1000;
			for (int l = k+1; l < mypoints.Count; l++) {
				if(Vector3.Distance(mypoints[k], mypoints[l]) < smallestDist) {
					smallestDist = Vector3.Distance(mypoints[k], mypoints[l]);
					smallestIndex = l;
				}
			}
			Vector3 c = mypoints[smallestIndex];
			mypoints[smallestIndex] = mypoints[k+1];
			mypoints[k+1] = c;
		}
		// Attack points more than 0.8 apart are collapsed here, a looser limit than the movement
		// outline's 0.16.
		for (int k = 0; k < mypoints.Count-1; k++) {
			if(Vector3.Distance(mypoints[k], mypoints[k+1]) > 0.8f)
			{
				mypoints[k+1] = mypoints[k];
			}
		}
		// The name "AttackSpline" is what AddEffectOnSpline looks up, through the "Vector
		// AttackSpline" object name.
		spline2 = new VectorLine ("AttackSpline", new Vector3 [mypoints.Count * 3 + 1], null, width, LineType.Continuous);
		spline2.material = matBorderAerial;
		spline2.MakeSpline(mypoints.ToArray (), mypoints.Count * 3, true);
		spline2.Draw3D();



		// Runs 0.05 s after the draw. It restarts or adds the fade on the attack border's object,
		// "Vector AttackSpline", apart from the movement border's "Vector Spline".
		Invoke("AddEffectOnSpline", 0.05f);
	}

	/// <summary>
	/// Restarts an existing fade component rather than adding a second one when the outline is
	/// redrawn. Nothing happens if the object is not found.
	/// </summary>
	void AddEffectOnSpline(){
		GameObject g = GameObject.Find("Vector AttackSpline");
		if(g){
			if(g.GetComponent<ReduceTransparency>()){
				g.GetComponent<ReduceTransparency>().Restart();
			} else {
				g.AddComponent<ReduceTransparency>();
			}
		}
	}

	public bool IsMineHex(int x, int y) {
		return hexagons[x, y].hexType == HexType.Minefields;
	}
	public bool IsHedgehogHex(int x, int y) {
		return hexagons[x, y].hexType == HexType.Hedgehogs;
	}
	public bool IsSwampHex(int x, int y) {
		return hexagons[x, y].hexType == HexType.Swamp;
	}
	/// <summary>
	/// City, station and depot checks test for an attached reference; the terrain checks above
	/// compare hexType. None of them check bounds.
	/// </summary>
	public bool IsCityHex(int x, int y) {
		return hexagons[x, y].city != null;
	}
	public bool IsRailStationHex(int x, int y) {
		return hexagons[x, y].station != null;
	}
	public bool IsDepotHex(int x, int y) {
		return hexagons[x, y].depot != null;
	}
	/// <summary>
	/// Off-grid coordinates return false. Any unit whose nation differs from nat counts as an
	/// enemy, including a bridge unit.
	/// </summary>
	public bool IsEnemyInHex(int x, int y, WarUnit.Nation nat) {
		if(x < 0 || y < 0 || x >= rows || y >= columns)return false;
		if(units[x,y] != null && units[x,y].nationType != nat) 
			return true;
		return false;
	}
	/// <summary>
	/// Clears the unit slot, then puts back the bridge unit if the hex is a linked bridge, so the
	/// crossing stays in the grid after its occupant dies.
	/// </summary>
	public void NotifyDeath(int x, int y) {
		units[x,y] = null;
		if(hexagons[x, y].isBridge && hexagons[x,y].bridgeLink != null)
		{
			units[x,y] = hexagons[x, y].bridgeLink;

		}
	}
	public bool IsHighlightedSupplyHex(int x, int y) {
		if(x < 0 || y < 0 || x >= rows || y >= columns)return false;
		return hexagons[x, y].isHighLighted;
	}

	/// <summary>
	/// Rules for entering a hex during Pathfind: it must be inside the grid and not
	/// BlackFuckingHole or Blocked, and a 10-unit ray from the offset tile position must hit no
	/// collider. Tanks and artillery cannot enter Forest or Hedgehogs, and infantry cannot cross
	/// barbed wire. An occupied hex is allowed only if the occupant is the selected unit or a
	/// bridge.
	/// </summary>
	public bool IsValidPathfindHex(int x, int y) {
		if(x < 0 || y < 0 || x >= rows || y >= columns) return false;
		if(hexagons[x, y].hexType == HexType.BlackFuckingHole) {
			return false;
		}
		// The ray starts 2 units along -z from the tile and runs in the map's back direction, so
		// any collider there blocks both movement and spawning.
		if(Physics.Raycast(GetMapPos(x, y) + new Vector3(0, 0, -2), transform.TransformDirection(Vector3.back), 10)) {
			return false;
		}
		if(hexagons[x, y].hexType == HexType.Blocked)return false;
		if(selectedUnit != null) {
			if(hexagons[x, y].hexType == HexType.Forest) {
				if(selectedUnit.unitType == WarUnit.UnitType.Tank || selectedUnit.unitType == WarUnit.UnitType.Artilery) return false;
			}
			if(hexagons[x, y].hexType == HexType.Hedgehogs) {
				if(selectedUnit.unitType == WarUnit.UnitType.Tank || selectedUnit.unitType == WarUnit.UnitType.Artilery) return false;
			}
			if(hexagons[x, y].isBarbedWire && selectedUnit.unitType == WarUnit.UnitType.Infantry) {
				return false;
			}
		}
		if(units[x, y] == null || units[x,y] == selectedUnit) {
			return true;
		}
		//if bridge, we want to cross it with whoever we want
		if(units[x, y] != null && units[x, y].isBridge) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Off-grid hexes count as fogged. The tile is found by child name with the same row-major
	/// numbering as Awake.
	/// </summary>
	public bool IsUnderFog(int x, int y) {
		if(x < 0 || y < 0 || x >= rows || y >= columns) return true;
		Hexagon1 temp = this.transform.Find("Hexagon"+((x)*columns+y)).GetComponent<Hexagon1>();
		bool a = temp.IsUnderFog();
		return a;
	}
	/// <summary>
	/// Expects a unit on the hex; an empty hex has no isBridge to read.
	/// </summary>
	public bool IsBridge(int x, int y) {
		return units[x,y].isBridge;
	}
	public bool IsForestHex(int x, int y) {
		if(hexagons[x,y] == null) {
			return false;
		}
		return hexagons[x,y].hexType == HexType.Forest;
	}
	/// <summary>
	/// Returns a code for the hex seen from the selected unit. 0 means unusable: no selection, off
	/// grid, Blocked, BlackFuckingHole, fogged, or terrain closed to this unit type. 3 is a
	/// friendly unit. 2, 7 and 8 are enemy infantry, tank and artillery. For an empty hex, 1 is
	/// Grasslands, 4 is Hills or Hedgehogs, 5 is Forest and 6 is Minefields. Any other empty
	/// terrain, such as Swamp, returns 0.
	/// </summary>
	public int IsValidHighlightHex(int x, int y) {
		if(selectedUnit == null) {
			return 0;
		}
		if(x < 0 || y < 0 || x >= rows || y >= columns || (hexagons[x, y].hexType == HexType.Blocked)) {
			return 0;
		}
		if(hexagons[x, y].hexType == HexType.BlackFuckingHole) {
			return 0;
		}
		if(IsUnderFog(x, y)) {
			return 0;
		}
		// Occupant checks come before the terrain rules, so an enemy in a forest still returns its
		// enemy code even when the selected unit is a tank.
		if(units[x, y] != null) {
			if(units[x, y].nationType == selectedUnit.nationType) return 3;
			if(units[x, y].unitType == WarUnit.UnitType.Infantry) return 2;
			if(units[x, y].unitType == WarUnit.UnitType.Tank) return 7;
			if(units[x, y].unitType == WarUnit.UnitType.Artilery) return 8;
		}

		if(hexagons[x, y].hexType == HexType.Forest) {
			if(selectedUnit.unitType == WarUnit.UnitType.Tank || selectedUnit.unitType == WarUnit.UnitType.Artilery) return 0;
		}
		if(hexagons[x, y].isBarbedWire && selectedUnit.unitType == WarUnit.UnitType.Infantry) {
			return 0;
		}

		if(units[x, y] == null) {
			if(hexagons[x, y].hexType == HexType.Hedgehogs) {
				if(selectedUnit.unitType == WarUnit.UnitType.Tank || selectedUnit.unitType == WarUnit.UnitType.Artilery) return 0;
			}
			if(hexagons[x, y].hexType == HexType.Grasslands) return 1;
			if(hexagons[x, y].hexType == HexType.Hills || hexagons[x, y].hexType == HexType.Hedgehogs) return 4;
			if(hexagons[x, y].hexType == HexType.Forest) return 5;
			if(hexagons[x, y].hexType == HexType.Minefields) return 6;
		}
		return 0;
	}
	/// <summary>
	/// Like IsValidPathfindHex without the unit-type rules, and any occupant, including a bridge,
	/// makes the hex invalid.
	/// </summary>
	public bool IsValidSpawnHex(int x, int y) {
		if(x < 0 || y < 0 || x >= rows || y >= columns) return false;
		if(hexagons[x, y].hexType == HexType.BlackFuckingHole) {
			return false;
		}
		if(Physics.Raycast(GetMapPos(x, y) + new Vector3(0, 0, -2), transform.TransformDirection(Vector3.back), 10)) {
			return false;
		}
		if(units[x, y] != null) return false;
		if(hexagons[x, y].hexType == HexType.Blocked)return false;
		return true;
	}

	/// <summary>
	/// Highlights or clears the six neighbours of (x, y) that are free to spawn on. Code 4 marks a
	/// hex and 3 clears it. The two diagonal neighbours are in column y - 1 for even rows and y + 1
	/// for odd rows, matching Pathfind.
	/// </summary>
	public void HighLightSpawningHexes(bool select, int x, int y) {
		if(IsValidSpawnHex(x-1, y)) {
			HighlightHex(select?4:3,x-1,y);}
		if(IsValidSpawnHex(x+1, y)) {
			HighlightHex(select?4:3,x+1,y);}
		if(IsValidSpawnHex(x, y-1)) {
			HighlightHex(select?4:3,x,y-1);}
		if(IsValidSpawnHex(x, y+1)) {
			HighlightHex(select?4:3,x,y+1);}
		if(x % 2 == 0) {
			if(IsValidSpawnHex(x-1, y-1)) {
				HighlightHex(select?4:3,x-1,y-1);}
			if(IsValidSpawnHex(x+1, y-1)) {
				HighlightHex(select?4:3,x+1,y-1);}
		}else {
			if(IsValidSpawnHex(x-1, y+1)) {
				HighlightHex(select?4:3,x-1,y+1);}
			if(IsValidSpawnHex(x+1, y+1)) {
				HighlightHex(select?4:3,x+1,y+1);}
		}
	}
	/// <summary>
	/// Goes over the current player's units only. A unit whose ShowSupplyInfo returns true is
	/// marked or cleared by select. When it returns false during a clear, the hex is unhighlighted
	/// anyway and the unit is asked once more to hide its info.
	/// </summary>
	public void HighLightSupplyHexes(bool select, int supplyType) {
		for (int i = 0; i < rows; i++) {
			for(int j = 0; j < columns; j++) {
				if(units[i,j] != null && units[i,j].nationType == players[currentPlayer].nation) {
					// let the unit decide which info to show
					if(units[i,j].ShowSupplyInfo(select)) {
						HighlightHex(select?4:3,i,j);
					}
					// otherwise remove the glow effect
					else if(!select) {
						HighlightHex(3,i,j);
						units[i,j].ShowSupplyInfo(false);
					}
				}
			}
		}
	}
	/// <summary>
	/// Marks or clears every empty hex flagged for paratroops.
	/// </summary>
	public void HighLightParatroopSupply(bool select) {
		for (int i = 0; i < rows; i++) {
			for(int j = 0; j < columns; j++) {
				if(units[i,j] == null && hexagons[i, j].isParatroop) {
					HighlightHex(select?4:3,i,j);
				}
			}
		}
	}

	private void HighLightAntiAerialGunCoverage(bool select) {
		
		AIPlayer.Instance.ShowAntiAerialCoverage(select);

	}
	
	/// <summary>
	/// Breadth-first search on the hex grid. The returned steps run from the destination back to
	/// the start, so the first element is the last move. Each entry in next is (row, column, steps
	/// so far), and the start has -1 so that it counts as step 0. A hex is marked visited when it
	/// is queued, so a hex dropped later as invalid is never reached another way. The result is
	/// empty when the destination is unreachable or equals the start.
	/// </summary>
	public List<Vector2> Pathfind(int startX, int startY, int destX, int destY, int movementRange) {
		List<Vector2> path = new List<Vector2>();
		List<Vector3> next = new List<Vector3>();
		bool[,] isVisited = new bool[rows, columns];
		// Direction code of the move that first reached each hex: 0 is from below in row index, 1
		// from the next column, 2 from above, 3 from the previous column, and 4 to 7 are the
		// parity-dependent diagonals. The backtrack below relies on this.
		int[,] movedFrom = new int[rows, columns];
		bool foundDest = false;
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < columns; j++) {
				movedFrom[i, j] = -1;
				isVisited[i,j] = false;
			}
		}
		next.Add(new Vector3(startX, startY, -1));
		isVisited[startX, startY] = true;
		while(true) {
			if(next.Count == 0) {
				break;
			}
			// Number of steps needed to reach the hexes this entry will queue.
			int currentLowestDist = (int)next[0].z+1;

			// && binds tighter than ||. So the range cap applies only while the human player is
			// active, while any hex failing IsValidPathfindHex is always dropped. The start gives
			// 0 here and is never dropped, so a unit can always path out of its own hex.
			if(currentLowestDist > movementRange && HumanPlayer.Instance.Active || !IsValidPathfindHex((int)next[0].x, (int)next[0].y)) {
				if(currentLowestDist > 0) {
					next.Remove(next[0]);
					continue;
				}
			}

			// Each neighbour is queued only once, with its entry direction written before it is
			// marked visited.
			if(next[0].x > 0) {
				if(!isVisited[(int)next[0].x - 1, (int)next[0].y]) {
					movedFrom[(int)next[0].x - 1, (int)next[0].y] = 0;
					next.Add(new Vector3(next[0].x - 1, next[0].y, currentLowestDist));
					isVisited[(int)next[0].x - 1, (int)next[0].y] = true;
				}
			}
			if(next[0].y > 0) {
				if(!isVisited[(int)next[0].x, (int)next[0].y - 1]) {
					movedFrom[(int)next[0].x, (int)next[0].y - 1] = 1;
					next.Add(new Vector3(next[0].x, next[0].y - 1, currentLowestDist));
					isVisited[(int)next[0].x, (int)next[0].y - 1] = true;
				}
			}
			if(next[0].x < rows-1) {
				if(!isVisited[(int)next[0].x + 1, (int)next[0].y]) {
					movedFrom[(int)next[0].x + 1, (int)next[0].y] = 2;
					next.Add(new Vector3(next[0].x + 1, next[0].y, currentLowestDist));
					isVisited[(int)next[0].x + 1, (int)next[0].y] = true;
				}
			}
			if(next[0].y < columns-1) {
				if(!isVisited[(int)next[0].x, (int)next[0].y + 1]) {
					movedFrom[(int)next[0].x, (int)next[0].y + 1] = 3;
					next.Add(new Vector3(next[0].x, next[0].y + 1, currentLowestDist));
					isVisited[(int)next[0].x, (int)next[0].y + 1] = true;
				}
			}
			// decalage imparipair
			if((int)next[0].x % 2 == 1) {
				// Odd rows link to the next column on the rows above and below; even rows link to
				// the previous column. This is the same offset layout the border and spawn code
				// use.
				if(next[0].x > 0) {
					if(next[0].y < columns-1) {
						if(!isVisited[(int)next[0].x - 1, (int)next[0].y + 1]) {
							movedFrom[(int)next[0].x - 1, (int)next[0].y + 1] = 4;
							next.Add(new Vector3(next[0].x - 1, next[0].y + 1, currentLowestDist));
							isVisited[(int)next[0].x - 1, (int)next[0].y + 1] = true;
						}
					}
				}
				if(next[0].x < rows-1) {
					if(next[0].y < columns-1) {
						if(!isVisited[(int)next[0].x + 1, (int)next[0].y + 1]) {
							movedFrom[(int)next[0].x + 1, (int)next[0].y + 1] = 5;
							next.Add(new Vector3(next[0].x + 1, next[0].y + 1, currentLowestDist));
							isVisited[(int)next[0].x + 1, (int)next[0].y + 1] = true;
						}
					}
				}
			} else {
				if(next[0].x > 0) {
					if(next[0].y > 0) {
						if(!isVisited[(int)next[0].x - 1, (int)next[0].y - 1]) {
							movedFrom[(int)next[0].x - 1, (int)next[0].y - 1] = 6;
							next.Add(new Vector3(next[0].x - 1, next[0].y - 1, currentLowestDist));
							isVisited[(int)next[0].x - 1, (int)next[0].y - 1] = true;
						}
					}
				}
				if(next[0].x < rows-1) {
					if(next[0].y > 0) {
						if(!isVisited[(int)next[0].x + 1, (int)next[0].y - 1]) {
							movedFrom[(int)next[0].x + 1, (int)next[0].y - 1] = 7;
							next.Add(new Vector3(next[0].x + 1, next[0].y - 1, currentLowestDist));
							isVisited[(int)next[0].x + 1, (int)next[0].y - 1] = true;
						}
					}
				}
			}

			// The destination is checked only after its own neighbours are queued. An occupied
			// destination that fails IsValidPathfindHex was already dropped above, so it is never
			// found.
			if(next[0].x == destX) {
				if(next[0].y == destY) {
					foundDest = true;
					break;
				}
			}
			next.Remove(next[0]);
		}
		if(foundDest) {
			int xt = destX;
			int yt = destY;
			// Walks back from the destination by undoing each stored direction. For example, code
			// 2 means the hex was entered from (xt - 1, yt), so (1, 0) is recorded and xt goes
			// down by 1.
			while(xt != startX || yt != startY) {
				switch(movedFrom[xt, yt]) {
				case 0:
					path.Add(new Vector2(-1, 0));
					xt += 1;
					break;
				case 1:
					path.Add(new Vector2(0, -1));
					yt += 1;
					break;
				case 2:
					path.Add(new Vector2(1, 0));
					xt -= 1;
					break;
				case 3:
					path.Add(new Vector2(0, 1));
					yt -= 1;
					break;
				// impair
				case 4:
					path.Add(new Vector2(-1, +1));
					xt += 1;
					yt -= 1;
					break;
				case 5:
					path.Add(new Vector2(1, 1));
					xt -= 1;
					yt -= 1;
					break;
				// pair
				case 6:
					path.Add(new Vector2(-1, -1));
					xt += 1;
					yt += 1;
					break;
				case 7:
					path.Add(new Vector2(1, -1));
					xt -= 1;
					yt += 1;
					break;
				}
			}

			return path;
		}
		else {
			return path;
		}
	}
	/// <summary>
	/// Hex step count found by walking one hex at a time from (xAI, yAI) toward (xT, yT). Either
	/// end outside the grid returns 10000.
	/// </summary>
	public int ManhattanDistance(int xAI, int yAI, int xT, int yT) {
		int distance = 0;
		Vector2 coor = new Vector2(xAI, yAI);
		if(xAI >= rows || yAI >= columns || xAI < 0 || yAI < 0) { return 10000; }
		if(xT >= rows || yT >= columns || xT < 0 || yT < 0) { return 10000; }
		int xx=0, yy=0;

		// Each step moves the row toward the target. It also moves the column when only the column
		// differs, or when the row's parity allows that diagonal (odd rows toward +y, even rows
		// toward -y); otherwise it moves the row only. Example: (1, 0) to (2, 1) is one diagonal
		// step, and (0, 0) to (2, 0) is two row steps.
		while(coor != new Vector2(xT, yT)) {
			xx = 0; yy = 0;
			if(coor.x < xT) {xx = 1;}
			else if(coor.x > xT) {xx = -1;}

			if(coor.y < yT) {yy = 1;}
			else if(coor.y > yT) {yy = -1;}

			if(xx == 0 || xx == 0) {
				coor += new Vector2(xx, yy);
			} else if((int)coor.x % 2 == 1 && yy == 1) {
				coor += new Vector2(xx, yy);
			} else if((int)coor.x % 2 == 0 && yy == -1) {
				coor += new Vector2(xx, yy);
			} else {
				coor += new Vector2(xx, 0);
			}
			distance++;
		}
		return distance;
	}
	/// <summary>
	/// Picks the neighbour of (xAI, yAI) that is farthest from (xT, yT) and usable, as judged by
	/// the checks below. The distance has to strictly exceed the best found so far, so ties keep
	/// the earlier direction. Returns the step as a (row, column) offset, or (0, 0) when no
	/// neighbour moves away.
	/// </summary>
	public Vector2 MoveFromTarget(int xAI, int yAI, int xT, int yT) {
		Vector2 direction = Vector2.zero;
		int minDist = ManhattanDistance(xAI, yAI, xT, yT);
		int newDist;
		int validState = 0;
		if((newDist = ManhattanDistance(xAI - 1, yAI, xT, yT)) > minDist) {
			validState = Instance.IsValidHighlightHex(xAI -1, yAI);
			// 0, 2, 3, 7 and 8 are the unusable, friendly and enemy codes from
			// IsValidHighlightHex. Only an empty, passable neighbour raises minDist for the checks
			// that follow and becomes the direction.
			if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
				minDist = newDist;
				direction = new Vector2(-1, 0);
			}
		}
		if((newDist = ManhattanDistance(xAI + 1, yAI, xT, yT)) > minDist) {
			validState = Instance.IsValidHighlightHex(xAI + 1, yAI);
			if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
				minDist = newDist;
				direction = new Vector2(+1, 0);
			}
		}
		if((newDist = ManhattanDistance(xAI, yAI - 1, xT, yT)) > minDist) {
			validState = Instance.IsValidHighlightHex(xAI, yAI - 1);
			if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
				minDist = newDist;
				direction = new Vector2(0, -1);
			}
		}
		if((newDist = ManhattanDistance(xAI, yAI + 1, xT, yT)) > minDist) {
			validState = Instance.IsValidHighlightHex(xAI, yAI + 1);
			if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
				minDist = newDist;
				direction = new Vector2(0, +1);
			}
		}
		// The diagonal neighbours depend on row parity, as in Pathfind.
		if(xAI % 2 == 1) {
			if((newDist = ManhattanDistance(xAI - 1, yAI + 1, xT, yT)) > minDist) {
				validState = Instance.IsValidHighlightHex(xAI - 1, yAI + 1);
				if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
					minDist = newDist;
					direction = new Vector2(-1, +1);
				}
			}
			if((newDist = ManhattanDistance(xAI + 1, yAI + 1, xT, yT)) > minDist)  {
				validState = Instance.IsValidHighlightHex(xAI + 1, yAI + 1);
				if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
					minDist = newDist;
					direction = new Vector2(+1, +1);
				}
			}
		} else if(xAI % 2 == 0) {
			if((newDist = ManhattanDistance(xAI - 1, yAI - 1, xT, yT)) > minDist)  {
				validState = Instance.IsValidHighlightHex(xAI - 1, yAI - 1);
				if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
					minDist = newDist;
					direction = new Vector2(-1, -1);
				}
			}
			if((newDist = ManhattanDistance(xAI + 1, yAI - 1, xT, yT)) > minDist)  {
				validState = Instance.IsValidHighlightHex(xAI + 1, yAI - 1);
				if(validState != 0 && validState != 2 && validState != 3 && validState != 7 && validState != 8) {
					minDist = newDist;
					direction = new Vector2(+1, -1);
				}
			}
		}

		return direction;
	}
	/// <summary>
	/// Previews an attack by the selected unit on the unit at (x, y). Human-nation units and empty
	/// or off-grid hexes are skipped. The unit's distanceFromDoer is replaced only by a shorter
	/// distance or by 10000, which means no measured distance and damage is worked out as at range
	/// 1. That stored value is what Action later passes to Attack.
	/// </summary>
	public void ShowAttackable(bool isShow, int x, int y, int distanceFromAttacker, bool brokenArrow) {
		if(selectedUnit == null) return;
		if(x < 0 || y < 0 || x >= rows || y >= columns) return;
		if(units[x, y] != null) {
			if(units[x, y].nationType == HumanPlayer.Instance.nation) return;
			if((units[x,y].distanceFromDoer > distanceFromAttacker ) || (distanceFromAttacker == 10000)) {
				units[x, y].distanceFromDoer = distanceFromAttacker;
				int distAdapt = (distanceFromAttacker == 10000) ? 1 : distanceFromAttacker;
				if(units[x, y].unitType == WarUnit.UnitType.Tank) {
					// The attacker's defence factor is its multiplier times 10 under smoke screen,
					// and times 0.5 when flanked. For example, 1.2 with smoke and no flank gives
					// 12.
					units[x, y].ShowAttackable(isShow, selectedUnit.Health, selectedUnit.DamageTank(distAdapt), selectedUnit.unitSize, selectedUnit.unitType, selectedUnit.IsEntrenched, selectedUnit.AttackModifiers.DefenseMultiplier * (selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)? 10:1) * (selectedUnit.flanked? 0.5f: 1f), brokenArrow);
				}
				else if(units[x, y].unitType == WarUnit.UnitType.Infantry) {
					units[x, y].ShowAttackable(isShow, selectedUnit.Health, selectedUnit.DamageInfantry(distAdapt), selectedUnit.unitSize, selectedUnit.unitType, selectedUnit.IsEntrenched, selectedUnit.AttackModifiers.DefenseMultiplier * (selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)? 10:1) * (selectedUnit.flanked? 0.5f: 1f), brokenArrow);
				}
				// Separate if rather than else-if, but a unit has only one type, so at most one
				// preview runs.
				if(units[x, y].unitType == WarUnit.UnitType.Artilery) {
					units[x, y].ShowAttackable(isShow, selectedUnit.Health, selectedUnit.DamageArtilery(distAdapt), selectedUnit.unitSize, selectedUnit.unitType, selectedUnit.IsEntrenched, selectedUnit.AttackModifiers.DefenseMultiplier * (selectedUnit.combatState.IsEnabled(WarUnit.CombatStates.SmokeScreen)? 10:1) * (selectedUnit.flanked? 0.5f: 1f), brokenArrow);
				}
			}
		}
	}
	/* ---------------UNIT --------------*/
	public void RegisterWarUnit(WarUnit toRegister) {
		// Stores the unit at its own row and column, replacing whatever was there.
		units[toRegister.row,toRegister.column] = toRegister;
	}
	public int WhatIsSelected(WarUnit sel) {
		if(selectedUnit != null) {
			if(selectedUnit == sel) {
				return 1;//unit
			}
			return -1; //something selected, not this one
		}
		return 0;// nothing
	}
	/// <summary>
	/// Stores the coordinates and selects the unit on that hex, or none when deselecting. When a
	/// unit is selected, any previous unit is deselected first, and HumanPlayer's under-unit
	/// selection display is shown only when nothing is selected.
	/// </summary>
	public void SelectWarUnit(int i, int j, bool select) {
		if(selectedI != i && selectedJ != j && !select) {
			return;
		}
		if(select && selectedUnit) {
				selectedUnit.SelectUnit(false);
		}
		selectedI = i;
		selectedJ = j;
		selectedUnit = (select)?units[i, j]:null;
		if(selectedUnit == null) {
			HumanPlayer.Instance.ShowSelectionUnderUnits(true);
		}
		else {
			HumanPlayer.Instance.ShowSelectionUnderUnits(false);
		}
	}
	/// <summary>
	/// When a unit is waiting in queueUnit, the current unit and its target are set idle, the
	/// waiting unit is selected and the wait is cleared. Returns whether that happened.
	/// </summary>
	public bool SelectUnitInQueue() {
		if(queueUnit) {
			if(selectedUnit) {

				UnityEngine.Debug.Log("not!");

				selectedUnit.IsIdle = true;
				if(selectedUnit.Target)
				{
					selectedUnit.Target.IsIdle = true;
				}
			}
				queueUnit.SelectUnit(true);
			queueUnit = null;
			return true;

		}
		return false;
	}
	public void SelectUnitQueue(WarUnit queuedUnit) {
	}
	public void RefreshSelected() {
		if(selectedUnit != null) {
			selectedUnit.RefreshSelect();
		}
	}
	/// <summary>
	/// Moves a grid entry without touching the unit itself. The old hex gets its bridge unit back
	/// if it is a linked bridge.
	/// </summary>
	public void MovedWarUnit(int x1, int y1, int x2, int y2, WarUnit kiki) {
		units[x1,y1] = null;
		units[x2, y2] = kiki;
		if(hexagons[x1, y1].isBridge && hexagons[x1,y1].bridgeLink != null){
			units[x1,y1] = hexagons[x1,y1].bridgeLink;
		}
	}
	/// <summary>
	/// Returns the counts of nearby units stored on the tile: x holds russiansNearHex and y holds
	/// germansNearHex.
	/// </summary>
	public Vector2 UpdateSurroundingUnits(int x, int y) {
		Vector2 aux;
		aux.x = hexagons[x, y].russiansNearHex;
		aux.y = hexagons[x, y].germansNearHex;
		return aux;
	}
	/// <summary>
	/// Adds 1 (coming) or -1 (leaving) for nation to the six neighbouring tiles and to any unit on
	/// them, skipping neighbours off the grid. The diagonal pair follows row parity.
	/// </summary>
	public void NotifyMovedUnit(int x, int y, bool coming, WarUnit.Nation nation) {
		if(x > 0) {
			hexagons[x - 1, y].NotifyUnitNear(coming?1:-1, nation);
			if(units[x - 1, y]) { 
				units[x - 1, y].NotifyUnitNear(coming?1:-1, nation);
			}
		}
		if(x < rows-1) {
			hexagons[x + 1, y].NotifyUnitNear(coming?1:-1, nation);
			if(units[x + 1, y]) units[x + 1, y].NotifyUnitNear(coming?1:-1, nation);
		}
		if(y > 0) {
			hexagons[x, y-1].NotifyUnitNear(coming?1:-1, nation);
			if(units[x, y - 1]) units[x, y - 1].NotifyUnitNear(coming?1:-1, nation);
		}
		if(y < columns-1) {
			hexagons[x, y + 1].NotifyUnitNear(coming?1:-1, nation);
			if(units[x, y + 1]) units[x, y + 1].NotifyUnitNear(coming?1:-1, nation);
		}
		if(x % 2 == 0) {
			if(x > 0 && y > 0) {
				hexagons[x - 1, y-1].NotifyUnitNear(coming?1:-1, nation);
				if(units[x - 1, y - 1]) units[x - 1, y - 1].NotifyUnitNear(coming?1:-1, nation);
			}
			if(x < rows-1 && y > 0) {
				hexagons[x + 1, y-1].NotifyUnitNear(coming?1:-1, nation);
				if(units[x + 1, y - 1]) units[x + 1, y - 1].NotifyUnitNear(coming?1:-1, nation);
			}
		}else {
			if(x > 0 && y < columns-1) {
				hexagons[x - 1, y+1].NotifyUnitNear(coming?1:-1, nation);
				if(units[x - 1, y + 1]) units[x - 1, y + 1].NotifyUnitNear(coming?1:-1, nation);
			}
			if(x < rows-1 && y < columns-1) {
				hexagons[x + 1, y+1].NotifyUnitNear(coming?1:-1, nation);
				if(units[x + 1, y + 1]) units[x + 1, y + 1].NotifyUnitNear(coming?1:-1, nation);
			}
		}
	}
	/// <summary>
	/// Needs selectedUnit set. It refuses while a turn is ending and ignores a move onto the unit's
	/// own hex. The grid is changed only when the unit's own MoveTo succeeds. Afterwards the old
	/// hex gets back any bridge unit and its neighbours are told the unit left.
	/// </summary>
	public void MoveTo(int x, int y, bool isNormalMovement = true) {
		if(isEndingTurn) {
			UnityEngine.Debug.Log("No more action after end turn!", selectedUnit);
			return;
		}
		int oldX = selectedUnit.row;
		int oldY = selectedUnit.column;
		if(oldX == x && oldY == y) {
			UnityEngine.Debug.Log("Useless move :<", selectedUnit);
			return;
		}
		if(players[currentPlayer] == AIPlayer.Instance) {
			// On the AI's turn, every move counts as normal movement regardless of the argument.
			if(selectedUnit.MoveTo(x, y, true))
			{
				// For the AI side's units, the map records the hex that the AIController reports, not
				// the one requested.
				if(selectedUnit.nationType == AIPlayer.Instance.nation)
				{
					AIController c = selectedUnit.GetComponent<AIController>();
					x = (int)c.moveTo.x;
					y = (int)c.moveTo.y;

				}
				// The new hex is written before the old one is cleared. This is sound only because
				// the same-hex move returned early above.
				units[x, y] = selectedUnit;
				units[oldX, oldY] = null;
				selectedI = x;
				selectedJ = y;
				if(hexagons[oldX, oldY].isBridge && hexagons[oldX, oldY].bridgeLink != null) {
					units[oldX, oldY] = hexagons[oldX, oldY].bridgeLink;
				}
				NotifyMovedUnit(oldX, oldY, false, selectedUnit.nationType);
			}
			else
				UnityEngine.Debug.Log("Couldn't move, unknown reasons.", selectedUnit);
		}
		else
		{
			if(selectedUnit.MoveTo(x, y, isNormalMovement)) {
				// The undo record takes the old coordinates before the grid changes.
				UndoSystem.Instance.RegisterMove(selectedUnit, oldX, oldY);
				units[oldX, oldY] = null;
				units[x, y] = selectedUnit;
				selectedI = x;
				selectedJ = y;
				if(hexagons[oldX, oldY].isBridge && hexagons[oldX, oldY].bridgeLink != null) {
					units[oldX, oldY] = hexagons[oldX, oldY].bridgeLink;
				}
				NotifyMovedUnit(oldX, oldY, false, selectedUnit.nationType);
			}
			else {
				Debug.Log("NOPE!!!");
			}
		}
	}
	/// <summary>
	/// Uses the unit's current row and column as the old position, so it must be called before the
	/// unit updates them. Unlike MoveTo, it sends no neighbour notifications.
	/// </summary>
	public void SpecialMoveTo(int x, int y, WarUnit hic) {
		units[hic.row, hic.column] = null;
		units[x, y] = hic;
		if(hexagons[hic.row, hic.column].isBridge && hexagons[hic.row, hic.column].bridgeLink != null) {
			units[hic.row, hic.column] = hexagons[hic.row, hic.column].bridgeLink;
		}
	}
	/// <summary>
	/// Starts an attack only when no turn is ending, the two units differ and both are idle. Both
	/// are set not idle before the coroutine starts. The range used is the distanceFromDoer that
	/// ShowAttackable stored on the receiver.
	/// </summary>
	public bool Action(WarUnit doer, WarUnit receiver) {
		if(isEndingTurn) {
			UnityEngine.Debug.Log("Action canceled: ending turn");
			return false;
		}
		if (doer == receiver) {
			UnityEngine.Debug.Log("Action canceled: cannot action on self");
			return false;
		}
		if(!doer.IsIdle) {
			UnityEngine.Debug.Log("Action canceled: "+doer.name+" not idle");
			return false;
		}
		if(!receiver.IsIdle) {
			UnityEngine.Debug.Log("Action canceled: "+receiver.name+" not idle", doer);
			return false;
		}
		doer.NotIdle();
		receiver.NotIdle();
		StartCoroutine(doer.Attack(receiver, true, receiver.distanceFromDoer));
		return true;
	}
	public bool CheckAmbushFire(WarUnit target) {
		return hexagons[target.row, target.column].CheckAmbushFire(target);
	}
	/// <summary>
	/// Only acts on a hex flagged with wire: it clears the flag, shows shrapnel at the tile and
	/// destroys the wire object.
	/// </summary>
	public void DestroyBarbedWireAtHex(int x, int y) {
		if(hexagons[x, y].isBarbedWire) {
			hexagons[x, y].isBarbedWire = false;
			ScrollTextManager.Instance.ShowShrapnel(hexagons[x, y].transform.position);
			Destroy(hexagons[x, y].barbedWire);
		}
	}
	//--------------------------------------

	//--------------------------------------
	public void RegisterWatch(bool select, int x, int y, WarUnit.UnitType watchForUnit, WarUnit watcher) {
		// Subscribes or unsubscribes the watcher's FireOnWatchedHexagon to the tile event for the
		// given unit type. Removing with a new delegate works because delegates with the same
		// target and method are equal. Subscribing twice makes the watcher fire twice.
		if(watchForUnit == WarUnit.UnitType.Infantry) {
			if(select)
				hexagons[x, y].FireOnInfantry += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			else
				hexagons[x, y].FireOnInfantry -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
		}
		if(watchForUnit == WarUnit.UnitType.Tank) {
			if(select)
				hexagons[x, y].FireOnTank += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			else
				hexagons[x, y].FireOnTank -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
		}
		if(watchForUnit == WarUnit.UnitType.Artilery) {
			if(select)
				hexagons[x, y].FireOnArtilery += new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
			else
				hexagons[x, y].FireOnArtilery -= new Hexagon1.RegisterWatch(watcher.FireOnWatchedHexagon);
		}
	}




	/// <summary>
	/// Nothing runs while the queue is empty. The next action is dequeued only once the current
	/// one's events count is zero or less. Before the first dequeue the struct is default with 0
	/// events, so the first queued action starts at once.
	/// </summary>
	public void ProcessActions() {
		if(actions.Count <= 0) return;
		if(currentProcessingAction.events <= 0) {
			ProcessAction();
		}
	}
	WarUnit queueUnit;
	void ProcessAction() {
		currentProcessingAction = actions.Dequeue();
		UnityEngine.Debug.Log("Processing action: "+ currentProcessingAction.id+ " " +  currentProcessingAction.actionType, gameObject);
		if(currentProcessingAction.actionType == ActionType.Attack) {
			// A dying receiver skips the attack, and both of the attack's two events are checked
			// out at once so the queue moves on.
			if(!currentProcessingAction.receiver.isDying) {
				StartCoroutine(currentProcessingAction.doer.Attack(currentProcessingAction.receiver, true, currentProcessingAction.distanceFromDoer));
			}
			else {
				CheckoutEventToActionID();
				CheckoutEventToActionID();
			}
		}
		else if(currentProcessingAction.actionType == ActionType.EndTurn) {
			// Same hand-over as ProcessEndTurn. Units are reset when the last player's turn ends,
			// and one event is checked out so the next action can start.
			if(selectedUnit != null) selectedUnit.SelectUnit(false);
			if(currentPlayer == (players.Length - 1)) {

				for (int i = 0; i < rows; i++) {
							for (int j = 0; j < columns; j++) {
								if( units[i,j] != null ) units[i,j].ResetTurn();
							}
						}
			}
			players[currentPlayer].Active = false;
			currentPlayer = (currentPlayer+1) % players.Length;
			CheckoutEventToActionID();
			players[currentPlayer].Active = true;


		}
		else if(currentProcessingAction.actionType == ActionType.Moving) {
			// A move action selects its unit first. Its single event is not checked out here.
			selectedUnit = currentProcessingAction.doer;
			currentProcessingAction.doer.MoveTo(currentProcessingAction.x, currentProcessingAction.y, true);
		}
	}
	public void RegisterEventToActionID() {
		currentProcessingAction.events++;
	}
	public void CheckoutEventToActionID() {
		currentProcessingAction.events--;
	}


	bool isDoneWithMainObjective = false;
	// notifies the hexmap that the main objective is done
	public void DoneMainObjective() {
		isDoneWithMainObjective = true;
		SignalEndTurn(true, true);
	}
	/// <summary>
	/// Runs every frame from Update and does nothing until EndTurn sets the flag. If the main
	/// objective is done, it starts the win coroutine instead of changing turns. Otherwise it stops
	/// the button pulse and returns early each frame until every unit is idle. After the last
	/// player's turn, it ends the objectives turn and resets all units before the next player
	/// becomes active.
	/// </summary>
	public void ProcessEndTurn() {
		if(isEndingTurn == true) {
			if(isDoneWithMainObjective == true) {
				StartCoroutine(ObjectivesManager.Instance.Win());
				isEndingTurn = false;
				return;
			}
			SignalEndTurn(false);
			for(int i = 0; i < rows; i++) {
				for (int j = 0; j < columns; j++) {
					if(units[i, j] != null && units[i,j].IsIdle == false) {
						// unit actively moving
						return;
					}
				}
			}
			// Really start another turn for my self
			if(currentPlayer == (players.Length - 1)) {
				ObjectivesManager.Instance.EndTurn();
				for (int i = 0; i < rows; i++) {
							for (int j = 0; j < columns; j++) {
								if( units[i,j] != null ) units[i,j].ResetTurn();
							}
						}
			}
			SupplyDepotBar.Instance.Toggle("Untoggle");
			// The selected unit is remembered in lastSelectedUnit before being deselected.
			if(SelectedUnitPrefab.Instance.GetSelected() != null) {
				lastSelectedUnit = selectedUnit;
				selectedUnit.SelectUnit(false);
			}
			players[currentPlayer].Active = false;
			currentPlayer = (currentPlayer+1) % players.Length;
			isEndingTurn = false;
			players[currentPlayer].Active = true;
		}
	}
	public WarUnit lastSelectedUnit;
	/// <summary>
	/// Records the button's base scale if not yet known and sets the ending flag. The turn actually
	/// changes in ProcessEndTurn.
	/// </summary>
	public void EndTurn(string aux = "") {
		if(initialEndButtonScale < 0) {
			initialEndButtonScale = endTurnButton.transform.localScale.x;
		}
		isEndingTurn = true;
	}
	/// <summary>
	/// True only when no action is waiting in the queue.
	/// </summary>
	public bool CanAIEndTurn() {
		return actions.Count == 0;
	}
	/* ACTIONS */
	public enum ActionType {
		Attack,
		EndTurn,
		Moving,
		DropSupply,
	}
	/// <summary>
	/// A queued unit order. events is the number of completions ProcessActions waits for: two for
	/// an attack and one otherwise. dist defaults to 10000, the same "no measured distance" value
	/// ShowAttackable uses. x and y are the target hex for a move.
	/// </summary>
	[Serializable]
	public struct ActionProcessable {
		public ActionProcessable(WarUnit d, WarUnit r, ActionType a, int index, int dist = 10000, int x1 = 0, int y1 = 0) {
			doer = d;
			receiver = r;
			actionType = a;
			id = index;
			if(actionType == ActionType.Attack)
				events = 2;
			else
				events = 1;
			distanceFromDoer = dist;
			x = x1;
			y = y1;
		}
		public WarUnit doer;
		public WarUnit receiver;
		public ActionType actionType;
		public int id;
		public int events;
		public int distanceFromDoer;
		public int x;
		public int y;
	}
	public enum HexType {
		Grasslands,
		Hills,
		Forest,
		Blocked,
		Minefields,
		Hedgehogs,
		BlackFuckingHole,
		Swamp,
	}
	// a simple wrapper for hexagons
	public struct Hexagon {
		public bool isHighLighted;
		public tk2dSprite sprite;
		public WarUnit unit;
		public HexType hexType;
		public City city;
		public RailStation station;
		public SupplyDepot depot;
		public Vector3 position;
		public int step;
		public bool isParatroop;
		public int defenseBonus;
	}
	void OnGUI() {
	}
}
