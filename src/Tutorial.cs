/*
 * Runs a scripted in-game tutorial as a chain of coroutines steered by a state field. Update
 * starts UnRollFrame once input becomes enabled. UnRollFrame grows the speech frame, then
 * StartText types the greeting and sets GreetingOver. A mouse release in that state starts
 * TutorialScript. TutorialScript shows each text through ShowText and polls the game every 0.3
 * seconds until the player finishes each step, moving the arrow and deactivating restriction
 * objects as it goes. Update and LateUpdate read currentState to speed up the text, detect a
 * supply drop, and keep the arrow on the supply bar or one of its items.
 */
using System.Collections;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Steps of the tutorial. Update and LateUpdate read these values, and TutorialScript changes
	/// them as the player advances.
	/// </summary>
	public enum TutorialStates
	{
		Start,
		GreetingOver,
		SelectTank,
		MoveTank,
		ConquerCity,
		ClickBar,
		SelectSupply,
		DeploySupply,
		SupplyDeployed
	}


	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this object, so a newer
	/// instance is not unset.
	/// </summary>
	private static Tutorial _instance;

	public GameObject arrow;

	/// <summary>
	/// Added to every target position so the arrow sits slightly above and in front of what it
	/// points at.
	/// </summary>
	public Vector3 arrowOffset = new Vector3(0, 0.078f, -0.5f);

	private GameObject supplyBar;

	private float frameWidth;

	private float frameHeight;

	/// <summary>
	/// Divides the 0.05-second delay per character in ShowText, so 1 gives 0.05 s and 2 gives 0.025
	/// s. Any value of 100 or more removes the delay entirely.
	/// </summary>
	public float textWritingSpeed = 1f;

	public WarUnit tiger;

	public WarUnit enemy;

	public WarUnit reinforcements1;

	public WarUnit reinforcements2;

	public WarUnit reinforcements3;

	public WarUnit myArtillery;

	public WarUnit enemyArtillery;

	public WarUnit attackableByPlane;

	public City cityToConquer;

	/// <summary>
	/// Captured in Awake so that each ShowText call starts again at the configured speed after a
	/// click has raised it to 100.
	/// </summary>
	private float initialTextWritingSpeed;

	/// <summary>
	/// Scene objects that TutorialScript deactivates one by one as steps are completed.
	/// </summary>
	public GameObject restriction0;

	public GameObject restriction1;

	public GameObject restriction2;

	public GameObject restriction3;

	public GameObject restriction4;

	/// <summary>
	/// Maximum line width, in world units, passed to formatText and compared with the rendered
	/// bounds of the text.
	/// </summary>
	public float bubbleWidth = 1.9f;

	private string[] tutTexts;

	private Tutorial.TutorialStates currentState;

	private TextMesh text;

	private tk2dSlicedSprite frame;

	private tk2dSprite general;

	/// <summary>
	/// Supply bar item the arrow follows during SelectSupply. It is assigned right after each
	/// switch to that state, before LateUpdate reads it.
	/// </summary>
	private Transform dynamicPointedObject;

	/// <summary>
	/// Makes Update start UnRollFrame only once, on the first frame that input is enabled.
	/// </summary>
	private bool loaded;

	public static Tutorial Instance
	{
		get
		{
			return Tutorial._instance;
		}
	}

	private void Awake()
	{
		this.initialTextWritingSpeed = this.textWritingSpeed;
		Tutorial._instance = this;
	}

	private void OnDestroy()
	{
		if (Tutorial._instance == this)
		{
			Tutorial._instance = null;
		}
	}

	/// <summary>
	/// Places the frame at the top of the screen through the parent camera. The screen y is
	/// Screen.height − 60, which is half the 120-pixel frame height. At a screen width of 1024 it
	/// uses Screen.height − 162 instead, which is 1.35 × 120. The frame and the portrait stay
	/// hidden until UnRollFrame.
	/// </summary>
	private void Start()
	{
		this.currentState = Tutorial.TutorialStates.Start;
		this.frameWidth = 660f;
		this.frameHeight = 120f;
		this.frame = base.transform.Find("Frame").GetComponent<tk2dSlicedSprite>();
		this.frame.anchor = tk2dBaseSprite.Anchor.UpperLeft;
		this.text = this.frame.transform.Find("Text").GetComponent<TextMesh>();
		this.text.text = string.Empty;
		this.general = this.frame.transform.Find("General").GetComponent<tk2dSprite>();
		this.supplyBar = SupplyDepotBar.Instance.gameObject;
		this.frame.transform.position = new Vector3(this.frame.transform.position.x, base.transform.parent.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0f, Screen.height - this.frameHeight / 2f, 0f)).y, 20f);
		if (Screen.width == 1024)
		{
			this.frame.transform.position = new Vector3(this.frame.transform.position.x, base.transform.parent.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0f, Screen.height - 1.35f * this.frameHeight, 0f)).y, 20f);
		}
		this.general.gameObject.SetActive(false);
		this.frame.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the supply bar while the tutorial talks. After 0.5 s it widens the frame by 30 every
	/// 0.01 s: 40, 70, … 640, 670. The loop stops at 670, which is then snapped back to 660. After
	/// that it shows the portrait and starts the greeting.
	/// </summary>
	private IEnumerator UnRollFrame()
	{
		this.frame.gameObject.SetActive(true);
		SupplyDepotBar.Instance.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		int currentWidth = 40;
		while (currentWidth < this.frameWidth)
		{
			yield return new WaitForSeconds(0.01f);
			currentWidth += 30;
			this.frame.dimensions = new Vector2(currentWidth, this.frameHeight);
		}
		this.frame.dimensions = new Vector2(this.frameWidth, this.frameHeight);
		this.general.gameObject.SetActive(true);
		base.StartCoroutine(this.StartText());
		yield break;
	}

	private IEnumerator StartText()
	{
		yield return base.StartCoroutine(this.ShowText(0, false));
		this.currentState = Tutorial.TutorialStates.GreetingOver;
		yield break;
	}

	/// <summary>
	/// Greedy word wrap. Each word is added to the current line, and the line is written into
	/// textObj so its renderer bounds can be measured. When the width exceeds desiredWithOfMesh,
	/// the word starts a new line in the result. A single word wider than the limit still gets its
	/// own line, and every word keeps a trailing space. The text of textObj is left holding the
	/// last measured line, so callers must assign the result afterwards.
	/// </summary>
	private string formatText(string textToFormat, TextMesh textObj, float desiredWithOfMesh)
	{
		string[] words = textToFormat.Split(' ');
		string wrapped = string.Empty;
		string line = string.Empty;
		for (int i = 0; i < words.Length; i++)
		{
			line = line + words[i] + " ";
			textObj.text = line;
			float x = textObj.GetComponent<Renderer>().bounds.size.x;
			if (x > desiredWithOfMesh)
			{
				line = words[i] + " ";
				wrapped = wrapped + "\n" + words[i] + " ";
			}
			else
			{
				wrapped = wrapped + words[i] + " ";
			}
		}
		return wrapped;
	}

	/// <summary>
	/// Types the text for key "Tutorial." + number, so 2 reads "Tutorial.2". It shows substrings of
	/// length 0 up to the full length inclusive, re-wrapping each one. With a speed of 100 or more
	/// the loop has no yield, so the rest appears within the same frame.
	/// </summary>
	private IEnumerator ShowText(int number, bool wait = true)
	{
		this.textWritingSpeed = this.initialTextWritingSpeed;
		string aux = TextManager.GetText("Tutorial." + number);
		int index = 0;
		while (index <= aux.Length)
		{
			this.text.text = this.formatText(aux.Substring(0, index), this.text, this.bubbleWidth);
			index++;
			if (this.textWritingSpeed < 100f)
			{
				yield return new WaitForSeconds(0.05f / this.textWritingSpeed);
			}
		}
		if (wait)
		{
			yield return new WaitForSeconds(0.5f);
		}
		yield break;
	}

	/// <summary>
	/// A mouse release always speeds up the current text. It also advances the greeting, and during
	/// DeploySupply it checks whether the click hit a highlighted hexagon within 100 units.
	/// </summary>
	private void Update()
	{
		if (InputManager.Instance.IsInputEnabled && !this.loaded)
		{
			this.loaded = true;
			base.StartCoroutine(this.UnRollFrame());
		}
		if (Input.GetMouseButtonUp(0))
		{
			this.textWritingSpeed = 100f;
			if (this.currentState == Tutorial.TutorialStates.GreetingOver)
			{
				this.currentState = Tutorial.TutorialStates.SelectTank;
				this.SetArrow(this.tiger.transform.position, true);
				base.StartCoroutine(this.TutorialScript());
			}
			if (this.currentState == Tutorial.TutorialStates.DeploySupply)
			{
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (Physics.Raycast(ray, out hit, 100f) && hit.collider.GetComponent<Hexagon1>() != null && hit.collider.GetComponent<Hexagon1>().isHighLighted)
				{
					// Leaving DeploySupply is what ends the polling loop in TutorialScript that
					// waits for this state to change.
					this.currentState = Tutorial.TutorialStates.SupplyDeployed;
				}
			}
		}
	}

	/// <summary>
	/// Runs after Update and the coroutines, so the arrow ends each frame on the supply bar or on
	/// the chosen bar item, even if those move.
	/// </summary>
	private void LateUpdate()
	{
		if (this.currentState == Tutorial.TutorialStates.ClickBar)
		{
			this.arrow.transform.position = this.supplyBar.transform.position + this.arrowOffset;
		}
		if (this.currentState == Tutorial.TutorialStates.SelectSupply)
		{
			this.arrow.transform.position = this.dynamicPointedObject.position + this.arrowOffset;
		}
	}

	/// <summary>
	/// Shows the arrow at pos plus the offset and, if focus is set, asks the camera to focus on the
	/// arrow's position.
	/// </summary>
	private void SetArrow(Vector3 pos, bool focus = true)
	{
		this.arrow.SetActive(true);
		this.arrow.transform.position = pos + this.arrowOffset;
		if (focus)
		{
			CameraScript.Instance.FocusOn(this.arrow.transform.position, true);
		}
	}

	/// <summary>
	/// Each wait loop polls every 0.3 seconds. Destroyed Unity objects compare equal to null, so
	/// loops such as the one on enemy end when that unit is destroyed.
	/// </summary>
	private IEnumerator TutorialScript()
	{
		yield return this.StartCoroutine(this.ShowText(1, false));
		// Waits until the tiger is the selected unit and, when it has a Tooltip child, until that
		// tooltip is active.
		while (HexMap.Instance.selectedUnit != this.tiger || (this.tiger.transform.Find("Tooltip") != null && !this.tiger.transform.Find("Tooltip").gameObject.activeSelf))
		{
			yield return new WaitForSeconds(0.3f);
		}
		yield return this.StartCoroutine(this.ShowText(101, false));
		yield return new WaitForSeconds(2f);
		this.currentState = Tutorial.TutorialStates.MoveTank;
		this.restriction0.SetActive(false);
		this.SetArrow(HexMap.Instance.GetMapPos(11, 10), true);
		yield return this.StartCoroutine(this.ShowText(2, true));
		while (this.enemy != null)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.arrow.SetActive(true);
		// Places the arrow 50 pixels from the right edge and 32 pixels above the bottom of the
		// main camera, and parents it to the end-turn button.
		this.arrow.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth - 50, 0f, 0f)).x, Camera.main.ScreenToWorldPoint(new Vector3(0f, 32f, 0f)).y, -20f) + this.arrowOffset;
		this.arrow.transform.parent = GameObject.Find("EndTurnButton").transform;
		yield return this.StartCoroutine(this.ShowText(6, true));
		// Repeats the placement each poll until the tiger has movement again, which happens after
		// the turn has ended.
		while (this.tiger.movementLeft <= 0)
		{
			this.arrow.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth - 50, 0f, 0f)).x, Camera.main.ScreenToWorldPoint(new Vector3(0f, 32f, 0f)).y, -20f) + this.arrowOffset;
			yield return new WaitForSeconds(0.3f);
		}
		this.arrow.transform.parent = null;
		this.arrow.SetActive(true);
		this.SetArrow(this.cityToConquer.transform.position, true);
		yield return this.StartCoroutine(this.ShowText(7, true));
		this.restriction2.SetActive(false);
		// Continues only once the city's occupying nation matches the human player's nation.
		while (this.cityToConquer.occupyingNation != HumanPlayer.Instance.nation)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.restriction1.SetActive(false);
		this.restriction2.SetActive(false);
		this.restriction3.SetActive(false);
		this.arrow.SetActive(false);
		yield return this.StartCoroutine(this.ShowText(8, true));
		yield return new WaitForSeconds(1.5f);
		SupplyDepotBar.Instance.gameObject.SetActive(true);
		InputManager.Instance.DeselectAll();
		SupplyDepotBar.Instance.DoSweep();
		yield return this.StartCoroutine(this.ShowText(0x321, true));
		yield return new WaitForSeconds(1f);
		while (this.reinforcements1 != null)
		{
			yield return new WaitForSeconds(0.3f);
		}
		yield return this.StartCoroutine(this.ShowText(0x322, true));
		yield return new WaitForSeconds(1f);
		// Selects the tiger and enables ability 1. The ability icon is then scaled to 2×, moved to
		// the CameraGUI position pushed 50 units along z, scaled back to 1×, and returned to its
		// local position. Each tween takes 1 second.
		this.tiger.SelectUnit(true);
		this.tiger.interfaceUnit.SetAbility(1, true);
		Vector3 savedPos = this.tiger.transform.Find("Interface").Find("Ability1").position;
		Hashtable ht = new Hashtable();
		ht.Add("scale", new Vector3(2f, 2f, 2f));
		ht.Add("time", 1);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.tiger.transform.Find("Interface").Find("Ability1").gameObject, ht);
		yield return new WaitForSeconds(0.1f);
		ht = new Hashtable();
		GameObject cameraGUI = GameObject.Find("CameraGUI");
		ht.Add("position", cameraGUI.transform.position + new Vector3(0f, 0f, 50f));
		ht.Add("time", 1);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.tiger.transform.Find("Interface").Find("Ability1").gameObject, ht);
		yield return new WaitForSeconds(2f);
		ht = new Hashtable();
		ht.Add("scale", new Vector3(1f, 1f, 1f));
		ht.Add("time", 1);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(this.tiger.transform.Find("Interface").Find("Ability1").gameObject, ht);
		yield return new WaitForSeconds(0.1f);
		ht = new Hashtable();
		ht.Add("position", new Vector3(0.122f, 0.1718f, 0.05f));
		ht.Add("time", 1);
		ht.Add("islocal", true);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveTo(this.tiger.transform.Find("Interface").Find("Ability1").gameObject, ht);
		yield return new WaitForSeconds(3.3f);
		while (this.reinforcements2 != null)
		{
			yield return new WaitForSeconds(0.3f);
		}
		yield return this.StartCoroutine(this.ShowText(0x323, true));
		yield return new WaitForSeconds(3f);
		// Moves the frame, text and portrait to (100, 100, 100). The following steps run only
		// after the 10000-second wait finishes.
		this.frame.transform.position = new Vector3(100f, 100f, 100f);
		this.text.transform.position = new Vector3(100f, 100f, 100f);
		this.general.transform.position = new Vector3(100f, 100f, 100f);
		yield return new WaitForSeconds(10000f);
		yield return this.StartCoroutine(this.ShowText(9, true));
		this.arrow.SetActive(true);
		this.arrow.transform.position = this.supplyBar.transform.position + this.arrowOffset;
		this.currentState = Tutorial.TutorialStates.ClickBar;
		// Waits for the supply bar to be enabled, then points the arrow at item "1" until that
		// item is selected.
		while (!SupplyDepotBar.Instance.isEnabled)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.SelectSupply;
		this.dynamicPointedObject = this.supplyBar.transform.Find("bkg").Find("1");
		yield return this.StartCoroutine(this.ShowText(10, true));
		while (SupplyDepotBar.Instance.selectedItem != 1)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.DeploySupply;
		this.SetArrow(HexMap.Instance.GetMapPos(12, 13), true);
		this.restriction3.SetActive(false);
		yield return this.StartCoroutine(this.ShowText(11, true));
		while (this.currentState == Tutorial.TutorialStates.DeploySupply)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.arrow.SetActive(false);
		yield return this.StartCoroutine(this.ShowText(12, true));
		while (!ObjectivesManager.Instance.objectives[0].achieved)
		{
			yield return new WaitForSeconds(0.3f);
		}
		// Empties the artillery's ammo and fuel. The loop below then waits until the unit at map
		// position (9, 15) has both above zero again.
		this.myArtillery.ammo = 0;
		this.myArtillery.fuel = 0;
		this.arrow.SetActive(true);
		this.SetArrow(HexMap.Instance.GetMapPos(9, 15), true);
		yield return this.StartCoroutine(this.ShowText(13, true));
		this.currentState = Tutorial.TutorialStates.ClickBar;
		while (!SupplyDepotBar.Instance.isEnabled)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.SelectSupply;
		this.dynamicPointedObject = this.supplyBar.transform.Find("bkg").Find("0");
		while (SupplyDepotBar.Instance.selectedItem != 0)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.arrow.transform.position = HexMap.Instance.GetMapPos(9, 15) + this.arrowOffset;
		this.arrow.SetActive(false);
		while (HexMap.Instance.GetWarUnitAtPos(9, 15).ammo <= 0 || HexMap.Instance.GetWarUnitAtPos(9, 15).fuel <= 0)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.SupplyDeployed;
		this.SetArrow(this.enemyArtillery.transform.position, true);
		yield return this.StartCoroutine(this.ShowText(14, true));
		while (this.enemyArtillery != null)
		{
			yield return new WaitForSeconds(0.3f);
		}
		// Guides the player to select supply item 2 and waits until attackableByPlane is
		// destroyed, then hides the arrow and shows the final text.
		this.SetArrow(this.attackableByPlane.transform.position, true);
		yield return this.StartCoroutine(this.ShowText(15, true));
		this.arrow.SetActive(true);
		this.arrow.transform.position = this.supplyBar.transform.position + this.arrowOffset;
		this.currentState = Tutorial.TutorialStates.ClickBar;
		while (!SupplyDepotBar.Instance.isEnabled)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.SelectSupply;
		this.dynamicPointedObject = this.supplyBar.transform.Find("bkg").Find("2");
		while (SupplyDepotBar.Instance.selectedItem != 2)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.arrow.transform.position = this.attackableByPlane.transform.position + this.arrowOffset;
		yield return this.StartCoroutine(this.ShowText(16, true));
		while (this.attackableByPlane != null)
		{
			yield return new WaitForSeconds(0.3f);
		}
		this.currentState = Tutorial.TutorialStates.SupplyDeployed;
		this.arrow.SetActive(false);
		yield return this.StartCoroutine(this.ShowText(17, true));
		yield break;
	}

	/// <summary>
	/// Returns true for every call.
	/// </summary>
	public bool ValidateClick()
	{
		return true;
	}
}
