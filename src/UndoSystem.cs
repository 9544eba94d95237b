/*
 * Single undo button for the last unit move. Instance creates the button from the "UI/UndoButton"
 * resource on first use. Awake registers it, positions it and wires its release to Undo.
 * RegisterMove stores a unit's movement, fuel and previous cell and shows the button. Undo moves
 * the unit back and calls Reset, which hides the button again.
 */
using UnityEngine;

public class UndoSystem : MonoBehaviour
{
	public static UndoSystem Instance
	{
		get
		{
			if (UndoSystem.instance == null)
			{
				UndoSystem.instance = UnityEngine.Object.Instantiate(Resources.Load("UI/UndoButton") as GameObject, Vector3.zero, Quaternion.identity).GetComponent<UndoSystem>();
			}
			return UndoSystem.instance;
		}
	}

	private void Awake()
	{
		// A duplicate removes only this component, not its GameObject.
		if (UndoSystem.instance != null && UndoSystem.instance != this)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		if (UndoSystem.instance == null)
		{
			UndoSystem.instance = this;
			Camera guiCamera = GameObject.Find("CameraGUI").GetComponent<Camera>();
			// Places the button at an x five pixels past the right screen edge of the GUI camera,
			// and at a y half of the bottom edge's world y.
			base.transform.localPosition = new Vector3(guiCamera.ScreenToWorldPoint(new Vector3(Screen.width + 5, 0f, 0f)).x, guiCamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f)).y / 2f, 10f);
			tk2dUIItem button = base.GetComponent<tk2dUIItem>();
			button.sendMessageTarget = base.gameObject;
			button.SendMessageOnReleaseMethodName = "Undo";
			button.sendMessageArgument = "0";
		}
	}

	public void RegisterMove(WarUnit woToSave, int lastx, int lasty)
	{
		this.wu = woToSave;
		this.movement = woToSave.movementLeft;
		this.lastRow = lastx;
		this.lastColumn = lasty;
		this.fuelLeft = woToSave.fuel;
		this.Enable(true);
	}

	public void Undo(string arg)
	{
		if (this.wu == null)
		{
			return;
		}
		this.wu.movementLeft = this.movement;
		this.wu.fuel = this.fuelLeft;
		// Movement and fuel are restored both before and after MoveTo, so the saved values remain
		// whatever MoveTo changes. The unit is then reselected, and Reset clears the record and
		// hides the button.
		HexMap.Instance.MoveTo(this.lastRow, this.lastColumn, false);
		this.wu.movementLeft = this.movement;
		this.wu.fuel = this.fuelLeft;
		InputManager.Instance.selectedUnit = this.wu;
		this.Reset();
	}

	/// <summary>
	/// The -1 values mark that no move is stored, and Undo does nothing while wu is null.
	/// </summary>
	public void Reset()
	{
		this.wu = null;
		this.lastRow = -1;
		this.lastColumn = -1;
		this.movement = -1;
		this.Enable(false);
	}

	/// <summary>
	/// Disabling both the collider and the graphic makes the button invisible and unclickable.
	/// </summary>
	private void Enable(bool enable)
	{
		base.GetComponent<Collider>().enabled = enable;
		base.transform.Find("ButtonGraphic").gameObject.SetActive(enable);
	}

	private void OnDestroy()
	{
		if (this == UndoSystem.instance)
		{
			UndoSystem.instance = null;
		}
	}

	private static UndoSystem instance;

	private WarUnit wu;

	private int lastRow = -1;

	private int lastColumn = -1;

	private int movement = -1;

	private int fuelLeft = -1;

	private int newRow = -1;

	private int newColumn = -1;
}
