using UnityEngine;
public class SelectedUnitPrefab : MonoBehaviour {
    private static SelectedUnitPrefab instance;

    /// <summary>
    /// Creates a bare host object on first use if no scene copy has registered yet. Awake only
    /// claims the slot when it is still empty, and parks the marker before any selection.
    /// </summary>
    public static SelectedUnitPrefab Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("SelectedUnitPrefab").AddComponent<SelectedUnitPrefab>();
            }

            return instance;
        }
    }

    private WarUnit target;

    // Use this for initialization
    void Awake() {
        if (!instance)
            instance = this;
        // (100,100,100) is the parking spot meaning nothing is selected. Deselect uses the same
        // value.
        transform.position = new Vector3(100, 100, 100);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Moves the marker only. target keeps its previous unit, so GetSelected can still return it.
    /// </summary>
    public void SelectUnit(GameObject obj)
    {
        transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, 0);
    }
    public void SelectUnit(WarUnit obj)
    {
        target = obj;
        transform.position = HexMap.Instance.GetMapPos(obj.row, obj.column);
    }
    public void Deselect()
    {
        target = null;
        transform.position = new Vector3(100, 100, 100);
    }

	private void FixedUpdate () {
	}

    public WarUnit GetSelected()
    {
        return target;
    }
}
