/*
 * Handles per-frame input on the battle map. Escape toggles the pause menu, w/a/s/d and the screen
 * edges pan the main camera, two-finger pinches zoom through CameraScript, and a one-finger drag
 * pans. A touch that begins on the map is raycast to pick units, stations, depots or hexes. State
 * set when a touch begins (aux1, deselectUnit) is used when it ends, and a move is confirmed only
 * if a non-swipe release lands on the hex that was pressed. Other scripts reach it through
 * Instance and switch it off through EnabledInput while paused.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {

	private bool selected;
	private HexMap theMap;
	public WarUnit selectedUnit;
	private RailStation selectedStation;
	private SupplyDepot selectedDepot;
	public bool isSwipe;
	
	public int speed = 4;
	public float MINSCALE = 2.0f;
	public float MAXSCALE = 5;
	
	// The vectors that store the mouse position
	private Vector3 lastMousePos = Vector3.zero;
	
	/// <summary>
	/// Both fingers must move faster than this, in pixels per second, for a pinch to zoom.
	/// </summary>
	public float minPinchSpeed = 5.0f;
	public float varianceInDistances = 5.0f;
	private Vector2 prevDist = new Vector2(0,0);
	private Vector2 curDist = new Vector2(0,0);
	
	private float delayForUpdate = 0;

	private float totalPanningOffset = 0;
    public float panningSpeed = 100;

    /// <summary>
    /// Set only in Awake, with no lazy creation, so Instance stays null until the scene's
    /// InputManager has awoken.
    /// </summary>
    private static InputManager instance;
    private Camera guiCamera;

    /// <summary>
    /// Singleton instance of this InputManager
    /// </summary>
    public static InputManager Instance
    {
        get
        {
            return instance;
        }
    }


    void OnDestroy()
    {

        if (instance == this)
        {
            // this alone might not be enough, because of the way iOS handles GameObjects
            instance = null;
        }
    }

    private bool isInputEnabled = true; 
    public bool EnabledInput{ get { return isInputEnabled; } set {isInputEnabled = value; }}

    public void OnApplicationQuit() {
        instance = null;
    }

    /// <summary>
    /// Drops the station and depot references without calling DeClick; only the unit is told to
    /// show itself unselected.
    /// </summary>
    public void DeselectAll()
    {
        selectedStation = null;
        selectedDepot = null;
        if(selectedUnit != null)
        {
            selectedUnit.SelectUnit(false);
            selectedUnit = null;
        }
        selectedUnit = null;
    }

	// Use this for initialization
	void Awake() 
	{
        instance = this;

		selectedStation = null;
		
		// Requires scene objects named HexMap and CameraGUI that carry HexMap and Camera
		// components.
		theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
        guiCamera = GameObject.Find("CameraGUI").GetComponent<Camera>();
	}
	
	private bool alreadySelectedUnit = false;
	private bool deselectUnit = false;
	private float lastTimePress;
	// Update is called once per frame
	void Update () {

        // While input is disabled, Escape is honoured only when the game is paused, so it can
        // still unpause after Pause has switched input off.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!IsInputEnabled && Time.timeScale > 0.1f)
                return;
            GameObject.Find("IGMButton").GetComponent<InGameMenu>().Pause(string.Empty);
        }

        if (!IsInputEnabled)
            return;
        float border = 3;
        // Keys move the camera panningSpeed/500 world units per frame (0.2 at the default 100); a
        // cursor within 3 pixels of a screen edge moves it panningSpeed/200 (0.5).
        if (Input.GetKey("w"))
            Camera.main.transform.position += Vector3.up * panningSpeed/500.0f;
        if (Input.GetKey("a"))
            Camera.main.transform.position += Vector3.right * -panningSpeed / 500.0f;
        if (Input.GetKey("s"))
            Camera.main.transform.position += Vector3.down * panningSpeed / 500.0f;
		if (Input.GetKey("d") )
            Camera.main.transform.position += Vector3.right * panningSpeed / 500.0f;

        if (Input.mousePosition.x >= Screen.width - border)
            Camera.main.transform.position += Vector3.right * panningSpeed/200.0f;
        if (Input.mousePosition.x < border)
            Camera.main.transform.position += Vector3.right * -panningSpeed / 200.0f;
        if (Input.mousePosition.y < border)
            Camera.main.transform.position += Vector3.down * panningSpeed / 200.0f;
        if (Input.mousePosition.y > Screen.height - border)
            Camera.main.transform.position += Vector3.up * panningSpeed / 200.0f;


        // Adopts a German unit selected through HexMap, but not while the supply bar is open.
        if(selectedUnit == null && HexMap.Instance.selectedUnit != null && HexMap.Instance.selectedUnit.nationType == WarUnit.Nation.German && !SupplyDepotBar.Instance.isEnabled) 
        {
            selectedUnit = HexMap.Instance.selectedUnit;
        }

		#region Pinch (touch input)
		if (Input.touchCount == 2)
		{
			if (Input.GetTouch (0).phase == TouchPhase.Moved
                && Input.GetTouch (1).phase == TouchPhase.Moved)
			{
				curDist = Input.GetTouch (0).position - Input.GetTouch (1).position;

				// The previous finger gap is rebuilt by subtracting each touch's last movement, so
				// touchDelta is this frame's change in gap: positive when spreading and negative
				// when pinching.
				prevDist = ((Input.GetTouch (0).position - Input.GetTouch (0).deltaPosition)
				- (Input.GetTouch (1).position - Input.GetTouch (1).deltaPosition));
				
				touchDelta = curDist.magnitude - prevDist.magnitude;
				
				speedTouch0 = Input.GetTouch (0).deltaPosition.magnitude /
					Input.GetTouch (0).deltaTime;
				speedTouch1 = Input.GetTouch (1).deltaPosition.magnitude /
					Input.GetTouch (1).deltaTime;
				
				// With varianceInDistances at 5, a shrink of 4 pixels or more zooms in and a spread
				// of 4 pixels or more zooms out. Both fingers must move faster than minPinchSpeed
				// pixels per second. Example: touchDelta -32 gives ZoomIn(32/320*0.025*15) =
				// ZoomIn(0.0375).
				if (touchDelta + varianceInDistances <= 1 &&
				    speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)
				{
                    CameraScript.Instance.ZoomIn(-touchDelta / 320.0f * 0.025f * 15f);
				}
				if (touchDelta - varianceInDistances >= -1 &&
				    speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)
				{
                    CameraScript.Instance.ZoomOut(touchDelta / 320.0f * 0.025f*15f);
				}
			}
		}
		#endregion
		
		#region Pan the Camera (touch input)
		
		if (Input.touchCount == 1) 
		{
			// Began records the world point under the finger and resets swipe detection for this
			// touch.
			if (Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				isSwipe = false;

				totalPanningOffset = 0;

				lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
			
			if (Input.GetTouch (0).phase == TouchPhase.Moved) 
			{
				
				// Moving the camera by the offset from the new world point back to the old one
				// keeps the same map point under the finger. Movement is summed, and below 0.1
				// world units the camera stays put while lastMousePos still advances: three moves
				// of 0.04 pan only by the third 0.04, and from then on the touch is a swipe.
				Vector3 loc = lastMousePos
					- Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
				
				totalPanningOffset += loc.magnitude;

				
				if(totalPanningOffset > 0.1f) 
				{
					isSwipe = true;

					Camera.main.transform.position = Camera.main.transform.position + loc;
				}
				
				
				
				lastMousePos = Camera.main.ScreenToWorldPoint (Input.GetTouch(0).position);
				
				delayForUpdate = 1;
				
			}
		}
		#endregion

      // Release handling runs before the press handling below and reads deselectUnit and aux1,
      // which were set when the touch began; a swipe never moves or deselects.
      if(Input.touchCount == 1) 
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
                    alreadySelectedUnit = false;
                    // Deselection armed at press time takes effect on a non-swipe release; if
                    // SelectUnit(false) returns false, the unit stays selected.
                    if (deselectUnit)
                    {
                        deselectUnit = false;
                        if (!isSwipe && selectedUnit && selectedUnit.SelectUnit(false))
                        {
                            selectedUnit = null;
                        }
                    }
                    RaycastHit hit;
                    Ray ray_ = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

                    // Layer mask 1023 covers layers 0 through 9. A move happens only when a unit
                    // is selected and the release lands on a sprite 0 hex whose number equals
                    // aux1; releasing on any other hex sprite arms deselectUnit for the next
                    // release.
                    if (!isSwipe && Physics.Raycast(ray_, out hit, 100.0f, 1023)
                        && selectedUnit && hit.collider.GetComponent<Hexagon1>() != null){
                        if(hit.collider.GetComponent<tk2dSprite>().spriteId == 0)
                        {
                            int hex1;
                            // Hex colliders carry their number after the first 7 characters of
                            // their name; a failed parse leaves 0.
                            int.TryParse(hit.collider.name.Remove(0, 7), out hex1);
                            Vector2 hex2 = theMap.NumberOnMatrix(hex1);
                            if (aux1.x == hex2.x && aux1.y == hex2.y)
                            {
                                theMap.MoveTo((int)aux1.x, (int)aux1.y, true);
                            }
                        }
                        else
                        {
                            deselectUnit = true;
                        }
                    }
				}
			}

        CameraScript.Instance.CheckMargins();
		#region Click and drag to select unit and deselect it/move (touch input)

                if (Input.touchCount > 0)
                {

                    // Presses count only during the human turn, and none count while the selected
                    // unit or its target is busy or the tutorial rejects the click.
                    if (Input.GetTouch(0).phase == TouchPhase.Began && HumanPlayer.Instance.Active)
                    {
                        if (Tutorial.Instance != null && !Tutorial.Instance.ValidateClick())
                            return;
                        if (selectedUnit != null)
                        {
                            if (!selectedUnit.IsIdle)
                            {
                                return;
                            }
                            if (selectedUnit.Target != null && !selectedUnit.Target.IsIdle)
                            {
                                return;
                            }
                        }

                        RaycastHit hit;
                        Ray ray_ = guiCamera.ScreenPointToRay(Input.mousePosition);

                        // A press over anything on layer 11 within 21 units of the GUI camera is
                        // ignored by the map.
                        if (Physics.Raycast(ray_, out hit, 21.0f, 1 << 11))
                        {
                            return;
                        }

                        ray_ = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);

                        if (Physics.Raycast(ray_, out hit, 150.0f, 1023))
                        {
                            // If a supply is chosen in the bar, pressing a unit deploys it on that
                            // unit's hex when the hex is highlighted, or else closes the bar. With
                            // a unit selected, a highlighted enemy triggers HexMap.Action and a
                            // same-nation unit takes the selection. With none selected, a
                            // highlighted supply hex gets a deploy, or a unit of the human nation
                            // is selected.
                            if (hit.collider.GetComponent<WarUnit>())
                            {
                                alreadySelectedUnit = true;
                                if (SupplyDepotBar.Instance.selectedItem != -1)
                                { //If a supply is selected the supply bar will be closed.
                                    Vector2 hex = HexMap.Instance.GetHexagonOfUnit(hit.collider.GetComponent<WarUnit>());
                                    if (HexMap.Instance.IsHighlightedSupplyHex((int)hex.x, (int)hex.y))
                                    {
                                        SupplyDepotBar.Instance.Deploy((int)hex.x, (int)hex.y);
                                    }
                                    else
                                    {
                                        SupplyDepotBar.Instance.Toggle("FinishToggle");
                                    }

                                }
                                else if (selectedUnit)
                                { //if no supply is selected the logic is the next
                                    if (!selectedUnit.IsIdle || (selectedUnit.Target && !selectedUnit.Target.IsIdle))
                                    { //if a unit is rotating, but the click wasn't on a supply or enemy unit tile the unit is just selected
                                        if (selectedUnit.nationType == hit.collider.GetComponent<WarUnit>().nationType)
                                        {
                                            HexMap.Instance.SelectUnitQueue(hit.collider.GetComponent<WarUnit>());
                                        }
                                    }
                                    else if (selectedUnit.nationType != hit.collider.GetComponent<WarUnit>().nationType)
                                    {
                                        if (HexMap.Instance.hexagons[hit.collider.GetComponent<WarUnit>().row, hit.collider.GetComponent<WarUnit>().column].isHighLighted)
                                        {
                                            theMap.Action(selectedUnit, hit.collider.GetComponent<WarUnit>());
                                        }
                                    }
                                    else
                                    {
                                        selectedUnit.SelectUnit(false);
                                        SupplyDepotBar.Instance.Toggle("Untoggle");
                                        selectedUnit = hit.collider.GetComponent<WarUnit>();
                                        selectedUnit.SelectUnit(true);
                                    }

                                }
                                else
                                {
                                    Vector2 hex = HexMap.Instance.GetHexagonOfUnit(hit.collider.GetComponent<WarUnit>());
                                    if (HexMap.Instance.IsHighlightedSupplyHex((int)hex.x, (int)hex.y))
                                    {
                                        SupplyDepotBar.Instance.Deploy((int)hex.x, (int)hex.y);
                                    }
                                    else if (HumanPlayer.Instance.nation == hit.collider.GetComponent<WarUnit>().nationType)
                                    { //if we only have a unit selected and no supply, the new one becomes the selected unit
                                        SupplyDepotBar.Instance.Toggle("Untoggle");
                                        selectedUnit = hit.collider.GetComponent<WarUnit>();
                                        selectedUnit.SelectUnit(true);
                                    }
                                }
                            }
                            else if (selectedStation)
                            {// if a station is selected, then the first one clicks is the station
                                // A collider whose third character is 'x' is treated as a hex and
                                // deployed to; a name starting with 'I' and having 'e' third keeps
                                // the station selected and does nothing; anything else deselects
                                // it.
                                if (hit.collider.name[2] == 'x')
                                {
                                    int num;
                                    int.TryParse(hit.collider.name.Remove(0, 7), out num);
                                    Vector2 hex = theMap.NumberOnMatrix(num);
                                    if (!selectedStation.Deploy((int)hex.x, (int)hex.y))
                                    {
                                        selectedStation.DeClick();
                                        selectedStation = null;
                                    }
                                }
                                else if (hit.collider.name[0] == 'I' && hit.collider.name[2] == 'e')
                                {

                                }
                                else
                                {
                                    selectedStation.DeClick();
                                    selectedStation = null;
                                }
                            }
                            else if (selectedDepot)
                            {
                                int num;
                                int.TryParse(hit.collider.name.Remove(0, 7), out num);
                                Vector2 hex = theMap.NumberOnMatrix(num);
                                selectedDepot.DeClick();
                                selectedDepot = null;
                            }
                            else
                            {
                                // Pressing a hex with a unit selected records it in aux1 when the
                                // hex shows sprite 0, or else arms deselection; either one takes
                                // effect on release.
                                if (selectedUnit && hit.collider.name[0] == 'H')
                                {
                                    if (hit.collider.GetComponent<tk2dSprite>().spriteId == 0)
                                    {
                                        int hex1;
                                        int.TryParse(hit.collider.name.Remove(0, 7), out hex1);
                                        aux1 = theMap.NumberOnMatrix(hex1);
                                    }
                                    else
                                    {
                                        deselectUnit = true;
                                    }
                                }
                                // With no unit selected, pressing a sprite 4 hex deploys the bar's
                                // chosen supply there.
                                if (selectedUnit == null && hit.collider.name[0] == 'H' && hit.collider.GetComponent<tk2dSprite>().spriteId == 4)
                                {
                                    int num;
                                    int.TryParse(hit.collider.name.Remove(0, 7), out num);
                                    Vector2 hex = theMap.NumberOnMatrix(num);
                                    SupplyDepotBar.Instance.Deploy((int)hex.x, (int)hex.y);
                                    return;
                                }
                            }
                        }
                    }
                }
            #endregion
	}
	

	//Variables for swipe/pan camera
	float counter;
	/// <summary>
	/// Hex pressed when the touch began, compared on release to confirm a move.
	/// </summary>
	Vector2 aux1;
		


    public bool IsSelected{
        get{return selectedUnit != null; }
    }

    public bool IsInputEnabled
    {
        get { return isInputEnabled; }
    }

    //Variables for pinch
        public Camera selectedCamera;
    	float touchDelta = 0;	
		float speedTouch0 = 0.0f;
		float speedTouch1 = 0.0f;
}
