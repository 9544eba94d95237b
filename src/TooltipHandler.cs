/*
 * Tracks which object shows its tooltip under a touch. Each frame with a touch down, it raycasts
 * from the mouse position, and when an ObjectHandler is hit it hides the previous one and calls
 * Show(true) on the new one. When nothing is hit, the current object gets Show(false) and is then
 * forgotten.
 */
using UnityEngine;

public class TooltipHandler : MonoBehaviour {
    static TooltipHandler instance;
    public Texture2D iconBase;
    public Texture2D tooltipBGTexture;
    public Font tooltipFont;
    GUIStyle tooltip_bubbleStyle = new GUIStyle();
    GUIStyle stat_style = new GUIStyle();
    GUIStyle info_style = new GUIStyle();
    GUIStyle small_style = new GUIStyle();
    GUIStyle current_style = new GUIStyle();

    /// <summary>
    /// Returns the registered instance, adding one to the main camera if none exists.
    /// </summary>
    public static TooltipHandler Instance {
        get {
            if (instance == null) {
                instance = Camera.main.gameObject.AddComponent<TooltipHandler>();
            }
            return instance;
        }
    }

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        // Clears the static field only if it still points here, so a newer instance stays
        // registered.
        if (instance == this) {
            instance = null;
        }
    }

    public Color[] colors;
    private bool showTooltip;
    private ObjectHandler objInfo;
    private ObjectHandler objInfoLast;
    private Rect cachedRect;
    private float delay;
    private float startTime;
    private ObjectHandler currentItem;
    public bool isGui;

    public enum Styles {
        Title,
        Stats,
        Information,
        SmallInfo
    }

    /// <summary>
    /// Pairs a display style with its text; ObjectHandler keeps a list of these.
    /// </summary>
    public class Info {
        public Styles style;
        public string text;

        public Info(Styles st, string txt) {
            style = st;
            text = txt;
        }
    }

    public int[] tooltipFontSizes = new int[3];

    void Start() {

    }

    void Update() {
        RaycastHit hit;
        Ray ray = GetComponent<Camera>().ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
        bool show = false;
        LayerMask mask;

        // 2048 is the bit for layer 11 alone and 2047 covers layers 0 to 10, so GUI mode and world
        // mode hit separate layers, within 100 units.
        if (isGui) {
            mask = 2048;
        } else {
            mask = 2047;
        }

        if (Input.touchCount > 0 && Physics.Raycast(ray, out hit, 100, mask) && hit.collider.GetComponent<ObjectHandler>()) {
            if (currentItem != null && currentItem != hit.collider.GetComponent<ObjectHandler>()) {
                currentItem.Show(false);
            }
            currentItem = hit.collider.GetComponent<ObjectHandler>();
            show = true;
        }

        // This runs every frame, but Show ignores repeated values, so only a change in state takes
        // effect.
        if (currentItem) {
            currentItem.Show(show);
        }

        if (!show) {
            currentItem = null;
        }
    }

    private void GetInfo() {
         objInfo.UpdateInfo();
     }
}
