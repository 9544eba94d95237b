/*
 * Runs a supply depot's purchase menu: clicking the depot selects it and shows one child button
 * per reinforcement, choosing a button highlights supply hexes on the HexMap, and Deploy charges
 * the human player and improves the given unit. DeClick hides the buttons and clears the choice,
 * and the buttons are laid out each frame in a row at a screen corner.
 */
using UnityEngine;

public class SupplyDepot : MonoBehaviour {

	public bool isOccupied;
	public WarUnit.Nation occupyingNation;
	public WarUnit[] reinforcements;
	public int[] reinforcementsCosts;

	tk2dUIItem[] children;
	public float incomeOnCapture;

	[HideInInspector]
	public int owningHexX;
	[HideInInspector]
	public int owningHexY;

	HexMap theMap;

	int selectedItem = -1;

	// Use this for initialization
	void Start () {
		theMap = GameObject.Find ("HexMap").GetComponent<HexMap> ();

		children = transform.GetComponentsInChildren<tk2dUIItem> ();

		for (int i = 0; i < children.Length; ++i) {
			children [i].gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 topLeft = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		Vector3 pointForOnscreenObject = new Vector3 (topLeft.x, topLeft.y, -10);

		for (int i = 0; i < children.Length; ++i) {
			// Screen point (0,0) is the bottom-left corner; button i sits at its extents plus 2*i
			// half-widths, e.g. half-width 0.5 gives centres at 0.5, 1.5 and 2.5, so equal-sized
			// buttons sit edge to edge.
			children [i].transform.position = pointForOnscreenObject + children[i].GetComponent<Collider>().bounds.extents + 2*i*(new Vector3(children[i].GetComponent<Collider>().bounds.extents.x, 0, 0));

		}
	}

	public void OnClick(){

		Debug.Log ("OnClick " + name);
		SelectedUnitPrefab.Instance.SelectUnit (gameObject);

		for (int i = 0; i < children.Length; ++i) {
			children [i].gameObject.SetActive (true);
		}

		Vector3 topLeft = Camera.main.ScreenToWorldPoint (new Vector3 (0, 0, 0));
		Vector3 pointForOnscreenObject = new Vector3 (topLeft.x, topLeft.y, -10);


		for (int i = 0; i < children.Length; ++i) {
			children [i].transform.position = pointForOnscreenObject + children[i].GetComponent<Collider>().bounds.extents + 2*i*(new Vector3(children[i].GetComponent<Collider>().bounds.extents.x, 0, 0));
			tk2dSprite sprite = children [i].transform.Find ("ButtonGraphic").GetComponent<tk2dSprite> ();
			// Uses the icon sprite from each reinforcement's own collection, so reinforcements
			// needs at least as many entries as there are child buttons.
			sprite.SetSprite (reinforcements [i].GetComponent<tk2dSprite> ().Collection, reinforcements [i].GetComponent<tk2dSprite> ().Collection.GetSpriteIdByName ("icon"));
		}
	}

    public void DeClick() {
        for (int i = 0; i < children.Length; ++i) {
			children [i].gameObject.SetActive (false);
		}
		theMap.HighLightSupplyHexes (false, selectedItem);
		selectedItem = -1;
		SelectedUnitPrefab.Instance.Deselect ();
	}

	public void Clicked(int i) {

		Debug.Log ("Deploying Item " + i);
		selectedItem = i;
		theMap.HighLightSupplyHexes (true, selectedItem);
	}

	public bool Deploy(WarUnit wu) {

		Debug.Log ("Deploying item: " + selectedItem);
		if (selectedItem != -1 && wu != null) {
			// E.g. cash 100 and cost 30 leave 70 and return true; cost 120 returns false with cash
			// unchanged. selectedItem is not reset, so another call charges again.
			if (reinforcementsCosts [selectedItem] <= HumanPlayer.Instance.cash) {
				HumanPlayer.Instance.cash -= reinforcementsCosts [selectedItem];
				if (HumanPlayer.Instance.cash < 0) {
					HumanPlayer.Instance.cash = 0;
				}
	

				// Items 0, 1 and 2 add one ammo, fuel or unitSize; any other index only takes the
				// cost.
				if (selectedItem == 0) {
					wu.ammo++;
				}
				if (selectedItem == 1) {
					wu.fuel++;
				}
				if (selectedItem == 2) {
					wu.unitSize++;
				}
				return true;

			} else {
				return false;
			}

		}
		return false;
	}

	public void Conquered(Player playah) {
	}


}
