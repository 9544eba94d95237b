/*
 * Drives a small HUD panel that sits as a child of a unit and shows that unit's XP, ammo and fuel
 * bars, its cannon and rifle damage, and two ability buttons with tooltips. Awake finds the parent
 * WarUnit and builds both tooltips from TextManager keys. Start snapshots the unit's ammo and fuel
 * as the bar maxima, picks the ability sprites and scales the panel to the screen. LateUpdate pins
 * the panel to the GUI camera's bottom-left corner each frame, refreshes the damage text and works
 * out the bar rectangles. OnGUI then draws one texture clipped to each of those rectangles.
 */
using UnityEngine;

public class UnitInterface : MonoBehaviour
{
	public Texture aTexture;
	/// <summary>
	/// The WarUnit on the parent transform; every reading of unit state goes through it, so the
	/// panel only works when parented under a WarUnit.
	/// </summary>
	WarUnit papa;

	float XP;
	float LevelUp;

	float fuel;
	/// <summary>
	/// Captured once in Start and never refreshed, so the fuel bar shows the fraction of whatever
	/// fuel the unit had at that moment.
	/// </summary>
	float maxFuel;
	float ammo;
	float maxAmmo;

	float UnitSize;

	float TankDamage;
	float InfantryDamage;

	TextMesh att_cannon;
	TextMesh att_rifle;

	tk2dSprite ability1;
	tk2dSprite ability2;

	tk2dUIItem abilButton1;
	tk2dUIItem abilButton2;

	/// <summary>
	/// Stays 1 up to 640 px of screen height and grows above it, e.g. 960 px gives 960 / 640 = 1.5.
	/// </summary>
	float scaleMultiplier = 1f;

	Camera cameraGUI;

	public int x1;
	public int y1;

	/// <summary>
	/// rect1 is the XP bar, rect2 the ammo bar and rect3 the fuel bar; x and y are overwritten by
	/// OnEnable and LateUpdate, width by LateUpdate, and only the height of 6 is kept.
	/// </summary>
	public Rect rect1 =  new Rect(38, Screen.height - 21, 78, 6);
	public Rect rect2 =  new Rect(148, Screen.height-21, 78, 6);
	public Rect rect3 =  new Rect(217, Screen.height-18, 78, 6);

	public float kiki = -1.10f;

	/// <summary>
	/// Pixel width of a full bar; OnGUI always draws the texture this wide, and the narrower group
	/// rect clips it to the filled part.
	/// </summary>
	public int width = 66;

	void Awake()
	{
		papa = transform.parent.GetComponent<WarUnit>();

		//////////// ABILITIES

		abilButton1 = transform.Find("Ability1").GetComponent<tk2dUIItem>();
		abilButton2 = transform.Find("Ability2").GetComponent<tk2dUIItem>();

		// Resize Buttons
		abilButton1.GetComponent<BoxCollider>().center = new Vector3(0, -0.0015f, 0.010f);
		abilButton1.GetComponent<BoxCollider>().size = new Vector3(0.225f, 0.2406f, 0.020f);

		abilButton2.GetComponent<BoxCollider>().center = new Vector3(0, -0.0015f, 0.010f);
		abilButton2.GetComponent<BoxCollider>().size = new Vector3(0.225f, 0.2406f, 0.020f);

		// Two clones of a scene object named Tooltip_Ability, one per button, so that template
		// must exist in the scene.
		GameObject tooltip1 = Instantiate(GameObject.Find("Tooltip_Ability"));
		GameObject tooltip2 = Instantiate(GameObject.Find("Tooltip_Ability"));
		

		tooltip1.transform.parent = abilButton1.transform;
		tooltip2.transform.parent = abilButton2.transform;

		tooltip1.transform.localPosition = new Vector3(0.212f, 0.250f, -3f);
		tooltip2.transform.localPosition = new Vector3(0.212f, 0.250f, -3f);

		tooltip1.name = "Tooltip";
		tooltip2.name = "Tooltip";
		abilButton1.gameObject.AddComponent<ObjectHandler>();
		abilButton2.gameObject.AddComponent<ObjectHandler>();

		TextMesh tp1Text;
		tp1Text  = tooltip1.transform.Find("Title").Find("text").GetComponent<TextMesh>();
		// Keys are built from the ability enum name, e.g. Smoke gives "Abils_title_Smoke" and
		// "Abils_txt1_Smoke".
		tp1Text.text = TextManager.GetText("Abils_title_" + papa.Ability1.ToString());

		tp1Text  = tooltip1.transform.Find("0").GetComponent<TextMesh>();
		tp1Text.text = TextManager.GetText("Abils_txt1_" + papa.Ability1.ToString());

		// The second text line is optional: when its key yields text, child "2" and its background
		// are shown; otherwise the tooltip moves down from y 0.250 to 0.181 to close the gap.
		if(TextManager.GetText("Abils_txt2_" + papa.Ability1.ToString()).Length > 0)
		{
			tp1Text = tooltip1.transform.Find("2").GetComponent<TextMesh>();
			tp1Text.text = TextManager.GetText("Abils_txt2_" + papa.Ability1.ToString());
			
			tooltip1.transform.Find("2").Find("bg").GetComponent<Renderer>().enabled = true;
		}
		else
		{
			tooltip1.transform.localPosition = new Vector3(0.212f, 0.181f, -3f);
		}
		
		
		tp1Text  = tooltip2.transform.Find("Title").Find("text").GetComponent<TextMesh>();
		tp1Text.text = TextManager.GetText("Abils_title_" + papa.Ability2.ToString());
		
		tp1Text  = tooltip2.transform.Find("0").GetComponent<TextMesh>();
		tp1Text.text = TextManager.GetText("Abils_txt1_" + papa.Ability2.ToString());
		
		if(TextManager.GetText("Abils_txt2_" + papa.Ability2.ToString()).Length > 0)
		{
			tp1Text = tooltip2.transform.Find("2").GetComponent<TextMesh>();
			tp1Text.text = TextManager.GetText("Abils_txt2_" + papa.Ability2.ToString());
			
			tooltip2.transform.Find("2").Find("bg").GetComponent<Renderer>().enabled = true;
		}
		else
		{
			tooltip2.transform.localPosition = new Vector3(0.212f, 0.181f, -3f);
		}
	}

	void Start()
	{
		XP = papa.xp;
		maxAmmo = papa.ammo;
		ammo = papa.ammo;
		fuel = papa.fuel;
		maxFuel = papa.fuel;

		// Rounded up from the first entry of each damage array.
		TankDamage = Mathf.CeilToInt(papa.tankDamage[0]);
		
		InfantryDamage = Mathf.CeilToInt(papa.infantryDamage[0]);

		if(papa.Level == 0)
		{
			// LevelUp is the XP needed for the next level; Start uses 0 past level 2, but
			// LateUpdate replaces it every frame.
			LevelUp = papa.level1;
		}
		else if(papa.Level == 1)
		{
			LevelUp = papa.level2;
		}
		else if(papa.Level == 2)
		{
			LevelUp = papa.level3;
		}
		else
		{
			LevelUp = 0;
		}

		UnitSize =  papa.unitSize;

		GameObject parent;
		parent = transform.Find("att_cannon").gameObject;
		att_cannon = parent.transform.Find("att_cannon_text").GetComponent<TextMesh>();
		parent = transform.Find("att_rifle").gameObject;
		att_rifle = parent.transform.Find("att_rifle_text").GetComponent<TextMesh>();

		ability1 = transform.Find("Ability1").Find("ButtonGraphic").GetComponent<tk2dSprite>();
		ability2 = transform.Find("Ability2").Find("ButtonGraphic").GetComponent<tk2dSprite>();

		// Enum values without a branch keep the sprite's current id.
		if(papa.Ability1 == WarUnit.SpecialAbilities.Entrench)
		{
			ability1.spriteId = 14;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.APCR)
		{
			ability1.spriteId = 2;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.ATGrenade)
		{
			ability1.spriteId = 9;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Barrage)
		{
			ability1.spriteId = 1;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Charge)
		{
			ability1.spriteId = 7;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Incendiary)
		{
			ability1.spriteId = 13;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Smoke)
		{
			ability1.spriteId = 8;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Snipe)
		{
			ability1.spriteId = 12;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Suppressive)
		{
			ability1.spriteId = 3;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Transport)
		{
			ability1.spriteId = 6;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.Ambush)
		{
			ability1.spriteId = 17;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.None)
		{
			ability1.spriteId = 18;
		}
		else if(papa.Ability1 == WarUnit.SpecialAbilities.March)
		{
			ability1.spriteId = 0;
		}




		if(papa.Ability2 == WarUnit.SpecialAbilities.Entrench)
		{
			ability2.spriteId = 14;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.APCR)
		{
			ability2.spriteId = 2;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.ATGrenade)
		{
			ability2.spriteId = 9;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Barrage)
		{
			ability2.spriteId = 1;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Charge)
		{
			ability2.spriteId = 7;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Incendiary)
		{
			ability2.spriteId = 13;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Smoke)
		{
			ability2.spriteId = 8;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Snipe)
		{
			ability2.spriteId = 12;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Suppressive)
		{
			ability2.spriteId = 3;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Transport)
		{
			ability2.spriteId = 6;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.Ambush)
		{
			ability2.spriteId = 17;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.None)
		{
			ability2.spriteId = 18;
		}
		else if(papa.Ability2 == WarUnit.SpecialAbilities.March)
		{
			ability2.spriteId = 0;
		}

		// The second ability stays disabled while the unit is at level 0.
		if(papa.Level == 0)
		{
			if(transform.Find("Ability2") != null)
			{
				transform.Find("Ability2").GetComponent<tk2dUIItem>().Enable(false);
			}
		}
		else
		{
			if(transform.Find("Ability2") != null)
			{
				transform.Find("Ability2").GetComponent<tk2dUIItem>().Enable(true);
			}
		}

		// Passing true includes inactive children, so every part of the panel, hidden or not, ends
		// up on layer 11.
		foreach( Transform child in gameObject.GetComponentsInChildren<Transform>(true)) 
		{    
			child.gameObject.layer = 11;    
		}

		cameraGUI = GameObject.Find("CameraGUI").GetComponent<Camera>();

		// The panel only scales up, never below 1.
		if(Screen.height > 640)
		{
			scaleMultiplier = Screen.height / 640f;
		}


		transform.localScale = new Vector3(scaleMultiplier,scaleMultiplier,scaleMultiplier);
	}

	/// <summary>
	/// On first activation this runs after Awake but before Start, so cameraGUI may still be null
	/// and scaleMultiplier is still 1.
	/// </summary>
	void OnEnable()
	{
		if(cameraGUI == null)
		{
			cameraGUI = GameObject.Find("CameraGUI").GetComponent<Camera>();
		}

		// The camera's orthographic size picks between two fixed world positions.
		if(cameraGUI.GetComponent<Camera>().orthographicSize > 1)
		{
			transform.position = new Vector3(-1.62f, -1.51f, 0f);
		}
		else
		{
			transform.position = new Vector3(-1.04f, -0.95f, 0f);
		}

		if(papa.Level == 0)
		{
			if(transform.Find("Ability2") != null)
			{
				transform.Find("Ability2").GetComponent<tk2dUIItem>().Enable(false);
			}
		}

		///// POSITION RECTS

		Vector3 posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(-0.07654345f * scaleMultiplier, 0.009956837f, 0));
		rect2.x = posReescale.x;
		rect2.y = Screen.height - posReescale.y;

		posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(-0.3666128f * scaleMultiplier, 0.009956837f, 0));
		rect1.x = posReescale.x;
		rect1.y = Screen.height - posReescale.y;

		posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(0.2119911f * scaleMultiplier, 0.009956837f, 0));
		rect3.x = posReescale.x;
		rect3.y = Screen.height - posReescale.y;

	}


	/// <summary>
	/// Runs after every Update, so the bars and text show unit state as changed during this frame.
	/// </summary>
	void LateUpdate()
	{
		att_cannon.text = papa.DamageTank(1).ToString();

		// World position of the GUI camera's bottom-left screen corner; adding the collider's
		// extents to it puts the panel's lower-left edge on that corner.
		Vector3 pos = new Vector3 (cameraGUI.ScreenToWorldPoint(new Vector3(0, 0, 0)).x,  cameraGUI.ScreenToWorldPoint(new Vector3(0, 0, 0)).y, 0f);
		Bounds bounds = GetComponent<Collider>().bounds;
		bounds.SetMinMax(pos, pos + (2 * GetComponent<Collider>().bounds.extents));
		transform.position =  pos + GetComponent<Collider>().bounds.extents;


///// POSITION RECTS

		Vector3 posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(-0.07654345f * scaleMultiplier, 0.009956837f, 0));
		rect2.x = posReescale.x;
		rect2.y = Screen.height - posReescale.y;
		
	    posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(-0.3666128f * scaleMultiplier, 0.009956837f, 0));
		rect1.x = posReescale.x;
		rect1.y = Screen.height - posReescale.y;
		
		posReescale = cameraGUI.WorldToScreenPoint(transform.position + new Vector3(0.2119911f * scaleMultiplier, 0.009956837f, 0));
		rect3.x = posReescale.x;
		rect3.y = Screen.height - posReescale.y;


		att_rifle.text = papa.DamageInfantry(1).ToString();
		
		// Negative XP is shown as an empty bar.
		XP = Mathf.Max(papa.xp, 0);
		ammo = papa.ammo;				 
		fuel = papa.fuel;

		if(papa.Level == 0)
		{
			LevelUp = papa.level1;
		}
		else if(papa.Level == 1)
		{
			LevelUp = papa.level2;
		}
		else if(papa.Level == 2)
		{
			LevelUp = papa.level3;
		}
		else
		{
			// With this divisor the bar is practically empty, e.g. 500 / 2147483647 * 66 is well
			// below a pixel.
			LevelUp = int.MaxValue; // Cannot level again
		}

		UnitSize =  papa.unitSize;

		// Bar width is fraction times full width, e.g. ammo 3 of maxAmmo 6 with width 66 gives 33
		// px.
		rect1.width = (XP/LevelUp) * width;
		rect2.width =  (ammo/maxAmmo) * width;

		// Only Infantry and Artilery units get a fuel bar; any other type has width 0 and draws
		// nothing.
		if((papa.unitType == WarUnit.UnitType.Infantry) || (papa.unitType == WarUnit.UnitType.Artilery))
		{
			rect3.width =  (fuel/maxFuel) * width;
		}
		else 
		{
			rect3.width = 0f;
		}
	}


	/// <summary>
	/// Index 1 or 2 enables or disables that button; any other index does nothing. The buttons are
	/// looked up again if Awake has not assigned them yet.
	/// </summary>
	public void SetAbility(int index, bool select)
	{
		if(abilButton1 == null)
		{
			abilButton1 = transform.Find("Ability1").GetComponent<tk2dUIItem>();
			abilButton2 = transform.Find("Ability2").GetComponent<tk2dUIItem>();
		}

		if(index == 1)
		{
			abilButton1.Enable(select);
		}
		else if(index == 2)
		{
			abilButton2.Enable(select);
		}
	}

	void UpdateTooltipInfo()
	{

	}


	/// <summary>
	/// Utils gets the current screen size before every scaledRect call. Each group rect has the
	/// bar's computed width while the texture inside is drawn full width, so only the filled part
	/// shows; x1 and y1 shift all three bars.
	/// </summary>
	void OnGUI()
	{
		Utils.customHeight = Screen.height;
		Utils.customWidth = Screen.width;

		float resizeStuff = 1f;

        GUI.BeginGroup (Utils.scaledRect(rect1.x * resizeStuff + x1, rect1.y + y1, rect1.width * resizeStuff, rect1.height * resizeStuff));
			GUI.DrawTexture (Utils.scaledRect(0, 0, width * resizeStuff, 6 * resizeStuff), aTexture, ScaleMode.ScaleAndCrop, true, 0.0F);
		GUI.EndGroup();

		GUI.BeginGroup (Utils.scaledRect(rect2.x * resizeStuff + x1, rect2.y + y1, rect2.width * resizeStuff, rect2.height * resizeStuff));
			GUI.DrawTexture (Utils.scaledRect(0, 0, width * resizeStuff, 6 * resizeStuff), aTexture, ScaleMode.ScaleAndCrop, true, 0.0F);
		GUI.EndGroup();

		GUI.BeginGroup (Utils.scaledRect(rect3.x * resizeStuff + x1, rect3.y + y1, rect3.width * resizeStuff, rect3.height * resizeStuff));
			GUI.DrawTexture (Utils.scaledRect(0, 0, width * resizeStuff, 6 * resizeStuff), aTexture, ScaleMode.ScaleAndCrop, true, 0.0F);
		GUI.EndGroup();
	}
}
