/*
 * Keeps the human side's singleton and its list of supplies, and mirrors that list onto the supply
 * depot bar. On Start it scales the starting cash by difficulty unless a level-load flag is set.
 * Queued supplies leave queuedSupplies one at a time from the front: each either lowers the cost
 * of a supply of the same name or is appended and given a new bar slot. A supply's index in
 * supplies is the number used to show where it can be placed: hexes for fuel, gas and supply
 * units, special overlays for two named units, and controlled stations and cities for other units.
 */
using UnityEngine;


using System.Collections.Generic;




public class HumanPlayer : Player

{   

    public Texture cashBkgTexture;

    public GUISkin guiSkin;



    //build list

    List<Player.Supplies> supplies;

    /// <summary>
    /// Supplies waiting to reach the bottom bar; ProvideSupplyToBottomBar removes element 0 on both
    /// of its paths, so they are delivered in the order they were queued.
    /// </summary>
    List<Player.Supplies> queuedSupplies;

    public bool isSupplyAnimationPlaying;

    private static HumanPlayer instance;

    

    /// <summary>
    /// When none is registered, this creates a GameObject named PlayerHuman with this component;
    /// Awake runs inside AddComponent and registers it too.
    /// </summary>
    public static HumanPlayer Instance

    {

        get

        {

            if (instance == null){

                instance = (new GameObject("PlayerHuman")).AddComponent<HumanPlayer>();

            }

            return instance;

        }

    }



    public void OnApplicationQuit() {

        instance = null;

    }

    void Awake(){

        // The most recently awakened HumanPlayer becomes the singleton; OnDestroy clears it only
        // if it is still this one.
        instance = this;



        queuedSupplies = new List<Player.Supplies>();

        supplies = new List<Player.Supplies>();

        int i = SoundManager.Instance.GetInstanceID(); 
    }



    void OnDestroy(){

        if (instance == this) {

           instance = null;

        }



    }



    void Start(){



        base.Start();

        // Cash changes only when LoadedLevel is 0, and the flag is reset afterwards. The change is
        // a quarter of cash rounded up, then rounded down to a multiple of ten: with cash 130,
        // ceil(32.5) is 33, less 3 is 30, so difficulty 1 gives 160 and difficulty 3 gives 100.
        if(PlayerPrefs.GetInt("LoadedLevel") == 0)

        {

            if(PlayerPrefs.GetInt("Difficulty") == 1)

            {

                cash += Mathf.CeilToInt(cash*0.25f) - Mathf.CeilToInt(cash*0.25f)%10;

            }

            if(PlayerPrefs.GetInt("Difficulty") == 3)

            {

                cash -= Mathf.CeilToInt(cash*0.25f) - Mathf.CeilToInt(cash*0.25f)%10;

            }



        }

        PlayerPrefs.SetInt("LoadedLevel",0);

    }



    void Update(){


    }



    /// <summary>
    /// Requires queuedSupplies to be non-empty. If the head matches the first same-named supply
    /// with a higher cost, that cost drops and its bar slot updates in place. Otherwise the head is
    /// appended and added to the bar with code -1, 0, 1 or 2 by type; other types get no bar slot.
    /// </summary>
    void ProvideSupplyToBottomBar(){

        Debug.Log("provide");

        for(int i = 0; i<supplies.Count; i++)

        {

            if(supplies[i].name == queuedSupplies[0].name && queuedSupplies[0].supplyCost < supplies[i].supplyCost )

            {

               //prev recharge

               supplies[i].supplyCost = queuedSupplies[0].supplyCost;

               queuedSupplies.RemoveAt(0);

               SupplyDepotBar.Instance.ChangeSupply(i);
               return;
           }

       }



      			//new supply

        supplies.Add(new Player.Supplies(queuedSupplies[0].name, queuedSupplies[0].supplyType, queuedSupplies[0].supplyCost));

        SupplyType sType = queuedSupplies[0].supplyType;

        queuedSupplies.RemoveAt(0);



        if(sType == SupplyType.Unit)

        {

            SupplyDepotBar.Instance.AddSupply(-1, supplies[supplies.Count-1].name);

        }

        else if(sType == SupplyType.Fuel)

        {

            SupplyDepotBar.Instance.AddSupply(0, supplies[supplies.Count-1].name);

        }

        else if(sType == SupplyType.Gas)

        {

            SupplyDepotBar.Instance.AddSupply(1,  supplies[supplies.Count-1].name);

        }

        else if(sType == SupplyType.SupplyUnit)

        {

            SupplyDepotBar.Instance.AddSupply(2, supplies[supplies.Count-1].name);

        }



    }



    /// <summary>
    /// Appends directly, bypassing the queue and the bar.
    /// </summary>
    public override void AddSupply(string suppName, SupplyType suppType, float suppCost)

    {

        supplies.Add(new Player.Supplies(suppName, suppType, suppCost));

    }



/// <summary>
/// supply indexes supplies, and indices at or past the end are ignored; select true shows the
/// placement hints and false clears the same ones.
/// </summary>
public void HighLightSupplyHexes(bool select, int supply)

    {



        if(supply >= supplies.Count)

        {

            return;

        }

        if(supplies[supply].supplyType == SupplyType.Fuel || supplies[supply].supplyType == SupplyType.Gas || supplies[supply].supplyType == SupplyType.SupplyUnit)

        {

         HexMap.Instance.HighLightSupplyHexes(select, supply);     
     }
     else if(supplies[supply].supplyType == SupplyType.Unit)

     {

        if(supplies[supply].name == "Air_Bf109f")

        {

            AIPlayer.Instance.ShowUnitsAttackableByFighter(select);

            AIPlayer.Instance.ShowAntiAerialCoverage(select);

        }

        else if(supplies[supply].name == "Inf_Paratrooper")

        {

            HexMap.Instance.HighLightParatroopSupply(select);

            AIPlayer.Instance.ShowAntiAerialCoverage(select);

        }

        else{



         foreach(RailStation obj in stationsUnderControl)

         {

            if(select)

                obj.Clicked(supply);

            else

                obj.DeClick();

        }



        foreach(City obj2 in citiesUnderControl)

        {

            // Skips cities that are destroyed, barred from spawning, or held by another nation.
            if(obj2 != null  && !obj2.cannotSpawn && obj2.occupyingNation == nation )

            {

             if(select)

                obj2.Clicked(supply);

            else

                obj2.DeClick();

        }

    }

}



}



}



/// <summary>
/// Shows or hides the icons under this side's units that tell which can still fire and move.
/// </summary>
public void ShowSelectionUnderUnits(bool select)
    {
        foreach(WarUnit unit in unitsUnderControl)
        {
            if(unit != null && !unit.isDying)
                unit.ShowSelectionIcon(select);
        }
    }



public override void IsNowActive(){
    
    CameraScript.Instance.ShowPlayerTurn(0);

    }



}
