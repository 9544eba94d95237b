using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Saves a battle and hands a saved one back. SaveData fills myData from the battle and writes it
/// with GameStateXML. ResumeGame, which the level select's resume button calls, reads the file
/// back into myData, marks the level as loaded (LoadedLevel 1) and loads it; UnitManager and
/// ObjectivesManager then restore the units, cash and objectives from myData.
/// </summary>
public class GameSateData : MonoBehaviour
{
	public const string fileName = "savedGame.xml";

	private static GameSateData instance;

	public ManagerData myData = new ManagerData();

	public static GameSateData Instance {
		get {
			if (instance == null) {
				instance = new GameObject("GameSateData").AddComponent<GameSateData>();
			}
			return instance;
		}
	}

	void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public void SaveData() {
		myData.mapInfo.levelName = Application.loadedLevelName;
		myData.mapInfo.money = HumanPlayer.Instance.cash;
		ObjectivesManager.Objective[] objectives = ObjectivesManager.Instance.objectives;
		myData.mapInfo.Obj0 = objectives.Length > 0 && objectives[0].IsDone;
		myData.mapInfo.Obj1 = objectives.Length > 1 && objectives[1].IsDone;
		myData.mapInfo.Obj2 = objectives.Length > 2 && objectives[2].IsDone;

		List<ManagerData.Units> german = new List<ManagerData.Units>();
		List<ManagerData.Units> russian = new List<ManagerData.Units>();
		foreach (WarUnit unit in FindObjectsOfType<WarUnit>()) {
			if (unit.isDying) {
				continue;
			}
			ManagerData.Units saved = new ManagerData.Units();
			saved.name = unit.name;
			saved.x = unit.row;
			saved.y = unit.column;
			saved.unitSize = unit.unitSize;
			saved.ammo = unit.ammo;
			saved.fuel = unit.fuel;
			saved.isDoneAttackingThisTurn = unit.isDoneAttackingThisTurn;
			saved.movementLeft = unit.movementLeft;
			(unit.nationType == WarUnit.Nation.German ? german : russian).Add(saved);
		}
		myData.unitsInfo.germanUnits = german.ToArray();
		myData.unitsInfo.russianUnits = russian.ToArray();

		GameStateXML.CreateXML(fileName, GameStateXML.SerializeObject(myData, "ManagerData"));
	}

	/// <summary>
	/// Does nothing until a battle has been saved ("savedData" is 1).
	/// </summary>
	public void ResumeGame(string arg) {
		if (PlayerPrefs.GetInt("savedData") != 1) {
			return;
		}
		myData = (ManagerData)GameStateXML.DeserializeObject(GameStateXML.LoadXML(fileName), "ManagerData");
		PlayerPrefs.SetInt("LoadedLevel", 1);
		Application.LoadLevel(myData.mapInfo.levelName);
	}
}
