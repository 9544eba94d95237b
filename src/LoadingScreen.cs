/*
 * Keeps one persistent loading overlay alive across scene loads and draws it with Unity's
 * immediate-mode GUI. Update watches Application.isLoadingLevel. At the start of each load it
 * moves a saved tip index forward and turns the overlay back on. OnGUI then draws a background and
 * a progress bar driven by the static operationStatus, plus a tip picture and text when
 * isLoadingMission is set. After the load ends, a mission tip screen with arrow buttons stays up
 * until its continue button is pressed.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	/// <summary>
	/// Other code sets this to the running load; OnGUI only draws the progress bar while it is
	/// non-null, and uses its progress value (0 to 1) as the lowest fill the bar may show.
	/// </summary>
	public static AsyncOperation operationStatus;
	public string txt=string.Empty;
	/// <summary>
	/// Holds whether Application.isLoadingLevel was true on the last Update; the change from false
	/// to true is what picks a new tip.
	/// </summary>
	private bool loading=false;
	public Texture loadingTexture;
	public Texture loadingTexture2;
	public Texture buttonTextureRight;
	public Texture buttonTextureLeft;
	/// <summary>
	/// Reset to 30 at each new load and lowered by 0.1 per OnGUI call while the after-load tip
	/// screen is shown.
	/// </summary>
	public float lingeringTextureTime=30f;
	/// <summary>
	/// Fraction of the progress bar width that is drawn; Update and OnGUI keep it between 0.4 and
	/// 1.
	/// </summary>
	private float loadingIndex=0;
	/// <summary>
	/// Index of the current tip into tipsTexture, textRect and the "Tips"+i text keys, so both
	/// arrays need an entry for every value it can take.
	/// </summary>
	public int i=0;
	/// <summary>
	/// Offsets and sizes of the tip text, one per tip, measured from the left edge of a
	/// 960-pixel-wide area centred on screen.
	/// </summary>
	public Rect[] textRect;
	public GUISkin skin;
	public Texture[] tipsTexture;
	
	private static LoadingScreen instance;
	/// <summary>
	/// Other code sets this; it decides whether the tip picture is drawn and whether the overlay
	/// stays up after the load ends.
	/// </summary>
	public bool isLoadingMission=false;
	private bool clickedOnButtons=false;
	public Rect clickToContinueRect;
	
	public static LoadingScreen Instance {
		get {
			return instance;
		}
	}
	
	public bool keepOnShowing=true;
	
	/// <summary>
	/// Drops the texture references held by this component; tipsTexture must be non-null here or
	/// the loop throws.
	/// </summary>
	void OnDestroy() {
		loadingTexture=null;
		loadingTexture2=null;
		buttonTextureLeft=null;
		buttonTextureRight=null;

		for(int i=0;i<tipsTexture.Length;i++)
		{
			tipsTexture[i]=null;
		}

	}
	
	
	/// <summary>
	/// The first instance becomes the singleton and a later one destroys its own GameObject; Update
	/// and OnGUI also return early on any instance that is not the singleton. The tip index starts
	/// from the saved "tipsNumber", which is 0 if nothing was saved.
	/// </summary>
	void Awake(){
		if (instance == null) {
			instance = this;
		} else {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
		i=PlayerPrefs.GetInt("tipsNumber");
	}
	
	// Update is called once per frame
	void Update () {
		if (instance != this) {
			return;
		}		
		
		if (Application.isLoadingLevel) {
			if(loading==false)
			{
				// Moves the saved tip number forward once per load and wraps to 0 after 17; for
				// example a saved 17 becomes (17+1)%18 = 0.
				PlayerPrefs.SetInt("tipsNumber",(PlayerPrefs.GetInt("tipsNumber")+1)%18);
				i=PlayerPrefs.GetInt("tipsNumber");
				lingeringTextureTime=30f;
				keepOnShowing=true;
			}
			loading=true;
			// Every frame of a load sets the bar fill back to 0.4, and OnGUI then raises it.
			loadingIndex=0.4f;
			
		} else {
			loading=false;
		}
	}
	
	
	void OnGUI() {
		if (instance != this) {
			return;
		}
		
		GUI.skin=skin;
		if(keepOnShowing)
		{
			if(loading && operationStatus!=null)
			{
				// Once the objectives manager reports loaded, this call draws nothing, even if the
				// load operation is still set.
				if(ObjectivesManager.Instance!=null)
				{
					if(ObjectivesManager.Instance.loaded)
					{
						return;
					}
				}
				GUI.DrawTexture(new Rect((Screen.width-loadingTexture.width)/2,(Screen.height-loadingTexture.height)/2,loadingTexture.width, loadingTexture.height), loadingTexture);
				
				if(isLoadingMission)
				{
					GUI.skin.label.normal.textColor=Color.black;
					GUI.DrawTexture(new Rect((Screen.width-tipsTexture[i].width)/2,(Screen.height-tipsTexture[i].height)/2,tipsTexture[i].width, tipsTexture[i].height), tipsTexture[i]);
					GUI.Label(new Rect(((Screen.width-960)/2)+textRect[i].x,((Screen.height-tipsTexture[i].height)/2)-10+textRect[i].y,textRect[i].width, textRect[i].height),TextManager.GetText("Tips"+i));
				}
				// The group is as wide as the bar texture times loadingIndex, so the texture drawn
				// inside it is cut off and shows a partial bar; for example a 287-pixel texture at
				// 0.5 shows about 143 pixels.
				GUI.BeginGroup (new Rect ((Screen.width - loadingTexture2.width) / 2, Screen.height - loadingTexture2.height - 50, loadingTexture2.width * loadingIndex, loadingTexture2.height));
				GUI.DrawTexture(new Rect(0,0, 287, 96), loadingTexture2);
				GUI.EndGroup (); 
				// Each OnGUI call, and there can be several per frame, adds 0.1 up to a limit of
				// 1, then jumps to operationStatus.progress if that is higher; for example 0.4
				// drawn becomes 0.5, then 0.7 when progress is 0.7.
				loadingIndex+=0.1f;
				if(loadingIndex>1)
				{
					loadingIndex=1;
				}
				if(loadingIndex<operationStatus.progress)
				{
					loadingIndex=operationStatus.progress;
				}
			}
			else if(isLoadingMission)
			{
				// Once no load is running, the mission tip screen stays up until its continue
				// button is pressed.
				GUI.DrawTexture(new Rect((Screen.width-loadingTexture.width)/2,(Screen.height-loadingTexture.height)/2,loadingTexture.width, loadingTexture.height), loadingTexture);
				GUI.DrawTexture(new Rect((Screen.width-tipsTexture[i].width)/2,(Screen.height-tipsTexture[i].height)/2,tipsTexture[i].width, tipsTexture[i].height), tipsTexture[i]);
				
				GUI.skin.label.normal.textColor=Color.black;
				GUI.Label(new Rect(((Screen.width-960)/2)+textRect[i].x,((Screen.height-tipsTexture[i].height)/2)-10+textRect[i].y,textRect[i].width, textRect[i].height),TextManager.GetText("Tips"+i));
				// Tip 0 has two extra labels, drawn 185 pixels higher and moved left and right of
				// the main text.
				if(i==0)
				{
					GUI.Label(new Rect(((Screen.width-960)/2)+textRect[i].x-150,((Screen.height-tipsTexture[i].height)/2)-185+textRect[i].y,textRect[i].width, textRect[i].height),TextManager.GetText("Tips0.1"));
					GUI.Label(new Rect(((Screen.width-960)/2)+textRect[i].x+40,((Screen.height-tipsTexture[i].height)/2)-185+textRect[i].y,textRect[i].width, textRect[i].height),TextManager.GetText("Tips0.2"));
				}
				if(GUI.Button(new Rect((Screen.width-250)/2,Screen.height-loadingTexture2.height*2-20,250,loadingTexture2.height*2),TextManager.GetText("ClickToContinue")))
				{
					// Hides the overlay until Update sees the next load and sets keepOnShowing
					// again.
					isLoadingMission=false;
					keepOnShowing=false;
				}
				if(GUI.Button(new Rect((Screen.width-buttonTextureLeft.width-600+40)/2,(Screen.height-buttonTextureLeft.height+tipsTexture[i].height-52)/2,buttonTextureLeft.width, buttonTextureLeft.height),buttonTextureLeft))
				{
					// The arrows step through the tips and wrap over tipsTexture.Length; with 18
					// tips, left from 0 gives 17 and right from 17 gives 0. The tip chosen here is
					// not saved.
					i=i>0?i-1:tipsTexture.Length-1;
				}
				if(GUI.Button(new Rect((Screen.width-buttonTextureRight.width+600+5)/2,(Screen.height-buttonTextureRight.height+tipsTexture[i].height-52)/2,buttonTextureRight.width, buttonTextureRight.height),buttonTextureRight))
				{
					i=i<tipsTexture.Length-1?i+1:0;
				}
				// Sets the label colour on the shared skin back to white, after it was made black
				// for the tip text.
				GUI.skin.label.normal.textColor=Color.white;
				lingeringTextureTime-=0.1f;
			}
			else
			{
				// With no load running and no mission tip, both flags are cleared, so OnGUI draws
				// nothing until the next load turns keepOnShowing back on.
				isLoadingMission=false;
				keepOnShowing=false;
			}
		}
	}
	
	/// <summary>
	/// Returns true only when the loaded level name exactly matches one of the listed mission
	/// scenes or "tutorial"; the comparison is case-sensitive.
	/// </summary>
	private bool IsLoadingMission()
	{
		if(Application.loadedLevelName=="mission_01_Brest"||
		   Application.loadedLevelName=="mission_04_Brody"||
		   Application.loadedLevelName=="mission_04_Kursk"||
		   Application.loadedLevelName=="mission_05_Mogilev"||
		   Application.loadedLevelName=="mission_06_Smolensk_road"||
		   Application.loadedLevelName=="mission_07_Smolensk_city"||
		   Application.loadedLevelName=="mission_08_Tallinn"||
		   Application.loadedLevelName=="mission_09_Leningrad"||
		   Application.loadedLevelName=="mission_10_Viazma"||
		   Application.loadedLevelName=="mission_11_Tula"||
		   Application.loadedLevelName=="mission_12_Demyansk"||
		   Application.loadedLevelName=="mission_13_Kharkov"||
		   Application.loadedLevelName=="mission_14_Sevastopol"||
		   Application.loadedLevelName=="mission_15_Rostov-on-don"||
		   Application.loadedLevelName=="mission_16_Krasnodar"||
		   Application.loadedLevelName=="mission_17_Stalingrad"||
		   Application.loadedLevelName=="mission_18_Op_Mars"||
		   Application.loadedLevelName=="mission_19_Milerov"||
		   Application.loadedLevelName=="mission_20_Rhzev3"||
		   Application.loadedLevelName=="mission_21_Kursk"||
		   Application.loadedLevelName=="mission_22_mius"||
		   Application.loadedLevelName=="mission_23_Belgorod"||
		   Application.loadedLevelName=="mission_24_Kremenchuk"||
		   Application.loadedLevelName=="mission_25_Lenino"||
		   Application.loadedLevelName=="mission_26_Kiev"||
		   Application.loadedLevelName=="mission_27_Korsun"||
		   Application.loadedLevelName=="mission_28_Bobruysk"||
		   Application.loadedLevelName=="mission_29_Vistula"||
		   Application.loadedLevelName=="tutorial")
		{
			return true;
		}
		return false;
	}
}
