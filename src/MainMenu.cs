/*
 * Runs the main menu, built from TextMesh labels and tk2dSprite graphics found under named child
 * transforms, with the label text taken from TextManager in the current language. Start looks up
 * every label by its child path, so the scene hierarchy names must match, and then
 * ChangeButtonsLanguage fills them all in. The methods taking a string argument change settings
 * kept in PlayerPrefs and refresh the labels they affect. Panels are switched by moving the whole
 * menu sideways in steps of 7 units. Update maps keys to quitting and to resolution changes.
 */
using UnityEngine;
using System.Collections;
#pragma warning disable 618
#pragma warning disable 168
#pragma warning disable 219
public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// The most recently awakened component; OnDestroy clears it only if it still points at the
	/// component being destroyed.
	/// </summary>
	private static MainMenu instance;
	private GameObject l1;
	private GameObject l2;
	private GameObject l3;
	private Vector3 p1;
	private Vector3 p2;
	private Vector3 p3;
	/// <summary>
	/// Six profile slot labels, addressed by InputProfileName with a 1-based slot number.
	/// </summary>
	private TextMesh[] profiles=new TextMesh[6];
	
	private TextMesh campaignText;
	private TextMesh optionsText;
	private TextMesh options2Text;
	private TextMesh creditsText;
	private TextMesh languagesText;
	private TextMesh profileText;
	private TextMesh soundtext;
	private TextMesh difficultyText;
	
	private TextMesh naText;
	
	private TextMesh backText1;
	private TextMesh backText2;
	private TextMesh backText3;
	private TextMesh backText4;
	private TextMesh backText5;
	private TextMesh backText6;
	
	private TextMesh resetProfile;
	private TextMesh difficultyLevel;
	private TextMesh difficultyLevel2;
	private TextMesh music;
	private TextMesh soundfx;
	private TextMesh confirmText;
	private TextMesh confirmt_longText;
	private tk2dSprite prestigeButton;
	private tk2dSprite supplyButton;
	private tk2dSprite prestigeButton2;
	private tk2dSprite supplyButton2;
	
	public Texture bkg;
	public Texture buttonTextureLeft;
	public Texture buttonTextureRight;
	public Texture button;
	[SerializeField]
	private bool isSteamBuild;
	/// <summary>
	/// Holds the 0-based slot whose name is being typed, or -1 when no slot is being edited.
	/// </summary>
	private int isInputingProfile=-1;
	public GUISkin skin;
	
	public static MainMenu Instance {
		get {
			if (instance == null) {
				// If no menu exists yet, this creates a new GameObject named "MainMenu" and adds
				// the component to it, and that component's Awake then registers it.
				instance = new GameObject ("MainMenu").AddComponent < MainMenu >();
			}
			return instance;
		}
	}
	
	string serial1="serial";
	string serial2="11";
	
	private bool showDifficultyMessage=false;
	
	
	void Awake ()
	{
		instance = this;
	}
	void OnDestroy ()
	{
		if (instance == this) {
			instance = null;
		}
	}
	
	
	void Start ()
	{
		PlayerPrefs.SetString("Level_Select","Level_Select");
		// The second write replaces the first, so "Level_Select" ends up holding
		// "Level_Select_Android", which GoToCampaign loads.
		PlayerPrefs.SetString("Level_Select","Level_Select_Android");
		Resources.UnloadUnusedAssets();
		// Game time speed is reset to normal only when this is scene index 0.
		if(Application.loadedLevel==0)
			Time.timeScale=1;
		Vector3 pos=new Vector3(Camera.main.ScreenToWorldPoint(new Vector3(0,0,0)).x,Camera.main.ScreenToWorldPoint(new Vector3(0,0,0)).y,50);
		campaignText=transform.Find("ButtonsMain").Find("Campaign").GetComponentInChildren<TextMesh>();
		creditsText=transform.Find("ButtonsMain").Find("Credits").GetComponentInChildren<TextMesh>();
		optionsText=transform.Find("ButtonsMain").Find("Options").GetComponentInChildren<TextMesh>();
		languagesText=transform.Find("ButtonsOptions").Find("Language").GetComponentInChildren<TextMesh>();
		options2Text=transform.Find("ButtonsOptions").Find("Profiles").GetComponentInChildren<TextMesh>();
		backText1=transform.Find("ButtonsOptions").Find("Back").GetComponentInChildren<TextMesh>();
		backText2=transform.Find("ButtonsLanguages").Find("Back").GetComponentInChildren<TextMesh>();
		backText3=transform.Find("Difficulty level").Find("Back").GetComponentInChildren<TextMesh>();
		backText5=transform.Find("ConfirmProfileReset").Find("Back").GetComponentInChildren<TextMesh>();
		backText6=transform.Find("ProfileReset").Find("Back").GetComponentInChildren<TextMesh>();
		difficultyLevel=transform.Find("Difficulty level").Find("1").Find("ButtonGraphic").GetComponentInChildren<TextMesh>();
		difficultyLevel2=transform.Find("Difficulty level2").Find("1").Find("ButtonGraphic").GetComponentInChildren<TextMesh>();
		prestigeButton=transform.Find("Difficulty level").Find("Next").Find("ButtonGraphic").GetComponent<tk2dSprite>();
		supplyButton=transform.Find("Difficulty level").Find("Prev").Find("ButtonGraphic").GetComponent<tk2dSprite>();
		prestigeButton2=transform.Find("Difficulty level2").Find("Next").Find("ButtonGraphic").GetComponent<tk2dSprite>();
		supplyButton2=transform.Find("Difficulty level2").Find("Prev").Find("ButtonGraphic").GetComponent<tk2dSprite>();
		
		profileText=transform.Find("ButtonsOptions").Find("Profile").GetComponentInChildren<TextMesh>();
		soundtext=transform.Find("ButtonsOptions").Find("Sounds").GetComponentInChildren<TextMesh>();
		difficultyText=transform.Find("ButtonsOptions").Find("Difficulty").GetComponentInChildren<TextMesh>();
		confirmText=transform.Find("ConfirmProfileReset").Find("1").Find("ButtonGraphic").GetComponentInChildren<TextMesh>();
		confirmt_longText=transform.Find("ConfirmProfileReset").Find("text").GetComponent<TextMesh>();
		backText4=transform.Find("Sound").Find("Back").GetComponentInChildren<TextMesh>();
		music=transform.Find("Sound").Find("1").GetComponentInChildren<TextMesh>();
		soundfx=transform.Find("Sound").Find("2").GetComponentInChildren<TextMesh>();
		resetProfile=transform.Find("ProfileReset").Find("1").GetComponentInChildren<TextMesh>();
		naText=transform.Find("ButtonsCredits").Find("NA").GetComponentInChildren<TextMesh>();
		// Falls back to English when no TextManager instance exists yet.
		if(TextManager.GetInstance()==null)
		{
			ChangeButtonsLanguage("en");
		}
		else
		{
			ChangeButtonsLanguage(TextManager.loadedLang);
		}
	}
	
	
	/// <summary>
	/// Loads the language first, because every label below reads its text through TextManager.
	/// </summary>
	public void ChangeButtonsLanguage(string lang)
	{
		TextManager.LoadLanguage(lang);
		campaignText.text=TextManager.GetText("Button.Campaign");
		optionsText.text=TextManager.GetText("Button.Options");
		creditsText.text=TextManager.GetText("Button.Credits");
		languagesText.text=TextManager.GetText("Button.Languages");
		profileText.text=TextManager.GetText("Button.Profile");
		soundtext.text=TextManager.GetText("Button.Sound");
		difficultyText.text=TextManager.GetText("Button.Difficulty");
		confirmText.text=TextManager.GetText("Button.Confirm");
		confirmt_longText.text=TextManager.GetText("Button.ConfirmLong");
		resetProfile.text=TextManager.GetText("Button.ResetProfile");
		
		backText1.text=TextManager.GetText("Button.Back");
		backText2.text=TextManager.GetText("Button.Back");
		backText3.text=TextManager.GetText("Button.Back");
		backText4.text=
				backText5.text=
						backText6.text=
						TextManager.GetText("Button.Back");
		naText.text=TextManager.GetText("Button.NA");
		
		// The difficulty label key is built from the saved level number; an unsaved value gives
		// "Difficulty_0".
		difficultyLevel.text=TextManager.GetText("Difficulty_"+PlayerPrefs.GetInt("Difficulty"));
		difficultyLevel2.text=TextManager.GetText("Difficulty_"+PlayerPrefs.GetInt("Difficulty"));
		
		// A saved value of 0 means On and any other value means Off, which matches the 0 and -1
		// toggle in SetSound.
		music.text=TextManager.GetText("Music")+" "+(PlayerPrefs.GetInt("Music")==0?TextManager.GetText("On"):TextManager.GetText("Off"));
		soundfx.text=TextManager.GetText("SoundFx")+" "+(PlayerPrefs.GetInt("SoundFx")==0?TextManager.GetText("On"):TextManager.GetText("Off"));
	}
	
	
	
	void Update ()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			QuitApp("");
		}
		if(Input.GetKeyUp(KeyCode.Alpha1))
		{
			// In the "fullscreen" setting, 0 means fullscreen, so the third argument is true only
			// when the saved value is 0.
			Screen.SetResolution(640,480,PlayerPrefs.GetInt("fullscreen")==0);
		}
		if(Input.GetKeyUp(KeyCode.Alpha2))
		{
			Screen.SetResolution(1024,768,PlayerPrefs.GetInt("fullscreen")==0);
		}
		if(Input.GetKeyUp(KeyCode.Alpha0))
		{
			// Key 0 saves windowed mode and applies it at the current size.
			PlayerPrefs.SetInt("fullscreen",1);
			Screen.SetResolution(Screen.width,Screen.height,PlayerPrefs.GetInt("fullscreen")==0);
		}
		if(Input.GetKeyUp(KeyCode.Alpha9))
		{
			// Key 9 switches to the desktop resolution in fullscreen without changing the saved
			// setting.
			Screen.SetResolution(Screen.currentResolution.width,Screen.currentResolution.height, true);
		}
	}
	

	
	void QuitApp(string arg)
	{
		// Moves the camera far from the scene before the app closes.
		Camera.main.transform.position=new Vector3(1000,1000,1000);
		Application.Quit();
		Application.Quit();
		Application.Quit();
	}
	
	
	void LateUpdate()
	{

	}
	
	public void GoLeft(string arg)
	{
		// A missing or non-numeric argument leaves 0 after TryParse and is treated as 1; for
		// example "2" moves the menu by -14 units and shows the panel two steps over.
		int cantidad=1;
		int.TryParse(arg,out cantidad);
		if(cantidad==0)
			cantidad=1;
		Hashtable ht3=new Hashtable();
		ht3.Add("time",0.3f);
		ht3.Add("amount",new Vector3(-7,0,0)*cantidad);
		ht3.Add("easetype", iTween.EaseType.easeInOutBack);
		ht3.Add("ignoretimescale",true);
		// Sets the confirm text back to its question, replacing the message ClearProfile leaves
		// there.
		confirmt_longText.text=TextManager.GetText("Button.ConfirmLong");
		transform.Translate(new Vector3(-7,0,0)*cantidad);
	}
	public void GoRight(string arg)
	{
		int cantidad=1;
		int.TryParse(arg,out cantidad);
		if(cantidad==0)
			cantidad=1;
		Hashtable ht3=new Hashtable();
		ht3.Add("time",0.3f);
		ht3.Add("amount",new Vector3(7,0,0)*cantidad);
		ht3.Add("easetype", iTween.EaseType.easeInOutBack);
		ht3.Add("ignoretimescale",true);
		confirmt_longText.text=TextManager.GetText("Button.ConfirmLong");
		transform.Translate(new Vector3(7,0,0)*cantidad);
	}
	
	public void GoToCampaign()
	{
		serial2="gotocampaign";
		// Loads the scene whose name is stored under "Level_Select".
		Application.LoadLevel(PlayerPrefs.GetString("Level_Select"));
	}
	
	public void InputProfileName(string arg)
	{
		int index=0;
		int.TryParse(arg,out index);
		// The argument is a 1-based slot. A slot whose label reads "Empty" is cleared and marked
		// as being edited; any other slot moves the menu two panels right.
		if(profiles[index-1].text=="Empty")
		{
			profiles[index-1].text="";
			isInputingProfile=index-1;
		}
		else
		{
			GoRight("2");
		}
	}
	
	
	
	void LoadCredits(string arg)
	{
		Application.LoadLevel("credits");
	}
	void SetDifficulty(string arg)
	{
		int d=PlayerPrefs.GetInt("Difficulty");
		// The argument is a change to the difficulty level and must be an integer, or int.Parse
		// throws. The change is kept only if the result stays between 1 and 3; for example a saved
		// 3 with "1" stays 3.
		int newD=int.Parse(arg);
		if(d+newD<=3 && d+newD>=1)
		{
			d+=newD;
		}
		// Each level shows its own pair of sprite names on both difficulty panels; a value outside
		// 1 to 3 changes no sprite.
		if(d==1)
		{
			supplyButton.spriteId=supplyButton.GetSpriteIdByName("rs_easy");
			prestigeButton.spriteId=prestigeButton.GetSpriteIdByName("pr_easy");
			supplyButton2.spriteId=supplyButton2.GetSpriteIdByName("rs_easy");
			prestigeButton2.spriteId=prestigeButton2.GetSpriteIdByName("pr_easy");
		}
		if(d==2)
		{
			supplyButton.spriteId=supplyButton.GetSpriteIdByName("rs_normal");
			prestigeButton.spriteId=prestigeButton.GetSpriteIdByName("pr_normal");
			supplyButton2.spriteId=supplyButton2.GetSpriteIdByName("rs_normal");
			prestigeButton2.spriteId=prestigeButton2.GetSpriteIdByName("pr_normal");
		}
		if(d==3)
		{
			supplyButton.spriteId=supplyButton.GetSpriteIdByName("rs_wargamer");
			prestigeButton.spriteId=prestigeButton.GetSpriteIdByName("pr_wargamer");
			supplyButton2.spriteId=supplyButton2.GetSpriteIdByName("rs_wargamer");
			prestigeButton2.spriteId=prestigeButton2.GetSpriteIdByName("pr_wargamer");
		}
		PlayerPrefs.SetInt("Difficulty",d);
		difficultyLevel.text=
				difficultyLevel2.text=
						TextManager.GetText("Difficulty_"+PlayerPrefs.GetInt("Difficulty"));
		
	}
	void ClearProfile(string arg)
	{
		int t1;
		int t2;
		int t3;
		t1=PlayerPrefs.GetInt("Purchase_Act1");
		t2=PlayerPrefs.GetInt("Purchase_Act2");
		t3=PlayerPrefs.GetInt("Purchase_Act3");
		
		// Saves the three purchase flags before deleting all preferences and writes them back
		// afterwards, so a profile reset keeps them.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("Purchase_Act1",t1);
		PlayerPrefs.SetInt("Purchase_Act2",t2);
		PlayerPrefs.SetInt("Purchase_Act3",t3);
		PlayerPrefs.SetString("Level_Select","Level_Select");
		PlayerPrefs.SetInt("tutorial",1);
		// Sets the campaign scene key back to the value Start writes, and marks the tutorial flag.
		PlayerPrefs.SetString("Level_Select","Level_Select_Android");
		confirmt_longText.text=TextManager.GetText("ConfirmReset");
	}
	
	
	void SetSound(string arg)
	{
		if(arg=="Music")
		{
			// Using -1 minus the value switches between 0 (On) and -1 (Off); for example 0 becomes
			// -1 and -1 becomes 0.
			PlayerPrefs.SetInt("Music", -1-PlayerPrefs.GetInt("Music"));
			if(PlayerPrefs.GetInt("Music")==0)
			{
				// Starts or stops the AudioSource on the "background_music" object so the change
				// is heard at once; that object must exist in the scene.
				GameObject.Find("background_music").GetComponent<AudioSource>().Play();
			}
			else
			{
				GameObject.Find("background_music").GetComponent<AudioSource>().Stop();
			}
		}
		if(arg=="SoundFx")
			PlayerPrefs.SetInt("SoundFx", -1-PlayerPrefs.GetInt("SoundFx"));
		
		music.text=TextManager.GetText("Music")+" "+(PlayerPrefs.GetInt("Music")==0?TextManager.GetText("On"):TextManager.GetText("Off"));
		soundfx.text=TextManager.GetText("SoundFx")+" "+(PlayerPrefs.GetInt("SoundFx")==0?TextManager.GetText("On"):TextManager.GetText("Off"));
		
	}
	void SetResolution(string arg)
	{
		// Arguments "0" to "4" pick fixed sizes and keep the saved fullscreen choice.
		if(arg=="0")
			Screen.SetResolution(1024,768,PlayerPrefs.GetInt("fullscreen")==0);
		if(arg=="1")
			Screen.SetResolution(1280,800,PlayerPrefs.GetInt("fullscreen")==0);
		if(arg=="2")
			Screen.SetResolution(1280,1024,PlayerPrefs.GetInt("fullscreen")==0);
		if(arg=="3")
			Screen.SetResolution(1366,768,PlayerPrefs.GetInt("fullscreen")==0);
		if(arg=="4")
			Screen.SetResolution(1920,1080,PlayerPrefs.GetInt("fullscreen")==0);
		if(arg=="5")//fullscreen/windowed
		{
			// Switches the saved setting between 0 and 1 and applies it at the desktop resolution.
			PlayerPrefs.SetInt("fullscreen",1-PlayerPrefs.GetInt("fullscreen"));
			Screen.SetResolution(Screen.currentResolution.width,Screen.currentResolution.height,PlayerPrefs.GetInt("fullscreen")==0);
		}
	}
	
	public void OpenFBPage()
	{
		// Opens an external web page with the platform's URL handler.
		Application.OpenURL("https://www.facebook.com/SampleStudioPage/");
	}
	
	
	void OnGUI()
	{
	}
	
	
}
