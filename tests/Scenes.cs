/*
 * Builds the objects tests need as scene content. Child walks a slash-separated path below a
 * parent and creates any missing segment, while Label and Button hang a TextMesh or a clickable
 * item on such a path. MainCamera and Music add the camera and looping background music. MainMenu
 * assembles the main menu from these helpers and wires each button to send its message and
 * argument to the menu object itself.
 */
using StandIn;
using UnityEngine;

// What the scenes would hold, placed with the game's real classes.
public static class Scenes
{
	public static GameObject Child(Transform parent, string path)
	{
		Transform t = parent;
		// Existing children are reused, so a later call on the same path lands on the same object;
		// for example, Label and Button both reach MainMenu/ButtonsMain/Campaign.
		foreach (string part in path.Split('/'))
		{
			Transform next = t.Find(part);
			if (next == null)
			{
				next = new GameObject(part).transform;
				next.parent = t;
			}
			t = next;
		}
		return t.gameObject;
	}

	public static TextMesh Label(Transform parent, string path)
	{
		// The TextMesh goes on a child named Text under the path, not on the end of the path
		// itself.
		return Child(parent, path + "/Text").AddComponent<TextMesh>();
	}

	// A scene button: a click sends the message with its argument to the target.
	public static tk2dUIItem Button(Transform parent, string path, GameObject target, string message, string argument = "")
	{
		tk2dUIItem item = Child(parent, path).AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnReleaseMethodName = message;
		item.sendMessageArgument = argument;
		return item;
	}

	public static Camera MainCamera()
	{
		GameObject g = new GameObject("Main Camera") { tag = "MainCamera" };
		g.transform.position = new Vector3(0, 0, -10);
		return g.AddComponent<Camera>();
	}

	public static AudioSource Music()
	{
		GameObject g = new GameObject("background_music");
		// The object stays inactive until clip and looping are set, so whatever reacts to its
		// activation finds them in place.
		g.SetActive(false);
		AudioSource music = g.AddComponent<AudioSource>();
		music.clip = Host.MakeClip("theme", 120);
		music.loop = true;
		g.SetActive(true);
		return music;
	}

	// The main_menu scene: the MainMenu object with the children its Start finds, and its buttons.
	public static MainMenu MainMenu()
	{
		MainCamera();
		Music();
		GameObject menu = new GameObject("MainMenu");
		// Stays inactive until every child and the component exist, so the component wakes with
		// the whole hierarchy present.
		menu.SetActive(false);
		Transform m = menu.transform;
		foreach (string path in new[] { "ButtonsMain/Campaign", "ButtonsMain/Credits", "ButtonsMain/Options", "ButtonsOptions/Language",
			"ButtonsOptions/Profiles", "ButtonsOptions/Back", "ButtonsLanguages/Back", "Difficulty level/Back", "ConfirmProfileReset/Back",
			"ProfileReset/Back", "Difficulty level/1/ButtonGraphic", "Difficulty level2/1/ButtonGraphic", "ButtonsOptions/Profile",
			"ButtonsOptions/Sounds", "ButtonsOptions/Difficulty", "ConfirmProfileReset/1/ButtonGraphic", "Sound/Back", "Sound/1", "Sound/2",
			"ProfileReset/1", "ButtonsCredits/NA" })
			Label(m, path);
		// Unlike Label, this puts the TextMesh straight on ConfirmProfileReset/text.
		Child(m, "ConfirmProfileReset/text").AddComponent<TextMesh>();
		foreach (string path in new[] { "Difficulty level/Next", "Difficulty level/Prev", "Difficulty level2/Next", "Difficulty level2/Prev" })
			Child(m, path + "/ButtonGraphic").AddComponent<tk2dSprite>();

		Button(m, "ButtonsMain/Campaign", menu, "GoToCampaign");
		Button(m, "ButtonsMain/Credits", menu, "LoadCredits");
		Button(m, "ButtonsMain/Options", menu, "GoLeft", "1");
		Button(m, "ButtonsOptions/Back", menu, "GoRight", "1");
		Button(m, "ButtonsOptions/Language", menu, "GoLeft", "2");
		Button(m, "ButtonsLanguages/English", menu, "ChangeButtonsLanguage", "en");
		Button(m, "ButtonsLanguages/Deutsch", menu, "ChangeButtonsLanguage", "de");
		Button(m, "Difficulty level/Next", menu, "SetDifficulty", "1");
		Button(m, "Difficulty level/Prev", menu, "SetDifficulty", "-1");
		Button(m, "Sound/1", menu, "SetSound", "Music");
		Button(m, "Sound/2", menu, "SetSound", "SoundFx");
		Button(m, "ConfirmProfileReset/1", menu, "ClearProfile");
		// Six resolution buttons, passing "0" to "5" as their arguments.
		for (int i = 0; i <= 5; i++) Button(m, "Resolution/" + i, menu, "SetResolution", i.ToString());
		MainMenu main = menu.AddComponent<MainMenu>();
		menu.SetActive(true);
		return main;
	}
}
