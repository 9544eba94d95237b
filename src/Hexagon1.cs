/*
 * A Unity component for one map hex that holds its terrain, optional city, station and depot, and
 * per-nation counts of nearby units. On Awake it turns its object name into a tile number, asks
 * the HexMap for matrix coordinates, hands those to any attached structure and sets the defense
 * bonus. Other code subscribes to the three fire events; CheckAmbushFire raises the one that
 * matches the target's unit type. In the editor, gizmos show ownership icons and terrain colors,
 * and IsUnderFog raycasts from the hex.
 */
using System.Collections.Generic;
using UnityEngine;

public class Hexagon1 : MonoBehaviour
{
  /// <summary>
  /// Handlers receive the target unit passed into CheckAmbushFire.
  /// </summary>
  public delegate void RegisterWatch(WarUnit g);

  public event RegisterWatch FireOnArtilery;
  public event RegisterWatch FireOnTank;
  public event RegisterWatch FireOnInfantry;

  public HexMap.HexType hexType;
  public City city;
  public RailStation station;
  public SupplyDepot depot;
  public bool isParatroop;
  /// <summary>
  /// Percent, where 100 means no modifier; Awake sets 150 for forest and 200 for a city.
  /// </summary>
  public int defenseBonus = 100;

  public bool isHighLighted;
  public bool isAttackHighlighted;
  public bool isAttackHighlightedForEnemies;
  [HideInInspector]
  public int oldSpriteToChangeBackTo;
  [HideInInspector]
  public tk2dSprite sprite;
  public GameObject barbedWire;
  [HideInInspector]
  public bool isBarbedWire;
  public bool isBridge;
  public WarUnit bridgeLink;

  private HexMap theMap;
  private Vector2 aux1;
  private bool isUnderFog;
  public int russiansNearHex;
  public int germansNearHex;

  [HideInInspector]
  public Material matMoveBorder;

  void Awake()
  {
    if (hexType == HexMap.HexType.Forest)
    {
      defenseBonus = 150;
    }
    guiStyle = new GUIStyle();
    sprite = this.gameObject.GetComponent<tk2dSprite>();
    theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
    int tileNumber;
    // Drops the first seven characters of the object name and parses the rest as the tile number;
    // a failed parse leaves 0, and a name shorter than seven characters makes Remove throw.
    int.TryParse(this.name.Remove(0, 7), out tileNumber);
    aux1 = theMap.NumberOnMatrix(tileNumber);

    if (station != null)
    {
      station.owningHexX = (int)aux1.x;
      station.owningHexY = (int)aux1.y;
    }

    if (depot != null)
    {
      depot.owningHexX = (int)aux1.x;
      depot.owningHexY = (int)aux1.y;
    }
    if (city != null)
    {
      city.owningHex = this;
      city.owningHexX = (int)aux1.x;
      city.owningHexY = (int)aux1.y;
      // Applied after the forest check, so a forest city ends at 200, not 150.
      defenseBonus = 200;
    }
    if (barbedWire != null)
    {
      isBarbedWire = true;
    }
  }

  /// <summary>
  /// The count is added as given, so a caller passes a negative value to take units away; any
  /// nation other than German is counted as Russian.
  /// </summary>
  public void NotifyUnitNear(int coming, WarUnit.Nation nation)
  {
    if (nation == WarUnit.Nation.German)
    {
      germansNearHex += coming;
    }
    else
    {
      russiansNearHex += coming;
    }

  }
  List<TooltipHandler.Info> infos;
  public void UpdateTooltipInfo()
  {
    // The list is built only once, so later changes to hexType or defenseBonus never reach the
    // tooltip; a forest hex at 150 shows "Forest" and "Bonus defense +50%".
    if (infos == null)
    {
      infos = new List<TooltipHandler.Info>();
      if (hexType != HexMap.HexType.Grasslands)
      {
        infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.SmallInfo, hexType.ToString()));
      }
      if (defenseBonus != 100)
      {
        infos.Add(new TooltipHandler.Info(TooltipHandler.Styles.SmallInfo, "Bonus defense +" + (defenseBonus - 100) + "%"));
      }
      this.gameObject.GetComponent<ObjectHandler>().infos = infos;
    }
  }

  public void HighlightHex()
  {
  }

  private GUIStyle guiStyle;
  /// <summary>
  /// Looks up the map again because in edit mode Awake may not have run.
  /// </summary>
  void OnDrawGizmos()
  {
    if (guiStyle == null)
    {
      guiStyle = new GUIStyle();
    }
    guiStyle.normal.textColor = Color.white;
    if (theMap == null)
    {
      theMap = GameObject.Find("HexMap").GetComponent<HexMap>();
    }
    int tileNumber;
    int.TryParse(this.name.Remove(0, 7), out tileNumber);
    aux1 = theMap.NumberOnMatrix(tileNumber);
    GUI.color = Color.white;
    if (city != null)
    {
      if (city.occupyingNation == WarUnit.Nation.German)
      {
        Gizmos.DrawIcon(transform.position, "nazi.png", false);
      }
      else
      {
        Gizmos.DrawIcon(transform.position, "urss.png", false);
      }
    }

    if (station != null)
    {
      if (station.occupyingNation == WarUnit.Nation.German)
      {
        Gizmos.DrawIcon(transform.position, "nazi.png", false);
      }
      else
      {
        Gizmos.DrawIcon(transform.position, "urss.png", false);
      }
    }

    // Grasslands and blocked colors belong to this depot chain, so they are set only when there is
    // no depot; the forest, hills, minefield and hedgehog colors below apply either way.
    if (depot != null)
    {
      if (depot.occupyingNation == WarUnit.Nation.German)
      {
        Gizmos.DrawIcon(transform.position, "nazi.png", false);
      }
      else
      {
        Gizmos.DrawIcon(transform.position, "urss.png", false);
      }
    }
    else if (hexType == HexMap.HexType.Grasslands)
    {
      Gizmos.color = Color.green;
    }
    else if (hexType == HexMap.HexType.Blocked)
    {
      Gizmos.color = Color.red;
    }
    if (hexType == HexMap.HexType.Forest)
    {
      Gizmos.color = Color.blue;
    }
    if (hexType == HexMap.HexType.Hills)
    {
      Gizmos.color = Color.gray;
    }
    if (hexType == HexMap.HexType.Minefields)
    {
      Gizmos.color = Color.yellow;
    }
    if (hexType == HexMap.HexType.Hedgehogs)
    {
      Gizmos.color = Color.cyan;
    }

    Ray ray = new Ray(transform.position + new Vector3(0, 0, -4), transform.TransformDirection(Vector3.back));

    Gizmos.DrawSphere(transform.position + new Vector3(0, 0, 0), 0.03f);
    // A small sphere above the center shows how the bonus differs from 100: red below it, blue
    // above it.
    if (defenseBonus < 100)
    {
      Gizmos.color = Color.red;
      Gizmos.DrawSphere(transform.position + new Vector3(0, 0.05f, 0), 0.01f);
    }
    else if (defenseBonus > 100)
    {
      Gizmos.color = Color.blue;
      Gizmos.DrawSphere(transform.position + new Vector3(0, 0.05f, 0), 0.01f);
    }
  }

  public bool IsUnderFog()
  {
    Ray r = new Ray(transform.position + new Vector3(0, 0, -4), transform.TransformDirection(Vector3.back));
    // The ray starts 4 units along world -z from the hex and points along the hex's local back
    // axis; any collider within 1.2 units counts as fog.
    isUnderFog = Physics.Raycast(r, 1.2f);
    return isUnderFog;
  }

  /// <summary>
  /// Each event fires only if it has subscribers and the unit type matches, after the camera
  /// focuses on the hex; the result is false in every case.
  /// </summary>
  public bool CheckAmbushFire(WarUnit target)
  {
    if (FireOnArtilery != null && target.unitType == WarUnit.UnitType.Artilery)
    {
      CameraScript.Instance.FocusOnFast(transform.position);
      FireOnArtilery(target);
    }
    if (FireOnTank != null && target.unitType == WarUnit.UnitType.Tank)
    {
      CameraScript.Instance.FocusOnFast(transform.position);
      FireOnTank(target);
    }
    if (FireOnInfantry != null && target.unitType == WarUnit.UnitType.Infantry)
    {
      CameraScript.Instance.FocusOnFast(transform.position);
      FireOnInfantry(target);
    }
    return false;
  }
}
