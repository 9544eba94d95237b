/*
 * Tracks a level's mission objectives, battle statistics and the briefing and victory panels.
 * Awake keeps a single instance. Other game code reports events through the public methods, which
 * complete matching objectives or update counters. Each frame, Update polls the positional
 * objectives through Objective.CheckObjective until no non-optional objective is left undone, then
 * notifies HexMap once. Win settles the end-of-mission objectives, rates the victory, writes
 * PlayerPrefs progress and freezes time. The loaded flag separates the pre-mission briefing (drawn
 * by Start and OnGUI, closed by StartMission) from the mid-mission briefing opened by
 * ShowObjectives and closed by BackToLevelSelect.
 */
using UnityEngine;
using System.Collections;

public class ObjectivesManager : MonoBehaviour
{

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject instead.
	/// </summary>
	static ObjectivesManager _instance;
	
	public static ObjectivesManager Instance {
		get { return _instance; }
	}
	
	/// <summary>
	/// Starts true; Win sets it false, and the next left mouse-button release seen in Update sets
	/// it true again.
	/// </summary>
	bool keyBoardPressed = true;


	public GameObject victoryText;

	public GameObject Briefing;
	private tk2dUIScrollableArea scrollArea;

	public GameObject victoryDecisive;
			
	public GUISkin guiSkin;
	public GUISkin guiSkin_retina;
	
	/// <summary>
	/// The statistics below are fed by UnitDied, DamageReceived and ReinforcementsUsed, then shown
	/// and turned into prestige points in Win.
	/// </summary>
	int unitsKilled = 0;
	int unitsDied = 0;
	int damageDealt = 0;
	int damageReceived = 0;
	int reinforcementsUsed = 0;
	
	/// <summary>
	/// Incremented by EndTurn and compared against the turnsLimit of TimeLimit objectives in Win.
	/// </summary>
	public int turnsPassed = 0;
	
	/// <summary>
	/// In this manager, CheckObjective polls ConquerCity, CaptureTowns and KillUnit. The event
	/// methods complete the Use* ability types, ResupplyOneUnit, UseOneAirStrike,
	/// UseThreeAirstrikes, RecruitUnit and EliminateAllEnemies. Win settles TimeLimit and
	/// DontLooseUnits.
	/// </summary>
	public enum ObjectiveType
	{
		ConquerCity,
		EliminateAllEnemies,
		SurviveTurns,
		
		ConquerAllCitiesDepots,
		ReachHexagon,
		KillUnit,
		ResupplyOneUnit,
		UseOneAirStrike,
		UseAmbush,
		RecruitUnit,

		UseThreeAirstrikes,
		UseEntrench,
		UseSnipe,
		UseMarch,
		UseAPCR,
		UseTransport,
		DontLooseUnits,
		TimeLimit,
		CaptureTowns
	}
	
	/// <summary>
	/// One objective as set up in the inspector; which of its fields matter depends on
	/// objectiveType.
	/// </summary>
	[System.Serializable]
	public class Objective
	{
		/// <summary>
		/// Static, so one counter is shared by every Objective. Start sets it to the array length,
		/// and each AchieveObjective call lowers it by one.
		/// </summary>
		public static int objectivesNum = 0;
		public ObjectiveType objectiveType = ObjectiveType.ConquerCity;
		public Hexagon1 hexToConquer = null;
		public int turnsToSurvive = 0;
		public bool optional = false;
		public bool achieved = false;
		private Objective() { achieved = false; }
		/// <summary>
		/// When set, this fog is switched off at the moment the objective is achieved.
		/// </summary>
		public FogOfWar fogUncovered = null;
		
		/// <summary>
		/// Used by KillUnit, where every entry must be gone or disabled, and by DontLooseUnits,
		/// where no entry may be null at Win. The manager's SetThis... methods fill it.
		/// </summary>
		public WarUnit[] targetUnit;
		
		
		public int maxUnitsLost = 0;
		
		/// <summary>
		/// Win counts TimeLimit as met only when turnsPassed is strictly below this value: with 10,
		/// finishing after 9 turns passes and after 10 fails.
		/// </summary>
		public int turnsLimit = 0;
		
		/// <summary>
		/// Checked by CaptureTowns.
		/// </summary>
		public City[] targetCities;
		
		int noOfObjectivesToReadFromFile = 3;
		

		/// <summary>
		/// i is this objective's index in the manager's array and builds the text key
		/// "Obj"+i+"_"+scene name. A popup is shown only for optional objectives, and only while
		/// input is enabled and showFeedback is true; Win passes false to stay silent.
		/// </summary>
		public void AchieveObjective(int i, bool showFeedback = true)
		{
			Debug.Log("Achieved "+i);
			if(InputManager.Instance.IsInputEnabled && showFeedback && optional)
				Instance.ShowMessage("Objective completed : \n"+TextManager.GetText("Obj"+i+"_"+Application.loadedLevelName), 0.035f);
			
			
			achieved = true;
			if(fogUncovered != null)
				fogUncovered.ActivateFog(false);
			
			objectivesNum--;
		}
		
		/// <summary>
		/// Returns at once once achieved, so polling completes an objective at most once. Types
		/// other than the three handled here are left untouched.
		/// </summary>
		public void CheckObjective(int i)
		{
			if(achieved)
				return;
			
			if(objectiveType == ObjectiveType.ConquerCity){
				// A null hexToConquer never completes. On the hex, city is tested first, then
				// depot, then station. Only the first non-null one counts, and it must be held by
				// the human player's nation.
				if(hexToConquer != null){
					if(hexToConquer.city != null)
					{
						if(hexToConquer.city.occupyingNation == HumanPlayer.Instance.nation)
						{
							AchieveObjective(i);
						}
					}
					else if(hexToConquer.depot != null)
					{
						if(hexToConquer.depot.occupyingNation == HumanPlayer.Instance.nation)
						{
							AchieveObjective(i);
						}
					}
					else if(hexToConquer.station != null)
					{
						if(hexToConquer.station.occupyingNation == HumanPlayer.Instance.nation)
						{
							AchieveObjective(i);
						}
					}
				}
	
			}
			else if(objectiveType == ObjectiveType.CaptureTowns)
			{
				bool addObjective = true;
				
				// The objective is met only when no target city is held by the Russian side. An empty array
				// meets it on the first check.
				for(int j = 0; j < targetCities.Length; j++)
				{
					if(targetCities[j].occupyingNation == WarUnit.Nation.Russian)
						addObjective = false;
				}
	
				
				if(addObjective)
				{
					AchieveObjective(i);
				}
			}
			else if(objectiveType == ObjectiveType.KillUnit)
			{
				bool addObjective = true;
				
				// A target counts as gone when its slot is null (Unity's equality also treats
				// destroyed objects as null) or its WarUnit is missing or disabled. Any
				// still-enabled target blocks completion, and an empty array completes on the
				// first check.
				for(int j = 0; j < targetUnit.Length; j++)
				{
					if(targetUnit[j] != null)
					if(targetUnit[j].GetComponent<WarUnit>() != null)
					if(targetUnit[j].GetComponent<WarUnit>().enabled)
						addObjective = false;
				}
								
				if(addObjective)
				{
					AchieveObjective(i);
				}
			}
		}
		
		public bool IsDone
		{
			get{ return achieved;}
		}
	}
	
	/// <summary>
	/// Array order is significant. Index i ties each entry to the briefing child "Obj"+i, to its
	/// PlayerPrefs and text keys, and to the fixed indices 0–2 used by the saved-game restore and
	/// the target setters.
	/// </summary>
	public Objective[] objectives;
	/// <summary>
	/// Screen divisors for the OnGUI briefing group; e.g. a 1024-wide screen with 3.35 puts the
	/// group's left edge near 305 px. OnGUI overwrites them on screens 640 px high or less.
	/// </summary>
	public float division1 = 3.35f;
	public float division2 = 2.45f;
    public float division3 = 2.4f;
    public float division4 = 3f;
    public float division5 = 2.4f;
	GameObject cloudsEffect;
	
	public GameObject GATracker;
	GameObject guiCamera;
	
    public Rect briefingRect;
    public Rect briefingRect2;
	/// <summary>
	/// Next write slots for the *Add setters of objectives 0, 1 and 2. Nothing shown resets them,
	/// so a call past the array length throws IndexOutOfRangeException.
	/// </summary>
	int index1 = 0;
	int index2 = 0;
	int index3 = 0;
	/// <summary>
	/// Latch set once every main objective is done; after that, Update skips polling.
	/// </summary>
	public bool done = false;
	
	void Awake()
	{
		if (_instance == null) {
			_instance = this;
		} else {
			GameObject.Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Clears the static only when this object is the registered instance, so a destroyed duplicate
	/// leaves the live one in place.
	/// </summary>
	void OnDestroy() {
		if (_instance == this) {
			_instance = null;
		} 
	}

	/// <summary>
	/// objectivesNum is set before the saved-state AchieveObjective calls so they count down from
	/// the full length, and the briefing is drawn afterwards so restored objectives already appear
	/// completed.
	/// </summary>
	void Start()
	{
		scrollArea = Briefing.transform.Find("ScrollableArea").GetComponent<tk2dUIScrollableArea>();
		
		// Screens wider than 1024 get ceil(22 × 1.1) = ceil(24.2) = 25; all others get 22.
		guiSkin.label.fontSize = 22;
		if(Screen.width > 1024)
			guiSkin.label.fontSize = Mathf.CeilToInt(guiSkin.label.fontSize * 1.1f);
		else 
			guiSkin.label.fontSize = 22;

		victoryDecisive = transform.Find("VictoryDecisive").gameObject;
		
		victoryDecisive.SetActive(false);
		cloudsEffect = GameObject.Find("CloudsV1");
		if(cloudsEffect)
			cloudsEffect.GetComponent<Renderer>().enabled = false;
		

		guiCamera = GameObject.Find("CameraGUI");
		
		guiCamera.AddComponent<TooltipHandler>().isGui = true;
	
		guiCamera.transform.Find("SupplyDepotBar").gameObject.SetActive(false);
		guiCamera.GetComponent<Camera>().orthographicSize = 1.05f;
				
		GATracker = GameObject.Find("GA_SystemTracker");
		
		Objective.objectivesNum = objectives.Length;
		// Input stays off while the briefing is showing.
		InputManager.Instance.EnabledInput = !Briefing.activeSelf;
		
		// Parents this object to the GUI camera so its panels move with the UI.
		transform.parent = guiCamera.transform;
		transform.localPosition = new Vector3(0,0,10);
		
		// PlayerPrefs LoadedLevel 1 marks a restored game. The saved flags Obj0 to Obj2 re-achieve
		// the first three objectives, with popups for the optional ones.
		if(PlayerPrefs.GetInt("LoadedLevel") == 1)
		{
            if (GameSateData.Instance.myData.mapInfo.Obj0)
                objectives[0].AchieveObjective(0, true);
            if (GameSateData.Instance.myData.mapInfo.Obj1)
                objectives[1].AchieveObjective(1, true);
			if(GameSateData.Instance.myData.mapInfo.Obj2)
				objectives[2].AchieveObjective(2, true);
		}
		
		for(int i = 0; i < objectives.Length; i++)
		{
			
			// Each objective needs a briefing child "Obj"+i with children "New Text" and
			// "completed".
			GameObject ob = Briefing.transform.Find("Obj"+i).gameObject;
			
			// A saved difficulty (1 to 3) or an objective achieved this session shows as full
			// opacity.
			if(PlayerPrefs.GetInt("Obj"+i+"_"+Application.loadedLevelName)>=1 || objectives[i].IsDone)
			{
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", 1);
			}
			else
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", .3f);
			
			ob = ob.transform.Find("New Text").gameObject;
			
			ob.GetComponent<TextMesh>().color = Color.black;
			
			if(PlayerPrefs.GetInt("Obj"+i+"_"+Application.loadedLevelName)>=1 || objectives[i].IsDone)
			{
				// Moves the "completed" child to its on-card position.
				Briefing.transform.Find("Obj"+i).Find("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
			}
			
			ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj"+i+"_"+Application.loadedLevelName) + ((objectives[i].optional)? " (Optional) ":" (Main) ");
		}
	}
	
	/// <summary>
	/// Always writes slot 0 of objective 0, whatever index1 holds.
	/// </summary>
	public void SetThisUnitAsMainTarget(WarUnit wu)
	{
		objectives[0].targetUnit[0] = wu;
	}
	public void SetThisUnitAsMainTargetAdd(WarUnit wu)
	{
		objectives[0].targetUnit[index1] = wu;
		index1++;
	}
	public void SetThisAsSecondaryTarget(WarUnit wu,int index)
	{
		objectives[1].targetUnit[index] = wu;
	}
	public void SetThisAsSecondaryTargetAdd(WarUnit wu)
	{
		objectives[1].targetUnit[index2] = wu;
		index2++;
	}
	public void SetThisAsTertiaryTargetAdd(WarUnit wu)
	{
		objectives[2].targetUnit[index3] = wu;
		index3++;
	}
	
	
	/// <summary>
	/// done acts as a latch: it is assumed true and cleared by any non-optional objective still
	/// undone. For example, with objectives 0 and 1 done and an optional objective 2 undone, it
	/// stays true, DoneMainObjective runs, and later frames return early. An empty array latches on
	/// the first frame.
	/// </summary>
	void Update()
	{
		if(!keyBoardPressed && Input.GetMouseButtonUp(0))
			keyBoardPressed = true;
		
		if(done)
			return;
		
		done = true;
		
		for(int i = 0; i < objectives.Length; i++)
		{
			objectives[i].CheckObjective(i);
		}
		
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false && objectives[i].optional == false)
			{
				done = false;
			}
		}
		
		if(done)
		{
			HexMap.Instance.DoneMainObjective();
		}
	}
	
	/// <summary>
	/// Every undone objective whose type matches the ability is achieved, so two matching
	/// objectives both complete on one use.
	/// </summary>
	public void UseAbility(WarUnit.SpecialAbilities abil)
	{
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false)
			{
				if(abil == WarUnit.SpecialAbilities.Entrench &&
					objectives[i].objectiveType == ObjectiveType.UseEntrench)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(abil == WarUnit.SpecialAbilities.Ambush &&
					objectives[i].objectiveType == ObjectiveType.UseAmbush)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(abil == WarUnit.SpecialAbilities.Transport &&
					objectives[i].objectiveType == ObjectiveType.UseTransport)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(abil == WarUnit.SpecialAbilities.Snipe &&
					objectives[i].objectiveType == ObjectiveType.UseSnipe)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(abil == WarUnit.SpecialAbilities.March &&
					objectives[i].objectiveType == ObjectiveType.UseMarch)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(abil == WarUnit.SpecialAbilities.APCR &&
					objectives[i].objectiveType == ObjectiveType.UseAPCR)
				{
					objectives[i].AchieveObjective(i);
				}
			}
		}
	}
	
	public void ResupplyUnit()
	{
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false &&
				objectives[i].objectiveType == ObjectiveType.ResupplyOneUnit)
			{
				objectives[i].AchieveObjective(i);
			}
		}
	}
	
	/// <summary>
	/// One counter shared by every UseThreeAirstrikes objective. Each call adds one per undone
	/// objective of that type, and the objective completes on the exact value 3.
	/// </summary>
	int numberOfAistrikes = 0;
	public void CallAirStrike()
	{
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false)
			{			
				if(objectives[i].objectiveType == ObjectiveType.UseOneAirStrike)
				{
					objectives[i].AchieveObjective(i);
				}
				else if(objectives[i].objectiveType == ObjectiveType.UseThreeAirstrikes)
				{
					numberOfAistrikes++;
					if(numberOfAistrikes == 3)
						objectives[i].AchieveObjective(i);
				}
			}
		}
	}
	
	public void RecruitUnit()
	{
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false &&
				objectives[i].objectiveType == ObjectiveType.RecruitUnit)
			{
				objectives[i].AchieveObjective(i);
			}
		}
	}
	
	public void AllEnemiesDead()
	{
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].IsDone == false &&
				objectives[i].objectiveType == ObjectiveType.EliminateAllEnemies)
			{
				objectives[i].AchieveObjective(i);
			}
		}
	}
	/// <summary>
	/// Set after Win's delays; lets BackToLevelSelect leave the level even though loaded is true.
	/// </summary>
	bool reallyDone = false;
	/// <summary>
	/// False during the opening briefing and set by StartMission. OnGUI draws only while it is
	/// false, and BackToLevelSelect exits the level.
	/// </summary>
	public bool loaded = false;
	
	public void StartWinning()
	{
		StartCoroutine(Win());
	}
	
	/// <summary>
	/// Coroutine that settles the end-of-mission objectives silently and then rates the win by the
	/// count of done objectives: 3 gives "Decisive", 2 gives "Fair", and anything else gives
	/// "Marginal". It then waits 0.1 s and 1.5 s of scaled time, which happens before timeScale
	/// drops to 0, and then fills the victory panel and stores progress.
	/// </summary>
	[ContextMenu("Win NOW!")]
	public IEnumerator Win()
	{
		
		
		for(int i = 0; i < objectives.Length; i++)
		{
			if(objectives[i].objectiveType == ObjectiveType.TimeLimit)
			if(turnsPassed < objectives[i].turnsLimit)
				objectives[i].AchieveObjective(i,false);
			
			if(objectives[i].objectiveType == ObjectiveType.DontLooseUnits)
			{
				bool isAchieved = true;
				
				// Any null slot, including a destroyed unit, fails the objective; an empty array
				// passes.
				for(int j = 0; j < objectives[i].targetUnit.Length; j++)
				{
					if(objectives[i].targetUnit[j] == null)
						isAchieved = false;
				}
			
				if(isAchieved)
					objectives[i].AchieveObjective(i,false);
			}
		}

		victoryDecisive.transform.localScale = new Vector3(1,1,1);
		
		
		victoryDecisive.SetActive(true);
		Hashtable ht = new Hashtable();
		ht.Add("scale", new Vector3(.1f,.1f,.1f));
		ht.Add("time",.5f);
		ht.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(victoryDecisive,ht);
		int counterNumberOfObjectiveDone = 0;
		for(int i=0;i<objectives.Length;i++){
			if(objectives[i].IsDone){
				counterNumberOfObjectiveDone++;
			}
		}
		victoryDecisive.transform.Find("text").GetComponent<TextMesh>().text = (counterNumberOfObjectiveDone ==3)? "Decisive victory!" : (counterNumberOfObjectiveDone ==2)? "Fair victory!" : "Marginal victory!";
		yield return new WaitForSeconds(0.1f);
		keyBoardPressed = false;
		yield return new WaitForSeconds(1.5f);
        reallyDone = true;
		guiCamera.GetComponent<Camera>().orthographicSize = 1.05f;
		victoryDecisive.SetActive(false);
		if(HexMap.Instance.selectedUnit)
		HexMap.Instance.selectedUnit.SelectUnit(false);		
		
		// Marks this scene as completed, keyed by its scene name.
		PlayerPrefs.SetInt(Application.loadedLevelName,1);
		Debug.LogError("Setint: "+Application.loadedLevelName);
		
		victoryText.SetActive(true);
		victoryText.transform.localPosition = new Vector3(0,-.01f,-7);
		
		if(Screen.width > 1024)
		if(GameObject.Find("LoadingScreen") == null)
		{
			GameObject ob = 	(GameObject)(Instantiate(Resources.Load("UI/LoadingScreen")));
			ob.name = "LoadingScreen";
		}
		// Set after the WaitForSeconds calls above, since a timeScale of 0 would stall them.
		Time.timeScale = 0;
		for(int tmpI = 0; tmpI < objectives.Length; tmpI++)
		{
			GameObject ob = victoryText.transform.Find("Obj"+tmpI).gameObject;
			if(objectives[tmpI].IsDone || PlayerPrefs.GetInt("Obj"+tmpI+"_"+Application.loadedLevelName)>=1)
			{
				// The stored value is only ever raised to the current Difficulty. For example,
				// stored 1 at difficulty 3 becomes 3, while stored 3 at difficulty 1 stays 3. An
				// objective completed on an earlier run still shows at full opacity.
				if(PlayerPrefs.GetInt("Obj"+tmpI+"_"+Application.loadedLevelName)<PlayerPrefs.GetInt("Difficulty"))
					PlayerPrefs.SetInt("Obj"+tmpI+"_"+Application.loadedLevelName, PlayerPrefs.GetInt("Difficulty"));
				
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", 1);
			}
			else
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", .3f);
			
			
			
			
			
			ob = ob.transform.Find("New Text").gameObject;
			
			
			if(objectives[tmpI].IsDone || PlayerPrefs.GetInt("Obj"+tmpI+"_"+Application.loadedLevelName)>=1)
			{
				victoryText.transform.Find("Obj"+tmpI).Find("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
			}
			
			
			ob.GetComponent<TextMesh>().color = Color.black;
			ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj"+(tmpI)+"_"+Application.loadedLevelName) + ((objectives[tmpI].optional)? " (Optional) ":" (Main) ");
		}
		

		victoryText.transform.Find("Statistics1").Find("DamageDoneText").GetComponent<TextMesh>().text = "Damage dealt : "+damageDealt;
		victoryText.transform.Find("Statistics1").Find("DamageReceivedText").GetComponent<TextMesh>().text = "Damage received : "+damageReceived;
		victoryText.transform.Find("Statistics1").Find("UnitsKilledText").GetComponent<TextMesh>().text = "Units destroyed : "+unitsKilled;
		victoryText.transform.Find("Statistics1").Find("UnitsLostText").GetComponent<TextMesh>().text = "Units lost : "+unitsDied;
		victoryText.transform.Find("Statistics2").Find("ReinforcementText").GetComponent<TextMesh>().text = "Reinforcements : "+reinforcementsUsed;
		victoryText.transform.Find("Statistics2").Find("TurnsText").GetComponent<TextMesh>().text = "Turns : "+turnsPassed;
		
		// Example: 5 killed, 2 lost, 1000 dealt, 500 received and 0 reinforcements give 160 + 80 +
		// 8 − 5 = 243. Difficulty 1 halves this to 121.5, shown as 122; difficulty 3 doubles it to
		// 486.
		float prestigePoints = unitsKilled*32+unitsDied*40+damageDealt*.008f-damageReceived*.01f-reinforcementsUsed*.04f;
		if(PlayerPrefs.GetInt("Difficulty") == 1)
			prestigePoints/=2;
		if(PlayerPrefs.GetInt("Difficulty") == 3)
			prestigePoints*=2;
		victoryText.transform.Find("Statistics3").Find("PrestigeText").GetComponent<TextMesh>().text = "Prestige points : "+Mathf.CeilToInt(prestigePoints);
		// Only a higher score than the stored best for this scene is written back.
		if(Mathf.CeilToInt(prestigePoints) > PlayerPrefs.GetInt(Application.loadedLevelName+"_PrestigePoints"))
			PlayerPrefs.SetInt(Application.loadedLevelName+"_PrestigePoints", Mathf.CeilToInt(prestigePoints));
		
		
		if(PlayerPrefs.GetInt("savedData") == 1)
			PlayerPrefs.SetInt("savedData", 0);
		// Scene-specific progress flags; EndGame makes BackToLevelSelect load the credits scene.
		if(Application.loadedLevelName=="mission_11_Tula"){
			PlayerPrefs.SetInt("PlayedIntorMovie", 2);
		} else if(Application.loadedLevelName=="mission_21_Kursk"){
			PlayerPrefs.SetInt("PlayedIntorMovie", 4);
		} else if(Application.loadedLevelName=="mission_29_Vistula"){
			PlayerPrefs.SetInt("EndGame", 1);
		}
	}
	
	/// <summary>
	/// Shares victoryDecisive with Win's rating popup. The size shrinks only when the caller left
	/// the 0.04 default: more than 40 characters gives 0.025, and 31–40 gives 0.035. The popup
	/// scales in from 0.1 over 0.5 s, shrinks again after a 3 s delay, and DisableMessage hides it
	/// at 3.49 s, just before that shrink ends.
	/// </summary>
	public void ShowMessage(string message, float charSize = 0.04f)
	{
		victoryDecisive.transform.localScale = new Vector3(1,1,1);

		victoryDecisive.SetActive(true);
		if(message.Length > 40 && charSize == 0.04f)
			charSize = 0.025f;
		else if(message.Length > 30 && charSize == 0.04f)
			charSize = 0.035f;
		victoryDecisive.transform.Find("text").GetComponent<TextMesh>().characterSize = charSize;
		Hashtable ht = new Hashtable();
		ht.Add("scale", new Vector3(.1f,.1f,.1f));
		ht.Add("time",.5f);
		ht.Add("easetype", iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(victoryDecisive,ht);
		
		victoryDecisive.transform.Find("text").GetComponent<TextMesh>().text = message;
		victoryDecisive.SetActive(true);
		
		ht = new Hashtable();
		ht.Add("scale", new Vector3(.1f,.1f,.1f));
		ht.Add("time",.5f);
		ht.Add("delay",3f);
		ht.Add("easetype", iTween.EaseType.easeInBack);
		iTween.ScaleTo(victoryDecisive,ht);
		
		Invoke("DisableMessage",3.49f);
		
	}
	
	
	void DisableMessage()
	{
		victoryDecisive.SetActive(false);
		
	}
	
	public void UnitDied(WarUnit.Nation nation)
	{
		// A Russian unit dying counts toward unitsKilled, and any other nation toward
		// unitsDied.
		if(nation == WarUnit.Nation.Russian)
			unitsKilled++;
		else
			unitsDied++;
	}
	
	/// <summary>
	/// Damage to Russian units counts as dealt and any other as received. Each call is floored, so
	/// 12.9 adds 12.
	/// </summary>
	public void DamageReceived(WarUnit.Nation nation, float damage)
	{
		if(nation == WarUnit.Nation.Russian)
			damageDealt+= Mathf.FloorToInt(damage);
		else
			damageReceived+= Mathf.FloorToInt(damage);
				
	}
	
	/// <summary>
	/// Floors the amount and subtracts it from the counter.
	/// </summary>
	public void ReinforcementsUsed(float reinfNo)
	{
		reinforcementsUsed-= Mathf.FloorToInt(reinfNo);
	}
	
	public void EndTurn()
	{
		turnsPassed++;
	}
	
	GameObject igmButton;
	
	
	/// <summary>
	/// Runs only before the mission starts. The group rect is the screen size divided by the
	/// divisors: 1024×768 with the defaults gives x≈305, y≈313, w≈427, h=256. The label's y offset
	/// is −percent×350, so a fully scrolled area moves the text up 350 px inside the clipping
	/// group.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = guiSkin;
        if (!loaded)
        {
			if(guiCamera != null && Screen.height <= 640)
			{
				division1 = 4.75f;
				division2 = 2.75f;
				division3 = 1.8f;
				division4 = 2;
				division5 = 1.8f;
			}
            GUI.BeginGroup(new Rect(Screen.width / division1, Screen.height / division2, Screen.width / division3, Screen.height / division4));
            GUI.Label(new Rect(briefingRect2.x, -scrollArea.percent*350, Screen.width / division5, 10000), TextManager.GetText("Lorem_"+Application.loadedLevelName));
            GUI.EndGroup();
        }
	}
	
	/// <summary>
	/// Reopens the briefing mid-mission with the start button hidden, redraws the objective cards
	/// the same way as Start, and caches the in-game menu button for BackToLevelSelect to restore.
	/// </summary>
	public void ShowObjectives()
	{
		if(igmButton==null)
			igmButton = GameObject.Find("IGMButton");
		igmButton.SetActive(false);
		guiCamera.GetComponent<Camera>().orthographicSize = 1.05f;
		Briefing.SetActive(true);
		Briefing.transform.Find("start").gameObject.SetActive(false);
		for(int i = 0; i < objectives.Length; i++)
		{
			
			GameObject ob = Briefing.transform.Find("Obj"+i).gameObject;
			if(PlayerPrefs.GetInt("Obj"+i+"_"+Application.loadedLevelName)>=1 || objectives[i].IsDone)
			{
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", 1);
			}
			else
				ob.GetComponent<Renderer>().material.SetFloat("_BlendFactor", .3f);
			
			ob = ob.transform.Find("New Text").gameObject;
			
			ob.GetComponent<TextMesh>().color = Color.black;
			
			if(PlayerPrefs.GetInt("Obj"+i+"_"+Application.loadedLevelName)>=1 || objectives[i].IsDone){
				Briefing.transform.Find("Obj"+i).Find("completed").localPosition = new Vector3(0.110793f, -0.01f, -0.2f);
			}
			
			ob.GetComponent<TextMesh>().text = TextManager.GetText("Obj"+i+"_"+Application.loadedLevelName) + ((objectives[i].optional)? " (Optional) ":" (Main) ");

		}
	}
	
	/// <summary>
	/// Before the mission starts or after a win, this leaves the scene for the credits or for the
	/// level-select scene named in PlayerPrefs. Otherwise it closes the mid-mission briefing; that
	/// branch needs igmButton cached by ShowObjectives.
	/// </summary>
	public void BackToLevelSelect(string arg)
	{
		if(loaded == false || reallyDone == true)
		{
			Debug.Log("loaded "+loaded+" done "+done);
			if(Screen.width > 1024)
			if(GameObject.Find("LoadingScreen") == null)
			{
				GameObject ob = 	(GameObject)(Instantiate(Resources.Load("UI/LoadingScreen")));
				ob.name = "LoadingScreen";
			}
			
			if(PlayerPrefs.GetInt("EndGame")==1){
				Application.LoadLevel("credits");
			} else {
				Application.LoadLevel(PlayerPrefs.GetString("Level_Select"));
			}
			
		}
		else
		{
			Briefing.SetActive(false);
			igmButton.SetActive(true);

			guiCamera.GetComponent<Camera>().orthographicSize = 1.56f;
			if(Screen.width <= 1136)
				guiCamera.GetComponent<Camera>().orthographicSize = 1f;
		}
	}
	
	/// <summary>
	/// Loads the level-select scene without the EndGame check.
	/// </summary>
	void LoadLevelSelect()
	{
		Application.LoadLevel(PlayerPrefs.GetString("Level_Select"));
	}

	
	
	/// <summary>
	/// Camera size comes from the height and is then forced to 1 on screens up to 1136 wide. At
	/// 1024×768, for example, it goes 1.56 → 1, so SupplyDepotBar2 is shown.
	/// </summary>
	public void StartMission(string arg)
	{
		if(Screen.height <=640)
		{
			guiCamera.GetComponent<Camera>().orthographicSize = 1.05f;
		}
		else
		{
			guiCamera.GetComponent<Camera>().orthographicSize = 1.56f;
		}
		GameObject ob2 = GameObject.Find("LoadingScreen");
		if(ob2)
			Destroy(ob2);
		
		
		
		if(cloudsEffect)
			cloudsEffect.GetComponent<Renderer>().enabled = true;
		
		Briefing.SetActive(false);
		loaded = true;
		if(Screen.width <= 1136)
			guiCamera.GetComponent<Camera>().orthographicSize = 1f;
		if(guiCamera.GetComponent<Camera>().orthographicSize > 1f && Screen.width < 1080)
			guiCamera.transform.Find("SupplyDepotBar").gameObject.SetActive(true);
		else
		 	guiCamera.transform.Find("SupplyDepotBar2").gameObject.SetActive(true);
		
        if (Application.loadedLevelName != "tutorial")
            SupplyDepotBar.Instance.DoSweep();
        else
            InputManager.Instance.EnabledInput = true;

        guiCamera.transform.GetComponentInChildren<InGameMenu>().Reposition();
		guiCamera.transform.GetComponentInChildren<EndButtonPosition>().Reposition();

		// Invoke uses scaled time, so the unload happens one game-second later.
		Invoke("UnloadResources",1f);
		
	}
	
	[ContextMenu("UnloadRes")]
	void UnloadResources()
	{
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Stores the current scene index under Transit before loading the transition scene.
	/// </summary>
	public void RestartMission(string arg)
	{
		PlayerPrefs.SetInt("Transit",Application.loadedLevel);
		Application.LoadLevel("transitScene");
	}
	
	
	/// <summary>
	/// Disables input, focuses the camera on the object named Gustav, and after another half second
	/// allows its GustavScript to start.
	/// </summary>
	public IEnumerator StartGustavCutScene()
	{
		yield return new WaitForSeconds(.5f);
		InputManager.Instance.EnabledInput = false;
		WarUnit gustav = GameObject.Find("Gustav").GetComponent<WarUnit>();
		CameraScript.Instance.FocusOn(gustav.transform.position, false);
		yield return new WaitForSeconds(.5f);
		gustav.GetComponent<GustavScript>().canStart = true;
		
	}
}
