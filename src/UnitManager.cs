/*
 * Places the units of a hex map when a mission starts and, in the editor, snaps them onto their
 * hexagons. In play mode Awake either restores a saved game, destroying the units placed in the
 * scene, spawning a prefab for each saved German and Soviet unit, restoring their stats and
 * registering mission objectives by unit name and scene, or keeps the scene's units and copies the
 * inspector grid position and team onto them. In edit mode, ticking arrangeUnits moves each listed
 * unit onto its hexagon once. A static Instance gives global access and creates a manager on
 * demand.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UnitManager : MonoBehaviour 
{
	public int rows;
	/// <summary>
	/// Hexagon objects are named by index row * columns + column, e.g. row 2, column 5 with 10
	/// columns gives "Hexagon25".
	/// </summary>
	public int columns;
	
	/// <summary>
	/// Ticked in the inspector to snap units once in edit mode; Update clears it after one pass.
	/// </summary>
	public bool arrangeUnits;
	
	private static UnitManager instance;

	/// <summary>
	/// After a saved game is loaded this is rebuilt with only unit and team set, so position and
	/// behaviour keep their defaults.
	/// </summary>
	public UnitManager.Unit[] units;

	[System.Serializable]
	public class Unit
	{
		public WarUnit unit;
		public Vector2 position;
		public WarUnit.Nation team;

		public Behaviour behaviour;
		/// <summary>
		/// HoldGround makes Russian units trigger their first ability when the scene starts.
		/// </summary>
		public enum Behaviour
		{
			Default,
			HoldGround
		}
		
	}
	
	
	public static UnitManager Instance {
		get {
			if (instance == null) {
				// With no instance registered, a new GameObject is created holding a fresh manager
				// with no configured units.
				instance = new GameObject("HexMap").AddComponent<UnitManager>();
			}
			return instance;
		}
	}
	
	void OnDestroy() {
		// Clears the reference only when this is the registered instance, so destroying a second
		// manager does not drop the active one.
		if ((instance == this)) {
			instance = null;
		}
	}
	
	
	void Awake()
	{
		// In edit mode the scene's units are left as placed.
		if(!Application.isPlaying)
		{
			return;
		}
		
		instance = this;


		List<WarUnit> unitsInGame = new List<WarUnit>();
		
		// LoadedLevel 1 means the mission is rebuilt from GameSateData; any other value uses the
		// units laid out in the scene.
		if(PlayerPrefs.GetInt("LoadedLevel") == 1)
		{
			HumanPlayer.Instance.cash = GameSateData.Instance.myData.mapInfo.money;

			// Scene-placed units are removed first so only the saved ones remain; empty entries
			// are skipped.
			for(int i = 0; i < units.Length; ++i)
			{
				if(units[i].unit == null) continue;
				GameObject.Destroy(units[i].unit.gameObject);
			}

			Transform parentUnits = GameObject.Find("Units").transform;

			for(int i = 0; i < GameSateData.Instance.myData.unitsInfo.germanUnits.Length; ++i)
			{
				// Unit placed on its saved hexagon with the same small x offset and z of -1 that
				// Update uses.
				Vector3 pos = GameObject.Find("Hexagon" + (GameSateData.Instance.myData.unitsInfo.germanUnits[i].x * columns + GameSateData.Instance.myData.unitsInfo.germanUnits[i].y)).transform.position + 
					new Vector3(-0.01f, 0f, - 1f);
				// Prefab path is Units/German/ plus the saved name; unlike the Soviet loop this
				// one is not wrapped in try, so a failure here ends Awake.
				WarUnit unit = ((GameObject)Instantiate(Resources.Load("Units/German/" + GameSateData.Instance.myData.unitsInfo.germanUnits[i].name), pos, Quaternion.identity)).GetComponent<WarUnit>();
				unit.unitSize = GameSateData.Instance.myData.unitsInfo.germanUnits[i].unitSize;
				unit.row =  GameSateData.Instance.myData.unitsInfo.germanUnits[i].x;
				unit.column = GameSateData.Instance.myData.unitsInfo.germanUnits[i].y;
				unit.ammo = GameSateData.Instance.myData.unitsInfo.germanUnits[i].ammo;
				unit.fuel = GameSateData.Instance.myData.unitsInfo.germanUnits[i].fuel;
				unit.isDoneAttackingThisTurn = GameSateData.Instance.myData.unitsInfo.germanUnits[i].isDoneAttackingThisTurn;
				unit.movementLeft = GameSateData.Instance.myData.unitsInfo.germanUnits[i].movementLeft;
				unit.nationType = WarUnit.Nation.German;

				// The objective checks below compare these stripped names with fixed prefab names.
				unit.name = unit.name.Remove(unit.name.Length - 7);	// Remove the "(Clone)"
				
				unit.transform.parent = parentUnits;
				
				unitsInGame.Add(unit);
			}

			for(int i = 0; i < GameSateData.Instance.myData.unitsInfo.russianUnits.Length; ++i)
			{
				Vector3 pos = GameObject.Find("Hexagon" + (GameSateData.Instance.myData.unitsInfo.russianUnits[i].x * columns + GameSateData.Instance.myData.unitsInfo.russianUnits[i].y)).transform.position + 
					new Vector3(-0.01f, 0f, - 1f);

				// Any exception while spawning one Soviet unit is logged and that entry skipped;
				// the remaining entries still load.
				try
				{
					UnityEngine.Object test = Resources.Load("Units/Soviet/" + GameSateData.Instance.myData.unitsInfo.russianUnits[i].name);
					
					WarUnit unit = ((GameObject)Instantiate(test, pos, Quaternion.identity)).GetComponent<WarUnit>();
					unit.unitSize = GameSateData.Instance.myData.unitsInfo.russianUnits[i].unitSize;
					unit.row =  GameSateData.Instance.myData.unitsInfo.russianUnits[i].x;
					unit.column = GameSateData.Instance.myData.unitsInfo.russianUnits[i].y;
					unit.ammo = GameSateData.Instance.myData.unitsInfo.russianUnits[i].ammo;
					unit.fuel = GameSateData.Instance.myData.unitsInfo.russianUnits[i].fuel;
					unit.isDoneAttackingThisTurn = GameSateData.Instance.myData.unitsInfo.russianUnits[i].isDoneAttackingThisTurn;
					unit.movementLeft = GameSateData.Instance.myData.unitsInfo.russianUnits[i].movementLeft;

					unit.nationType = WarUnit.Nation.Russian;

					unit.name = unit.name.Remove(unit.name.Length - 7);	// Remove the "(Clone)"
					
					unit.transform.parent = parentUnits.Find("Soviet");
					
					unitsInGame.Add(unit);

					// Setup Objectives 
					if(unit.name == "Officer_Car")
					{
						ObjectivesManager.Instance.SetThisUnitAsMainTarget(unit);
					}

					if(unit.name == "Truck1")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 0);
					}
					
					if(unit.name == "Truck2")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 1);
					}
					
					if(unit.name == "Truck3")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 2);
					}
					
					if(unit.name == "Truck4")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 3);
					}
				
				// Extra targets depend on the loaded scene name; the "Add" calls take no slot
				// index.
				if(Application.loadedLevelName == "mission_04_Kursk")
				{
					if(unit.name == "Sk30")
					{
						ObjectivesManager.Instance.SetThisUnitAsMainTarget(unit);
					}
					
					if(unit.name == "arm_train")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 0);
					}
				}

                if (Application.loadedLevelName == "mission_07_Smolensk_city")
                {
                    
                    if (unit.name == "Fortified1")
                    {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 0);
                    }
                    
                    if (unit.name == "Fortified3")
                    {
						ObjectivesManager.Instance.SetThisAsSecondaryTarget(unit, 1);
                    }
                }




                if (Application.loadedLevelName == "mission_08_Tallinn")
                {

                    if (unit.name == "Ship1" || unit.name == "Ship2" || unit.name == "Ship3" || unit.name == "Ship4" || unit.name == "Ship5" || unit.name == "Ship6")
                    {
						ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd(unit);
                    }
                    
					if (unit.name == "Bossfors_AA" || unit.name == "Sk30")
					{
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd(unit);
					}
                }




                if (Application.loadedLevelName == "mission_09_Leningrad")
                {
                    if (unit.name == "Costal1")
                    {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd(unit);
                    }
                }


                 if (Application.loadedLevelName == "mission_11_Tula")
                {
	                if(unit.name == "KV VI 1")
	                {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd(unit);
					}
	            }

	             if (Application.loadedLevelName == "mission_14_Sevastopol")
	             {
	    	            if(unit.name == "Costal2Barrels")
	    	            {
	    					ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd(unit);
	    				}
	            }

				  if (Application.loadedLevelName == "mission_16_Krasnodar")
				  {
				  	  if(unit.name == "Costal1")
				  	  {
				  	  	 ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd(unit);
				  	  }
				  }
					
                if (Application.loadedLevelName == "mission_17_Stalingrad")
                {
                    if (unit.name == "Fortified3")
                    {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd(unit);
                    }
                }




                if (Application.loadedLevelName == "mission_18_Op_Mars")
                {
                    if (unit.name == "B4")
                    {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd(unit);
                    }
                }


                if (Application.loadedLevelName == "mission_22_mius")
                {
                    if (unit.name == "Bridge")
                    {
						ObjectivesManager.Instance.SetThisUnitAsMainTargetAdd(unit);
                    }
                    
                    if (unit.name == "B4_1")
                    {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd(unit);
                    }
                }



                if (Application.loadedLevelName == "mission_27_Korsun")
                {
                    if (unit.name == "Pillbox2")
                    {
						ObjectivesManager.Instance.SetThisAsTertiaryTargetAdd(unit);
                    }
                }


                if (Application.loadedLevelName == "mission_28_Bobruysk")
                {
                    if (unit.name == "Js2")
                    {
						ObjectivesManager.Instance.SetThisAsSecondaryTargetAdd(unit);
                    }
                 }



                }
				catch
                {
					Debug.Log ("Couldn't instantiate unit: " + GameSateData.Instance.myData.unitsInfo.russianUnits[i].name);
                }
			}
			
			// Order is German units first, then the Soviet units that spawned.
			units = new UnitManager.Unit[unitsInGame.Count];
			
			for(int i = 0; i < unitsInGame.Count; ++i)
			{
				units[i] = new UnitManager.Unit();
				
				units[i].unit = unitsInGame[i];
				units[i].team = unitsInGame[i].nationType;
			}
			
			arrangeUnits = false;

		}
		else
		{
			// Scene path: the inspector position sets row from x and column from y, cut to whole
			// numbers by the cast.
			for(int i = 0; i < units.Length; ++i)
			{
				if(units[i].unit == null) continue;
				
				units[i].unit.row = (int)(units[i].position.x);
				units[i].unit.column = (int)(units[i].position.y);
				units[i].unit.nationType = units[i].team;
				
				if(units[i].behaviour == UnitManager.Unit.Behaviour.HoldGround)
				{
					// Only Russian units act on HoldGround; the attack flag is cleared after
					// TriggerAbility1 only when the AI plays the Russian side.
					if(units[i].team == WarUnit.Nation.Russian)
					{
						units[i].unit.TriggerAbility1();
						
						if(units[i].unit.nationType == AIPlayer.Instance.nation)
						{
							units[i].unit.isDoneAttackingThisTurn = false;
						}
					}
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Editor-only helper: does nothing in play mode or until arrangeUnits is ticked.
	/// </summary>
	void Update()
	{
		if(!arrangeUnits || Application.isPlaying) return;
		
		Debug.Log("UPDATE");
		
		for(int i = 0; i < units.Length; ++i)
		{
			// Units whose z lies within 1 of zero are skipped and keep their place.
			if(units[i].unit == null || Mathf.Abs(units[i].unit.transform.position.z) < 1f ) continue;
			
			// The index is a float here, so positions must be whole numbers for the name to match,
			// e.g. 2 * 10 + 5 gives "Hexagon25".
			Vector3 pos = GameObject.Find("Hexagon" + (units[i].position.x * columns + units[i].position.y)).transform.position + new Vector3(-0.01f, 0f, -1f);
			
			units[i].unit.transform.position = pos;
		}
		
		arrangeUnits = false;
	}
}
