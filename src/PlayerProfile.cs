using UnityEngine;

/// <summary>
/// Keeps the German units' experience between missions. XP is stored per unit name in the player
/// prefs, so every unit of a kind shares it.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
	private static PlayerProfile instance;

	public static PlayerProfile Instance {
		get {
			if (instance == null) {
				instance = new GameObject("PlayerProfile").AddComponent<PlayerProfile>();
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

	static string Key(GameObject unit) {
		return "XP_" + unit.name;
	}

	public float GetSavedXP(GameObject unit) {
		return PlayerPrefs.GetFloat(Key(unit));
	}

	public void AddXP(GameObject unit, float xp) {
		PlayerPrefs.SetFloat(Key(unit), GetSavedXP(unit) + xp);
	}
}
