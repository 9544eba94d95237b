/*
 * Runs the in-game supply bar: a panel that slides up and down, holds a resupply button plus one
 * button per reinforcement slot, and spends the human player's cash when the player picks a hex.
 * Awake and Start set up its buttons, tooltips and supply entries. Toggle slides the bar and arms
 * its buttons, Clicked picks an item and highlights hexes, and Deploy acts on the chosen hex.
 * Deploy resupplies a unit, sends a plane or spawns a unit, keeping the target hex and slot in
 * fields for SpawnUnit and SpawnUnitFromParachute. A separate path, AddSupply, inserts animated
 * buttons into a runtime list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SupplyDepotBar : MonoBehaviour 
{
	public bool supplyBarNewType;

	[HideInInspector]
	public bool isEnabled;
	/// <summary>
	/// Set to this in Awake and cleared in OnDestroy; the Instance getter creates a bare GameObject
	/// with this component when nothing is registered.
	/// </summary>
	private static SupplyDepotBar _instance;
	
	[HideInInspector]
	public int gasSupplyCost = 50;
	[HideInInspector]
	public int ammoSupplyCost = 50;
	public int supplyCost = 50;

    TextMesh money;

    public bool enableSuppliesButton = true;

    /// <summary>
    /// Slot i here belongs to button i + 1 in tButtons and graphicButtons, because button 0 is the
    /// resupply button.
    /// </summary>
    public UnitReinforcements[] reinforcements;
    public Transform bkg;
    public int selectedItem = -1;
    public tk2dUIItem[] tButtons = new tk2dUIItem[12];

    [HideInInspector]
    public tk2dUITweenItem[] graphicButtons;

    /// <summary>
    /// Becomes 1.35 only for the bar named SupplyDepotBar2 on a screen at least 1080 pixels wide;
    /// Toggle scales its slide distance by it.
    /// </summary>
    float scaleMultiplier = 1.0f;

    public static SupplyDepotBar Instance
    {
    	get 
    	{
			return _instance ?? (_instance = new GameObject ("SupplyDepotBar").AddComponent<SupplyDepotBar> ());
		}
    }

    void OnDestroy()
    {
    	// Only the registered bar clears the singleton, so destroying a second bar leaves the
    	// first one reachable.
    	if(_instance == this) 
			_instance = null;
    }


    [Serializable]
    public class UnitReinforcements
    {
        public WarUnit unit;
        public int cost;
    }

    bool isActive;
    tk2dSprite graphicButton;
    GameObject templateButton;
    List<GameObject> buttons;
    Camera guiCamera;

    GameObject supplyPlane;
    /// <summary>
    /// Target hex and slot kept for SpawnUnit and SpawnUnitFromParachute, which run after Deploy
    /// has returned; a later Deploy on an empty hex overwrites them.
    /// </summary>
    int destX = 0;
    int destY = 0;

    int old_selected = 0;

    /// <summary>
    /// Insert index and button name held between AddSupply and AddSupplyFinishedAnim, which may run
    /// later as a tween callback.
    /// </summary>
    int tempI;
    string tempName;

    [HideInInspector]
    public float buttonAddAnimation = 2.0f;

    void Awake ()
    {


        guiCamera = GameObject.Find("CameraGUI").GetComponent<Camera>();


    	_instance = this;
    	// The bar named SupplyDepotBar2 sits higher when the GUI camera's orthographic size is
    	// below 1.5, gets a smaller collider, and has its button graphic shifted right by 0.4.
    	if (name == "SupplyDepotBar2")
    	{
    		

    		if(guiCamera.GetComponent<Camera>().orthographicSize < 1.5f) {
    				transform.localPosition = new Vector3(0,-0.925f,10);
    		}
    		else{
				transform.localPosition = new Vector3 (0.0f, -1.49f, 10.0f);

                if(Screen.width >= 1080)
                {
                    scaleMultiplier = 1.35f;
                    transform.localScale *= scaleMultiplier;
                }
    		}

    		(GetComponent<Collider>() as BoxCollider).size = new Vector3(0.5f, 0.3f, 0.02f);
    		var tmp = transform.Find("ButtonGraphic_");
    		tmp.Translate(new Vector3(0.4f, 0.0f, 0.0f));
    	}
    	else 
    	{

			transform.localPosition = new Vector3 (0.0f, -1.49f, 10.0f);
		}
        graphicButtons = transform.GetComponentsInChildren<tk2dUITweenItem>();

        GameObject tooltip_ability = GameObject.Find("Tooltip_Ability");

        // Children of bkg must be named "0", "1", ... up to tButtons.Length - 1, or Find returns
        // null here.
        for (int i = 0; i < tButtons.Length; i++)
        {
            tButtons[i] = bkg.Find(i.ToString()).GetComponent<tk2dUIItem>();
            

            if( i == 0 )
            {
                // Button 0 gets a copy of the Tooltip_Ability object with fixed resupply text
                // instead of a unit tooltip.
                GameObject tooltip = Instantiate(tooltip_ability);
                
                tooltip.transform.parent = tButtons[i].transform;
                tooltip.transform.localPosition = new Vector3(0.3f, 0.51f, -5f);
                tooltip.name = "Tooltip";

                tButtons[i].gameObject.AddComponent<ObjectHandler>();

                TextMesh tt_name = tooltip.transform.Find("Title").Find("text").GetComponent<TextMesh>();
                tt_name.text = "Resupply unit";

                tt_name = tooltip.transform.Find("0").GetComponent<TextMesh>();
                tt_name.text = "Resupply : <color=#00ff00ff>Ammo, Fuel, Strength </color>";

                // The true argument includes inactive children, so hidden parts of the tooltip
                // also move to layer 11.
                foreach (Transform t in tooltip.GetComponentsInChildren<Transform>(true))
                    t.gameObject.layer = 11;

                tooltip.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            }
            else
            {               
                // Slots without a unit, or buttons past the end of reinforcements, get no tooltip
                // and no ObjectHandler.
                if(i-1 < reinforcements.Length && reinforcements[i-1].unit != null)
                {
                    if(reinforcements[i-1].unit.name == "Inf_Paratrooper")
                    {
                        GameObject tooltip = Instantiate(tooltip_ability);
                        
                        tooltip.transform.parent = tButtons[i].transform;
                        tooltip.transform.localPosition = new Vector3(0f, 0.51f, -5f);
                        tooltip.name = "Tooltip";

                        tButtons[i].gameObject.AddComponent<ObjectHandler>();

                        TextMesh tt_name = tooltip.transform.Find("Title").Find("text").GetComponent<TextMesh>();
                        tt_name.text = "Paratroopers";

                        tt_name = tooltip.transform.Find("0").GetComponent<TextMesh>();
                        tt_name.text = "Deploy units beyond enemy lines";

                        foreach (Transform t in tooltip.GetComponentsInChildren<Transform>(true))
                            t.gameObject.layer = 11;

                        tooltip.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                    }
                    else if(reinforcements[i-1].unit.name == "Air_Bf109f")
                    {
                        GameObject tooltip = Instantiate(tooltip_ability);
                        
                        tooltip.transform.parent = tButtons[i].transform;
                        tooltip.transform.localPosition = new Vector3(0f, 0.51f, -5f);
                        tooltip.name = "Tooltip";

                        tButtons[i].gameObject.AddComponent<ObjectHandler>();

                        TextMesh tt_name = tooltip.transform.Find("Title").Find("text").GetComponent<TextMesh>();
                        tt_name.text = "Airstrike";

                        tt_name = tooltip.transform.Find("0").GetComponent<TextMesh>();
                        tt_name.text = "Strike ground units from above";

                        foreach (Transform t in tooltip.GetComponentsInChildren<Transform>(true))
                            t.gameObject.layer = 11;

                        tooltip.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                    }
                    else
                    {
                        // Ordinary units bring their own "Tooltip" child; ObjectHandler is pointed
                        // at the unit so it can fill that tooltip.
                        GameObject tooltip = Instantiate(reinforcements[i-1].unit.transform.Find("Tooltip").gameObject);

                        tooltip.transform.parent = tButtons[i].transform;
                        tooltip.transform.localPosition = new Vector3(0.17f,0.29f,-3f); 
                        tooltip.name = "Tooltip";


                        foreach (Transform t in tooltip.GetComponentsInChildren<Transform>(true))
                            t.gameObject.layer = 11;

                        ObjectHandler oh = tButtons[i].gameObject.AddComponent<ObjectHandler>();
                        oh.thisUnit = reinforcements[i-1].unit;
                        oh.UpdateTooltipInfo();
                    }
                }

            }
    	}
    	
    	// The bar moves right by 0.39 while bkg moves back left by the same amount, and the
    	// collider center shifts to match.
    	gameObject.transform.Translate(0.39f, 0f, 0f);
    	bkg.transform.Translate(-0.39f, 0f, 0f);
    	(GetComponent<Collider>() as BoxCollider).center = new Vector3(0.39f, 0f, 0f);
    }

    void OnEnable()
    {
    }

    void Start () 
    {	
    	buttons = new List<GameObject>();
    	
		Vector3 bottomLeft = new Vector3(guiCamera.ScreenToWorldPoint(new Vector3(guiCamera.pixelWidth / 2, 0, 0)).x, guiCamera.ScreenToWorldPoint(new Vector3(0, 0, 0)).y, -30f);
        bottomLeft.y = bottomLeft.y + 0.08f;

        Vector3 offset = bkg.GetComponent<Collider>().bounds.min - guiCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));

        graphicButton = transform.Find("ButtonGraphic_").GetComponent<tk2dSprite>();
        money = graphicButton.GetComponentInChildren<TextMesh>();

        // Registers the gas supply under the name "Gas"; each unit slot below is registered under
        // its prefab name and cost.
        HumanPlayer.Instance.AddSupply("Gas", Player.SupplyType.Gas, gasSupplyCost);
        graphicButtons[0].GetComponentInChildren<TextMesh>().text = supplyCost.ToString();    		

        // Fills up to 11 reinforcement slots; a slot past the array or with no unit hides its
        // button's parent object.
        for (int i = 0; i < 11; i++)
        {
            if (i < reinforcements.Length && reinforcements[i].unit != null)
            {
                HumanPlayer.Instance.AddSupply(reinforcements[i].unit.name, Player.SupplyType.Unit, reinforcements[i].cost);

                if (reinforcements[i].unit.name == "Inf_Paratrooper")
                {
                    // Paratroopers use a sprite named "inf_pratroopers_supply" from the unit's
                    // collection; every other unit uses its "icon" sprite.
                    graphicButtons[i + 1].GetComponent<tk2dSprite>().SetSprite(reinforcements[i].unit.GetComponent<tk2dSprite>().Collection, reinforcements[i].unit.GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("inf_pratroopers_supply"));
                }
                else
                {
                    graphicButtons[i + 1].GetComponent<tk2dSprite>().SetSprite(reinforcements[i].unit.GetComponent<tk2dSprite>().Collection, reinforcements[i].unit.GetComponent<tk2dSprite>().Collection.GetSpriteIdByName("icon"));
                }
                graphicButtons[i + 1].GetComponentInChildren<TextMesh>().text = reinforcements[i].cost.ToString();
            }
            else
            {
                graphicButtons[i + 1].transform.parent.gameObject.SetActive(false);
            }
        }

    }

    [ContextMenu ("DoSweep")]
    public void DoSweep()
    {
        // Input stays off for 2.4 s: 1 s up, a 0.1 s pause, 1 s back down to the position captured
        // now, then 0.3 s spare.
        InputManager.Instance.EnabledInput = false;
        Hashtable param = new Hashtable ();
        if (supplyBarNewType)
        {
            param.Add("position", transform.position + new Vector3(0.0f, 0.6f, 0f));
        }
        else param.Add("position", transform.position + new Vector3(0.0f, 0.3f, 0f));
        param.Add("time", 1.0f);
        param.Add("space", Space.Self);
        param.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(gameObject, param);

        Hashtable param2 = new Hashtable();
        param2.Add("delay", 1.1f);
        param2.Add("position", transform.position);
        param2.Add("time", 1.0f);
        param2.Add("space", Space.Self);
        param2.Add("easetype", iTween.EaseType.linear);
        iTween.MoveTo(gameObject, param2);

        Invoke("EnableInput", 2.4f);
    }

    IEnumerator DoSweepCoroutine ()
    {
        yield return new WaitForSeconds(0.1f);
        Toggle("FinishToggle");
        yield return new WaitForSeconds(0.5f);
        Toggle("FinishToggle");
    }
	
	void Update () 
	{
		// Refreshes the cash label every frame, so changes made by Deploy or the spawn methods
		// show at once.
		money.text = HumanPlayer.Instance.cash.ToString();
	}

    /// <summary>
    /// A button is enabled when its cost is at most the cash, so cash 50 and cost 50 leaves it
    /// enabled. The enableSuppliesButton check comes last so it overrides the cost check for button
    /// 0.
    /// </summary>
    void UpdateButtonStates()
    {
        if (supplyCost > HumanPlayer.Instance.cash)
            tButtons[0].Enable(false);
        else
            tButtons[0].Enable(true);

        for (int i = 1; i <= reinforcements.Length; i++)
        {
            if (reinforcements[i - 1].cost > HumanPlayer.Instance.cash)
                tButtons[i].Enable(false);
            else
                tButtons[i].Enable(true);
        }

        if (!enableSuppliesButton)
            tButtons[0].Enable(false);
    }

    void EnableInput ()
    {
        InputManager.Instance.EnabledInput = true;
    }

    /// <summary>
    /// The argument is the method name iTween calls when the slide ends. Calls made while the AI is
    /// active, while any tween runs on the bar, or an "Untoggle" while closed do nothing.
    /// </summary>
    public void Toggle(string param = "FinishToggle")
    {
        if (param == "Untoggle" && !isEnabled)
            return;

        if (AIPlayer.Instance.Active)
            return;

        if (GetComponent<iTween>() != null)
            return;
        
        InputManager.Instance.EnabledInput = false;
        // Input is off for 0.25 s, just over the 0.2 s slide.
        Invoke("EnableInput", 0.25f);
        isEnabled = !isEnabled;
        InputManager.Instance.DeselectAll();
        if (isEnabled)
        {
            Hashtable param2 = new Hashtable();

            if (supplyBarNewType)
            {
                // Opening slides up by 0.6 or 0.3 times scaleMultiplier; with the new type at 1.35
                // that is 0.81 units.
                param2.Add("position", transform.position + new Vector3(0f, 0.6f * scaleMultiplier, 0f));
            }
            else param2.Add("position", transform.position + new Vector3(0f, 0.3f * scaleMultiplier, 0f));

            param2.Add("time", 0.2f);
            param2.Add("space", Space.Self);
            param2.Add("oncomplete", param);
            iTween.MoveTo(gameObject, param2);

            // Refreshes the buttons as the bar opens, so they match the cash at that moment.
            UpdateButtonStates();
        }
        else
        {
            Hashtable param2 = new Hashtable();
            if (supplyBarNewType)
            {
                param2.Add("position", transform.position - new Vector3(0f, 0.6f * scaleMultiplier, 0f));
            }
            else param2.Add("position", transform.position - new Vector3(0f, 0.3f * scaleMultiplier, 0f));

            param2.Add("time", 0.2f);
            param2.Add("space", Space.Self);
            param2.Add("oncomplete", param);
            param2.Add("oncompletetarget", gameObject);
            iTween.MoveTo (gameObject, param2);
            
            // Closing clears any highlighted hexes and resets selectedItem to -1.
            DeselectHighlightHexes();
        }
    }

    public void FinishToggle ()
    {
        
        // Shows the "down" sprite while the bar is open and "up" while it is closed.
        if (isEnabled)
            graphicButton.spriteId = graphicButton.GetSpriteIdByName("down");
        else
            graphicButton.spriteId = graphicButton.GetSpriteIdByName("up");
    }

    public void Clicked(string sName)
    {
        if (isEnabled)
        {
            DeselectHighlightHexes();
            // sName is the button's index; Int32.Parse throws FormatException on a name that is
            // not an integer.
            selectedItem = System.Int32.Parse (sName);
            HumanPlayer.Instance.HighLightSupplyHexes(true, selectedItem);
        }
    }

    public void DeselectHighlightHexes ()
    {
        // HighLightSupplyHexes is only called when an item is selected; selectedItem ends at -1
        // either way.
        if (selectedItem != -1)
            HumanPlayer.Instance.HighLightSupplyHexes(false, selectedItem);
        selectedItem = -1;
    }

    public void Deploy (int x, int y)
    {
        WarUnit w = HexMap.Instance.GetWarUnitAtPos(x, y);
        // With nothing selected, only the final deselect runs.
        if (selectedItem != -1)
        {
            if (w != null)
            {
                {
                    if (selectedItem == 0)
                    {
                        // Resupply cost is the per-unit cost times the missing strength, plus 30
                        // each for low ammo and low fuel, rounded up. For example, a per-unit cost
                        // of 5, size 7 of 10 and low ammo gives 5*3+30+0 = 45. Cash is clamped at
                        // 0 instead of going negative.
                        HumanPlayer.Instance.cash -= Mathf.CeilToInt(w.supplyCostPerUnit * (w.maxUnitSize - w.unitSize) + (w.ammo < w.maxAmmo ? 30 : 0) + (w.fuel < w.maxFuel ? 30 : 0));
    					if (HumanPlayer.Instance.cash < 0)
    						HumanPlayer.Instance.cash = 0;
                        // The same amount is recomputed here, which only works because the unit is
                        // refilled after this line.
                        ObjectivesManager.Instance.ReinforcementsUsed(Mathf.CeilToInt(w.supplyCostPerUnit * (w.maxUnitSize - w.unitSize) + (w.ammo < w.maxAmmo ? 30 : 0) + (w.fuel < w.maxFuel ? 30 : 0)));
                        
                        UpdateButtonStates();
                        w.fuel = w.maxFuel;
                        w.ammo = w.maxAmmo;
                        w.unitSize = w.maxUnitSize;
                        w.unitSizeAux = w.unitSize;
                        // The resupplied unit cannot attack or move again this turn, and its fire
                        // and move icons and abilities 1 and 2 are switched off.
                        w.isDoneAttackingThisTurn = true;
                        w.movementLeft = -3;
                        w.selectionIcon1.GetComponent<tk2dSprite>().spriteId = w.selectionIcon1.GetComponent<tk2dSprite>().GetSpriteIdByName("select_fire_b");
                        w.selectionIcon2.GetComponent<tk2dSprite>().spriteId = w.selectionIcon2.GetComponent<tk2dSprite>().GetSpriteIdByName("select_move_b");

                        w.interfaceUnit.SetAbility(1, false);
                        w.interfaceUnit.SetAbility(2, false);

                        if (w.transform.Find("SmokeHurt") != null)
                            Destroy(w.transform.Find("SmokeHurt").gameObject);

                        ObjectivesManager.Instance.ResupplyUnit();
                        
                        ScrollTextManager.Instance.ShowText(w.transform.position, "Supplies added!");

                        Instantiate(Resources.Load("Effects/Parachute_diamond"), w.transform.position, Quaternion.identity);
                        SoundManager.Instance.PlayEffect(SoundManager.SoundType.Reload);
                        HumanPlayer.Instance.HighLightSupplyHexes(false, selectedItem);

                        // Item 0 is not deselected at the end of Deploy, so the highlight is
                        // restored for another resupply while cash remains.
                        if (HumanPlayer.Instance.cash > 0)
                            HumanPlayer.Instance.HighLightSupplyHexes(true, selectedItem);
                    }
                    else
                    {
                        // On an occupied hex, an item other than 0 only acts for the Air_Bf109f
                        // slot. It charges the cost, closes the bar, and sends a fighter plane at
                        // the unit on the hex, then to map point (0, 0).
                        if (reinforcements[selectedItem-1].unit.name == "Air_Bf109f")
                        {
                            HumanPlayer.Instance.cash -= reinforcements[selectedItem-1].cost;
        					if (HumanPlayer.Instance.cash < 0)
        						HumanPlayer.Instance.cash = 0;
                            ObjectivesManager.Instance.ReinforcementsUsed(reinforcements[selectedItem - 1].cost);
                            UpdateButtonStates();
                            Toggle("FinishToggle");

                            supplyPlane = (GameObject)Instantiate(Resources.Load("FighterPlane"), new Vector3(-3.5f, -2.5f, -1.0f), Quaternion.identity);
                            supplyPlane.GetComponent<FighterPlane>().target = w;
                            supplyPlane.GetComponent<FighterPlane>().destination.Add(new Vector2(x, y));
                            supplyPlane.GetComponent<FighterPlane>().destination.Add(new Vector2(0.0f, 0.0f));
                        }


                    }
                }
            }
            else if(selectedItem >= 1)
            {
                // Paratroopers are not charged here. The slot and hex are stored, and
                // SpawnUnitFromParachute charges and spawns when the drop lands.
                if (reinforcements[selectedItem-1].unit.name == "Inf_Paratrooper")
                {
                    destX = x;
                    destY = y;
                    old_selected = selectedItem;
                    Toggle("FinishToggle");

                    
                    supplyPlane = (GameObject)Instantiate(Resources.Load("SupplyPlane_2"), new Vector3(-3.5f, -2.5f, -1.0f), Quaternion.identity);
                    supplyPlane.GetComponent<SupplyPlane>().isCarryingParatroopers = true;
                    supplyPlane.GetComponent<SupplyPlane>().destination.Add(new Vector2(x, y));
                    supplyPlane.GetComponent<SupplyPlane>().destination.Add(new Vector2(0.0f, 0.0f));
                }
                else
                {
                    destX = x;
                    destY = y;
                    old_selected = selectedItem;
                    // Other units on an empty hex are charged and spawned at once through the
                    // stored destX, destY and old_selected.
                    SpawnUnit();
                }
            }
        }
        if (selectedItem != 0)
            DeselectHighlightHexes();
    }

    public void SpawnUnit ()
    {
        ObjectivesManager.Instance.RecruitUnit();
        
        // Cash is taken before the unit is created, so it is spent even when Instantiate returns
        // null.
        HumanPlayer.Instance.cash -= reinforcements[old_selected - 1].cost;
		if (HumanPlayer.Instance.cash < 0)
			HumanPlayer.Instance.cash = 0;
        ObjectivesManager.Instance.ReinforcementsUsed(reinforcements[old_selected - 1].cost);
        UpdateButtonStates();
                            
        WarUnit supplyUnit = Instantiate(reinforcements[old_selected - 1].unit, HexMap.Instance.GetMapPos(destX, destY), Quaternion.identity);
        if (supplyUnit == null)
            return;

        HexMap.Instance.players[HexMap.Instance.currentPlayer].AssignWarUnitOwnership(supplyUnit);

        supplyUnit.name = reinforcements[old_selected - 1].unit.name;
        // destX is stored as the row and destY as the column.
        supplyUnit.row = destX;
        supplyUnit.column = destY;
        supplyUnit.unitSize = supplyUnit.maxUnitSize = 10;
    }

    public void SpawnUnitFromParachute (int destX_new, int destY_new, int selectedStuff)
    {
        // The argument is replaced by old_selected, so the value the caller passes has no effect.
        selectedStuff = old_selected;
        ObjectivesManager.Instance.RecruitUnit();

        HumanPlayer.Instance.cash -= reinforcements[selectedStuff - 1].cost;
        if (HumanPlayer.Instance.cash < 0)
            HumanPlayer.Instance.cash = 0;
        ObjectivesManager.Instance.ReinforcementsUsed(reinforcements[selectedStuff - 1].cost);
        UpdateButtonStates();

        WarUnit supplyUnit = Instantiate(reinforcements[selectedStuff - 1].unit, HexMap.Instance.GetMapPos(destX_new, destY_new), Quaternion.identity);
        if (supplyUnit == null)
            return;

        HexMap.Instance.players[HexMap.Instance.currentPlayer].AssignWarUnitOwnership(supplyUnit);

        supplyUnit.name = reinforcements[selectedStuff - 1].unit.name;
        supplyUnit.row = destX_new;
        supplyUnit.column = destY_new;
        supplyUnit.unitSize = supplyUnit.maxUnitSize = 10;
    }

    public void ChangeSupply (int i)
    {

    }

    void AddSupplyFinishedAnim ()
    {
        // An index of -1 inserts before the last button, or at 0 when the list is empty: with 3
        // buttons the new one goes to index 2.
        int aux = tempI;
        if (tempI == -1)
            aux = buttons.Count > 0 ? buttons.Count - 1 : 0;
        Debug.Log("Inserting button at index " + aux);

        buttons.Insert(aux, Instantiate(templateButton, new Vector3(2.0f, 2.0f, -50f), Quaternion.identity));
        buttons[aux].name = tempName;
        // Clicks on the new button are sent to this bar with the button's name as the argument.
        buttons[aux].GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
        buttons[aux].GetComponent<tk2dUIItem>().sendMessageArgument = tempName;		
        buttons[aux].transform.parent = transform.Find("bkg");

        Hashtable param = new Hashtable ();
        // Each button is one collider width apart: index 2 ends at the template's local x plus 4
        // half-widths.
        param.Add("position", new Vector3(templateButton.transform.localPosition.x + aux * templateButton.GetComponent<Collider>().bounds.extents.x * 2.0f, templateButton.transform.localPosition.y, -1f));
        param.Add("time", buttonAddAnimation);
        param.Add("islocal", true);
        // When the new button's tween ends, FinishedAddingSupply clears the player's animation
        // flag.
        param.Add("oncomplete", "FinishedAddingSupply");
        param.Add("oncompletetarget",gameObject);
        iTween.MoveTo(buttons[aux], param);

        // Every button after the inserted one slides right by one width, over the same time as the
        // insert.
        ShiftToRight(aux + 1);
        Debug.Log("WOHO");
    }
    public void AddSupply (int i, string sName)
    {
        HumanPlayer.Instance.isSupplyAnimationPlaying = true;
        tempI = i;
        tempName = sName;
        if (!isEnabled && !AIPlayer.Instance.Active && GetComponent<iTween>() == null)
        {
            // When the bar is shut and free to slide, the insert runs as the slide-open's
            // completion callback; otherwise it runs at once.
            Toggle("AddSupplyFinishedAnim");
        }
        else
        {
            AddSupplyFinishedAnim();
        }
    }

    public void ShiftToRight (int startIndex)
    {
        for (int i = startIndex; i < buttons.Count; i++)
        {
            Hashtable param = new Hashtable ();
            param.Add("position", buttons[i].transform.position + new Vector3(templateButton.GetComponent<Collider>().bounds.extents.x * 2.0f, 0, 0));
            param.Add("time", buttonAddAnimation);
            iTween.MoveTo(buttons[i], param);
        }
    }

    public void FinishedAddingSupply ()
    {
        Debug.Log("finished anim");
        // Clears the flag AddSupply set, marking the supply animation as finished.
        HumanPlayer.Instance.isSupplyAnimationPlaying = false;
        
        
    }
}
