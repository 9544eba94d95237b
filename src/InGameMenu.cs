/*
 * Runs the pause menu: it fills its button labels from TextManager and moves under the CameraGUI
 * object. Pause flips Time.timeScale between 1 and 0 and sets input, menu buttons, supply bar and
 * end-turn button from the new value. The exit actions load the level select scene, showing a
 * loading screen on screens wider than 1024 pixels, or reload the current scene, and then restore
 * timeScale to 1.
 */
using UnityEngine;

public class InGameMenu : MonoBehaviour 
{
	public GameObject igmButtons;
	
	public TextMesh objectives;
    public TextMesh resume;
    public TextMesh surrender;
    public TextMesh saveexit;
    

	private GameObject endTurnButton;
	private GameObject cameraGUI;


	// Use this for initialization
	void Start () {
		// Starts at the horizontal centre of the screen, 20 pixels below its top edge, in world
		// space.
		Vector3 pos = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth/2, 0, 0)).x, Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.pixelHeight - 20, 0)).y, -20);
		transform.position = pos;

		objectives.text = TextManager.GetText("Button.Objectives");
        resume.text = TextManager.GetText("Button.Resume");
        surrender.text = TextManager.GetText("Button.Surrender");
        saveexit.text = TextManager.GetText("Button.SaveExit");

        // The EndTurnButton sibling must be found before the reparenting below, because after it
        // transform.parent is CameraGUI.
        endTurnButton = transform.parent.Find("EndTurnButton").gameObject;
		cameraGUI = GameObject.Find ("CameraGUI");
		transform.parent = cameraGUI.transform;
		transform.localPosition = new Vector3(110f, 0.94f, 20f);
	}
	
	public void Reposition()
	{
		transform.localPosition = new Vector3(0, 0.94f, 20f);

		// The menu sits at y 0.94 in CameraGUI space, or at 1.5 when the GUI camera's orthographic
		// size exceeds 1. The buttons go to minus that size, which is half the camera's visible
		// height.
		if( cameraGUI.GetComponent<Camera>().orthographicSize > 1.0f ) 
		{
			transform.localPosition = new Vector3(0, 1.5f, 20f);
		}
		igmButtons.transform.localPosition = new Vector3(0, -cameraGUI.GetComponent<Camera>().orthographicSize, 5);
	}

	// Update is called once per frame
	void Update ()
	{
	}

    void DisableSupply()
    {
        SupplyDepotBar.Instance.gameObject.SetActive(Time.timeScale == 1.0f);
    }


    // Button actions
    public void Pause(string arg)
	{
		// Takes 1 to 0 and 0 to 1, and the states below are read from the new value, so this
		// assumes timeScale is only ever 0 or 1.
		Time.timeScale = 1.0f - Time.timeScale;
		InputManager.Instance.EnabledInput = (Time.timeScale == 1.0f);
		igmButtons.SetActive( Time.timeScale == 0.0f ); //enables when game is paused

        if (SupplyDepotBar.Instance.isEnabled)
        { //Means that the supply slider is open and it has to be closed
            SupplyDepotBar.Instance.Toggle("FinishToggle");
        }

        SupplyDepotBar.Instance.gameObject.SetActive(Time.timeScale == 1.0f);
        endTurnButton.SetActive(Time.timeScale == 1.0f);
        if(Time.timeScale == 0.0f)
        {
            InputManager.Instance.DeselectAll();
        }
	}

    public void Objectives(string arg)
    {
        ObjectivesManager.Instance.ShowObjectives();
    }

	public void MainMenu(string arg) 
	{
        if (Screen.width > 1024 && GameObject.Find("LoadingScreen") == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("UI/LoadingScreen"));
            go.name = "LoadingScreen";
        }
        Application.LoadLevel(UnityEngine.PlayerPrefs.GetString("Level_Select"));
        // As in Restart: the menu is left from the paused state, and timeScale survives the load.
        Time.timeScale = 1.0f;
    }

    public void SaveExit(string arg)
    {
        // Sets the savedData flag before GameSateData writes the save.
        PlayerPrefs.SetInt("savedData", 1);
        GameSateData.Instance.SaveData();
        if (Screen.width > 1024 && GameObject.Find("LoadingScreen") == null)
        {
            GameObject go = (GameObject)Instantiate(Resources.Load("UI/LoadingScreen"));
            go.name = "LoadingScreen";
        }
        Application.LoadLevel(UnityEngine.PlayerPrefs.GetString("Level_Select"));
        // As in Restart: the menu is left from the paused state, and timeScale survives the load.
        Time.timeScale = 1.0f;
    }

	public void Surrender(string arg) 
	{
	}

	public void Restart(string arg) 
	{
        Application.LoadLevel(Application.loadedLevel);
		Time.timeScale = 1.0f;
	}

	public void Resume(string arg) 
	{
        Time.timeScale = 1.0f;
		InputManager.Instance.EnabledInput = true;
		igmButtons.SetActive(false);
		SupplyDepotBar.Instance.gameObject.SetActive(true);
		endTurnButton.SetActive(Time.timeScale == 1.0f);
	}

	public void Win () 
	{
		// Unpauses and restores input and the bars before the win sequence starts.
		Resume (string.Empty);
		ObjectivesManager.Instance.StartWinning();
	}
}
