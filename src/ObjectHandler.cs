/*
 * Drives the tooltip on a game object. Start finds the child named "Tooltip", fills it once
 * through UpdateTooltipInfo and hides it. For an object with a WarUnit, UpdateTooltipInfo writes
 * damage, health and range numbers and square bars, and builds "Extra", "Details1" and "Details2"
 * lines by cloning the tooltip's "Title" child. Show(true) starts ActivateTooltip, which reveals
 * the tooltip after a delay and sets the Extra line to the hex defence modifier, using the extra
 * and hexText fields that UpdateTooltipInfo prepared; Show(false) cancels it. Selected and
 * UpdateInfo form a dirty flag, so a newly selected object rebuilds its tooltip on the next
 * UpdateInfo call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectHandler : MonoBehaviour {
    /// <summary>
    /// Start replaces this with a list holding a single Information entry.
    /// </summary>
    public List<TooltipHandler.Info> infos;
    public float delay;
    public bool selected = false;

    public string ObjectName;
    /// <summary>
    /// Child named "Tooltip". UpdateTooltipInfo returns early when it is null, while Update and
    /// Show use it directly.
    /// </summary>
    GameObject tooltip;
    /// <summary>
    /// The cloned "Extra" line and its text mesh, created by UpdateTooltipInfo and rewritten by
    /// ActivateTooltip for the terrain modifier.
    /// </summary>
    Transform extra;
    TextMesh hexText;

    public WarUnit thisUnit;
    /// <summary>
    /// Last visibility requested through Show; ActivateTooltip reads it again after its wait.
    /// </summary>
    bool isShow = false;
    /// <summary>
    /// Set when Selected goes from false to true, and cleared by UpdateInfo.
    /// </summary>
    public bool isDirty = false;

    public string Object_Name {
        get { return ObjectName; }
        set { ObjectName = value; }
    }

    void Start () {
        infos = new List<TooltipHandler.Info>();
        infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.Information, "KIKI"));
        tooltip = transform.Find("Tooltip").gameObject;

        if (tooltip) {
            UpdateTooltipInfo();
            tooltip.SetActive(false);
        }
    }

    /// <summary>
    /// Lays out and fills the tooltip from the object's WarUnit, which is found once through
    /// GetComponent and cached in thisUnit. Objects without a unit are only repositioned, and only
    /// when parented under "Interface".
    /// </summary>
    public void UpdateTooltipInfo() {
        if (tooltip == null) {
            return;
        }

        if (thisUnit == null) {
            thisUnit = gameObject.GetComponent<WarUnit>();
        }

        if (thisUnit == null) {
            if (transform.parent != null && transform.parent.name == "Interface") {
                tooltip.transform.localPosition = new Vector3(0, 0.51f, -5);
                tooltip.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            }
        } else {
            // The positions set here and in the Details2 step are overwritten by the placement at
            // the end of this branch.
            if (transform.parent != null && transform.parent.name != "0") {
                tooltip.transform.localPosition = new Vector3(0, 0.33f, -5);
            }

            // Each stat row is looked up by name, and its "Number" text and its "square0" to
            // "square10" children are found inside it.
            Transform vsArmor = tooltip.transform.Find("0 vsArmor");
            Transform vsInfantry = tooltip.transform.Find("1 vsInfantry");
            Transform vsArtilery = tooltip.transform.Find("2 vsArtilery");
            Transform hp = tooltip.transform.Find("3 HP");
            Transform dRange = tooltip.transform.Find("4 Range");

            vsArmor.Find("Number").GetComponent<TextMesh>().text = Mathf.FloorToInt(thisUnit.DamageTank(1)).ToString();
            vsInfantry.Find("Number").GetComponent<TextMesh>().text = Mathf.FloorToInt(thisUnit.DamageInfantry(1)).ToString();
            vsArtilery.Find("Number").GetComponent<TextMesh>().text = Mathf.FloorToInt(thisUnit.DamageArtilery(1)).ToString();
            hp.Find("Number").GetComponent<TextMesh>().text = Mathf.FloorToInt(thisUnit.Health).ToString();
            dRange.Find("Number").GetComponent<TextMesh>().text = thisUnit.DamageRangeTank.ToString();

            // Each damage bar lights one square per full 30 points. A DamageTank(1) of 95 gives
            // value 3, so squares 0 to 3 are on. Square 0 stays on even at zero damage, and values
            // above 10 light all 11 squares.
            int value = (int)(thisUnit.DamageTank(1) / 30f);

            for (int i = 0; i < 11; i++) {
                vsArmor.Find("square" + i).gameObject.SetActive((i <= value || i == 0));
            }

            value = (int)(thisUnit.DamageInfantry(1) / 30f);
            for (int i = 0; i < 11; i++) {
                vsInfantry.Find("square" + i).gameObject.SetActive((i <= value || i == 0));
            }

            value = (int)(thisUnit.DamageArtilery(1) / 30f);
            for (int i = 0; i < 11; i++) {
                vsArtilery.Find("square" + i).gameObject.SetActive((i <= value || i == 0));
            }

            // Health rounds up per 50 points. A health of 120 gives ceil(2.4) = 3, which lights
            // squares 0 to 3.
            value = Mathf.CeilToInt(thisUnit.Health / 50f);
            for (int i = 0; i < 11; i++) {
                hp.Find("square" + i).gameObject.SetActive((i <= value || i == 0));
            }

            // Range uses a strict less-than, so a range of 3 lights squares 0, 1 and 2. Square 0
            // stays lit at range 0.
            for (int i = 0; i < 11; i++) {
                dRange.Find("square" + i).gameObject.SetActive(i < thisUnit.DamageRangeTank || i == 0);
            }

            // A refresh replaces the lines an earlier call added.
            foreach (Transform line in tooltip.transform)
                if (line.name == "Extra" || line.name == "Details1" || line.name == "Details2") Destroy(line.gameObject);

            // Extra is a copy of Title, moved to the right and switched to sprite 7 with a green
            // "+25%" placeholder. ActivateTooltip later sets its sprite, colour and text, or hides
            // it.
            extra = Transform.Instantiate(tooltip.transform.Find("Title"));
            extra.parent = tooltip.transform;
            extra.name = "Extra";
            extra.localPosition = new Vector3(0.2738286f, tooltip.transform.Find("Title").transform.localPosition.y, -0.015f);
            extra.GetComponent<tk2dSprite>().spriteId = 7;
            extra.GetComponent<tk2dSprite>().scale = new Vector3(1, 1, 1);

            hexText = extra.Find("text").GetComponent<TextMesh>();
            hexText.color = Color.green;
            hexText.text = "+25%";
            hexText.transform.localPosition = new Vector3(-0.1772752f, 0.02495193f, -0.01f);

            // The optional detail lines come from TextManager keys built from the GameObject's
            // name plus "_info1" or "_info2". A line is added only when the lookup returns text.
            if (TextManager.GetText(name + "_info1").Length > 0) {
                Transform newExtra = Transform.Instantiate(tooltip.transform.Find("Title"));
                newExtra.name = "Details1";
                newExtra.parent = tooltip.transform;
                newExtra.localPosition = new Vector3(0, -0.158f, 0);

                TextMesh text = newExtra.Find("text").GetComponent<TextMesh>();
                text.characterSize = 0.025f;
                text.color = new Color32(255,218,9,255);
                text.text = TextManager.GetText(name + "_info1");
            }

            if (TextManager.GetText(name + "_info2").Length > 0) {
                tooltip.transform.localPosition = new Vector3(0, 0.39f, -3);

                Transform newExtra = Transform.Instantiate(tooltip.transform.Find("Title"));
                newExtra.parent = tooltip.transform;
                newExtra.name = "Details2";
                newExtra.localPosition = new Vector3(0, -0.2152f, 0);

                TextMesh text = newExtra.Find("text").GetComponent<TextMesh>();
                text.characterSize = 0.025f;
                text.color = new Color32(255,218,9,255);
                text.text = TextManager.GetText(name + "_info2");
            }

            // Every unit tooltip ends at this base position and scale; Update then rescales it
            // while it is visible.
            tooltip.transform.localPosition = new Vector3(0, 0.51f, -5);
            tooltip.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        }
    }

    /// <summary>
    /// While the tooltip is visible and the object is not on layer 11, its scale and height follow
    /// the camera zoom, capped at zoom 2. A zoomIn of 1.5 gives scale 2.1 and height 0.765; any
    /// zoom from 2 up gives 2.8 and 1.02.
    /// </summary>
    void Update() {
        if (tooltip.activeSelf && gameObject.layer != 11) {
            if (CameraScript.Instance.zoomIn < 2) {
                tooltip.transform.localScale = new Vector3(1.4f * CameraScript.Instance.zoomIn, 1.4f * CameraScript.Instance.zoomIn, 1.4f * CameraScript.Instance.zoomIn);
                tooltip.transform.localPosition = new Vector3(0, (0.51f * CameraScript.Instance.zoomIn), -6);
            } else if (CameraScript.Instance.zoomIn >= 2) {
                tooltip.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);
                tooltip.transform.localPosition = new Vector3(0, 1.02f, -6);
            }
        }
    }

    /// <summary>
    /// Units wait 0.65 s and other objects 0.1 s. isShow is checked again after the wait, and a
    /// Show(false) in that time stops the wait, so the tooltip stays hidden.
    /// </summary>
    IEnumerator ActivateTooltip() {
        if (this.gameObject.GetComponent<WarUnit>() == null) {
            yield return new WaitForSeconds(0.1f);
        } else {
            yield return new WaitForSeconds(0.65f);
        }

        if (isShow) {
            tooltip.SetActive(true);

            // thisUnit is set only by UpdateTooltipInfo, so objects without a unit just show the
            // tooltip with no modifier line.
            if (thisUnit) {
                // Forest is tested before the numeric bonus and starts from a fixed 50 with no
                // plus sign. Entrenched and unflanked gives "75%"; entrenched and flanked gives
                // "25%".
                if (HexMap.Instance.IsForestHex(thisUnit.row, thisUnit.column)) {
                    extra.gameObject.SetActive(true);
                    extra.GetComponent<tk2dSprite>().spriteId = 7;
                    hexText.color = Color.green;
                    hexText.text = ((50 + (thisUnit.IsEntrenched ? 25 : 0) + (thisUnit.flanked ? -50 : 0))) + "%";
                } else if (HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) > 1) {
                    extra.gameObject.SetActive(true);
                    extra.GetComponent<tk2dSprite>().spriteId = 8;
                    hexText.color = Color.green;
                    // A defence bonus of 1.5 on an entrenched unit gives 50 + 25, shown as "+75%";
                    // flanking can take the total below zero, which carries its own sign.
                    float total = (HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) - 1) * 100 + (thisUnit.IsEntrenched ? 25 : 0) + (thisUnit.flanked ? -50 : 0);
                    hexText.text = (total >= 0 ? "+" : "") + total + "%";
                } else if (HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) < 1) {
                    extra.gameObject.SetActive(true);
                    extra.GetComponent<tk2dSprite>().spriteId = 9;
                    hexText.color = Color.red;
                    hexText.text = (((HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) - 1) * 100 + (thisUnit.IsEntrenched ? 25 : 0) + (thisUnit.flanked ? -50 : 0)) + "%");
                } else if (thisUnit.IsEntrenched) {
                    extra.gameObject.SetActive(true);
                    extra.GetComponent<tk2dSprite>().spriteId = 8;
                    hexText.color = Color.green;
                    float total = (HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) - 1) * 100 + (thisUnit.IsEntrenched ? 25 : 0) + (thisUnit.flanked ? -50 : 0);
                    hexText.text = (total >= 0 ? "+" : "") + total + "%";
                } else if (thisUnit.flanked) {
                    extra.gameObject.SetActive(true);
                    extra.GetComponent<tk2dSprite>().spriteId = 9;
                    hexText.color = Color.red;
                    hexText.text = (((HexMap.Instance.GetDefenseBonusAtHex(thisUnit.row, thisUnit.column) - 1) * 100 + (thisUnit.IsEntrenched ? 25 : 0) + (thisUnit.flanked ? -50 : 0)) + "%");
                } else {
                    // A neutral hex with a unit that is neither entrenched nor flanked gets no
                    // modifier line.
                    extra.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Repeated calls with the same value return at once, so calling Show(true) every frame starts
    /// one coroutine, not one per frame. Hiding stops every coroutine on this component, which also
    /// cancels a pending ActivateTooltip.
    /// </summary>
    public void Show(bool show) {
        if (isShow == show)
            return;

        isShow = show;
        if (isShow) {
            StartCoroutine(ActivateTooltip());
        } else {
            StopAllCoroutines();
            tooltip.SetActive(false);
        }
    }


    /// <summary>
    /// SendMessage reaches every component on this GameObject that has an UpdateTooltipInfo method,
    /// this one included. The flag is cleared whether or not it was set.
    /// </summary>
    public void UpdateInfo() {
        if (isDirty) {
            gameObject.SendMessage("UpdateTooltipInfo");
        }
        isDirty = false;
    }

    /// <summary>
    /// Notifies components through UpdateTooltipInfoLostFocus and drops the selection through the
    /// field, so isDirty is left untouched.
    /// </summary>
    public void LostFocus() {
        if (gameObject != null) {
            gameObject.SendMessage("UpdateTooltipInfoLostFocus");
        }
        selected = false;
    }

    /// <summary>
    /// Only a change from false to true marks the tooltip dirty; setting an already selected object
    /// to true again does not.
    /// </summary>
    public bool Selected {
        get { return selected; }
        set {
            if (selected == false && value == true) {
                isDirty = true;
            }
            selected = value;
        }
    }
}
