/*
 * Scrolls the credits upward each physics step, faster while one finger touches the screen, then
 * loads the main menu; an EndGame flag of 1 also shows movie0.
 */
using UnityEngine;

public class CreditsScroll : MonoBehaviour 
{
	float yindex;
	public float speed = 1;
	// Use this for initialization
	void Start () 
	{
		if(PlayerPrefs.GetInt("EndGame") == 1)
			movie0.SetActive(true);
	}
	
	void FixedUpdate()
	{
		yindex += 1 * speed/1000;
		transform.position = new Vector3(0,yindex,0);
	}
	// Update is called once per frame
	void Update () 
	{
		if(Input.touchCount == 1)
		{
			yindex += 1 * speed/100;
		}

		if(yindex > 11.8f)
		{
			PlayerPrefs.SetInt("EndGame", 0);
			// Moves yindex far below the threshold so later frames do not request the load again
			// before the scene changes.
			yindex = -100;
			Application.LoadLevel("main_menu");
		}
	}

	public GameObject movie0;
}
