/*
 * Pans the level select camera. The w/a/s/d keys move Camera.main by panningSpeed/100 world units
 * per frame, and dragging the first touch pans it as on the battle map, with no zoom, selection or
 * tap handling. Instance creates a GameObject with this component when none is registered, Start
 * registers the scene's own copy, and OnDestroy and OnApplicationQuit clear it.
 */
using UnityEngine;

public class InputManagerLvlSelect : MonoBehaviour {

	private bool selected;
	private HexMap theMap;
	private WarUnit selectedUnit;
	private RailStation selectedStation;
	private SupplyDepot selectedDepot;
	public bool isSwipe;
    public float panningSpeed = 100;
	
	// The vectors that store the mouse position
	private Vector3 lastMousePos = Vector3.zero;

	private float delayForUpdate = 0;
	
	private float totalPanningOffset = 0;
	
    private static InputManagerLvlSelect instance;
    /// <summary>
    /// Singleton instance of this InputManagerLvlSelect
    /// </summary>


    public static InputManagerLvlSelect Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (new GameObject("InputManagerLvlSelect")).AddComponent<InputManagerLvlSelect>();
            }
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

    public void OnApplicationQuit() {
        instance = null;
    }


	// Use this for initialization
	void Start() 
	{
        instance = this;
	}
	
	private float counter;
	// Update is called once per frame
	void Update () {

        // Key panning here is five times faster than in InputManager: 1 world unit per frame at
        // the default panningSpeed of 100.
        if (Input.GetKey("w"))
            Camera.main.transform.position += Vector3.up * panningSpeed / 100.0f;
        if (Input.GetKey("a"))
            Camera.main.transform.position += Vector3.right * -panningSpeed / 100.0f;
        if (Input.GetKey("s"))
            Camera.main.transform.position += Vector3.down * panningSpeed / 100.0f;
        if (Input.GetKey("d"))
            Camera.main.transform.position += Vector3.right * panningSpeed / 100.0f;

        #region Pan the Camera (touch input)
        
		// Unlike the battle map, any number of touches pans, following only the first.
		if (Input.touchCount > 0) 
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				isSwipe = false;
				
				totalPanningOffset = 0;
				
				lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
			
			if (Input.GetTouch (0).phase == TouchPhase.Moved) 
			{
				
				Vector3 loc = lastMousePos
					- Camera.main.ScreenToWorldPoint (Input.GetTouch (0).position);
				
				totalPanningOffset += loc.magnitude;
				
				
				// Drags shorter than 0.1 world units in total leave the camera still; past that,
				// each move shifts the camera by the world offset so the same map point stays
				// under the finger.
				if(totalPanningOffset > 0.1f) 
				{
					isSwipe = true;

					Camera.main.transform.position = Camera.main.transform.position + loc;
                    lastMousePos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				}
				
				
				
				lastMousePos = Camera.main.ScreenToWorldPoint (Input.GetTouch(0).position);
				
				delayForUpdate = 1;
				
			}
		}
        #endregion
        CameraScript.Instance.CheckMargins();
    }
}
