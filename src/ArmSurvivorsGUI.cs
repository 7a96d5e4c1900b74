/*
 * Runs the screen where living survivors are armed before a battle. Start sizes the panels, places
 * survivors, gives any unarmed survivor a default weapon, restores the saved assignments and
 * builds the weapon list. The list holds only weapons still in stock and shows three at a time in
 * fixed panels. Update tests each click, scaled into the rect space, against the scroll and Done
 * rects. Done saves every survivor's weapon to Globals and ends the mode. Weapon counts are shared
 * state: the ArmableSurvivor.Weapon setter changes them, so the list is rebuilt after each
 * assignment to drop weapons that reach zero.
 */
using UnityEngine;
using System.Collections;

public class ArmSurvivorsGUI : MonoBehaviour
{

	/// <summary>
	/// Three panel textures; UpdateScroll uses indices 0 to 2.
	/// </summary>
	public GUITexture[] listItemGUITextures;
	/// <summary>
	/// Index in weapons of the weapon in the first panel. Update keeps it between 0 and
	/// weapons.Length - 3.
	/// </summary>
	int scrollIndex=0;
	Weapon[] weapons;
	/// <summary>
	/// The weapon shown in each panel, or null when that panel is empty.
	/// </summary>
	Weapon[] weaponsVisualOrder = new Weapon[3];

	/// <summary>
	/// Holds only survivors that Globals reports alive, so lookups and saving skip dead ones.
	/// </summary>
	private ArrayList armableSurvivors = new ArrayList();
	Rect  rectScrollUp;
	Rect  rectScrollDown;
	Rect  rectDone;
	bool  isScrollEnabled;
	public string defaultWeaponName;
	bool isOver = false;

	public GUIText item1QtyText;
	public GUIText item2QtyText;
	public GUIText item3QtyText;

	public AudioSource armSoundSource;

	/// <summary>
	/// Set in Awake and cleared in OnDisable, so Instance is null while this component is disabled.
	/// </summary>
	private static ArmSurvivorsGUI instance;
	
	public static ArmSurvivorsGUI Instance { get { return instance; } }
	
	public void Awake() {
		instance = this;
	}
	
	public void OnDisable() {
		instance = null;
	}
	
	/// <summary>
	/// Scans every weapon without stopping early, so the last one whose name starts with ".22"
	/// wins. The assignment goes through the setter, which takes one from that weapon's count.
	/// </summary>
	private void AssignDefaultWeapon( ArmableSurvivor survivor ) {
		Weapon defaultWeapon = null;
		foreach ( Weapon weapon in Globals.Instance.Weapons ) {
			if ( weapon.weaponName.StartsWith( ".22") ) {
				defaultWeapon = weapon;
			}
		}
		if ( defaultWeapon == null ) {
			Debug.LogError( "Failed to find default weapon" );
		}
		else {
			survivor.Weapon = defaultWeapon;
		}
	}
	
	// Use this for initialization
	public void Start ()
	{
		// On screens wider than 900 px, each panel becomes a 180 px square centred on its anchor,
		// and survivor objects are doubled in size further down.
		if (Screen.width > 900) {
			GameObject b= GameObject.Find("/Item1Panel");
			b.GetComponent<GUITexture>().pixelInset = new Rect(-90,-90,180,180);
			b= GameObject.Find("/Item2Panel");
			b.GetComponent<GUITexture>().pixelInset = new Rect(-90,-90,180,180);
			b= GameObject.Find("/Item3Panel");
			b.GetComponent<GUITexture>().pixelInset = new Rect(-90,-90,180,180);
		}

		// Reposition survivors
		Vector3 o = survivorsCamera.ScreenToWorldPoint( new Vector3 ( Screen.width * 0.82f, Screen.height * 0.68f, survivorsCamera.nearClipPlane ) );
		// The point is projected at near-plane depth, then its z is forced to 1. Candi sits at 82%
		// of the width and 68% of the height, Oma at 82% and 27%.
		o.z = 1.0f;
		candi.transform.position = o;

		o = survivorsCamera.ScreenToWorldPoint( new Vector3 ( Screen.width * 0.82f, Screen.height * 0.27f, survivorsCamera.nearClipPlane ) );
		o.z = 1.0f;
		oma.transform.position = o;

		// Maintain reference to back
		GameObject backImageGameObject=GameObject.Find("/BackImage");
		// Cached for Update, which swaps its colour every frame.
		backImage=(GUITexture)backImageGameObject.GetComponent(typeof(GUITexture));
		
		normalBackImageColor=backImage.color;
		// Each channel is divided by 3 with full alpha, so (0.9, 0.6, 0.3) becomes (0.3, 0.2, 0.1,
		// 1). It is used while help is showing.
		darkBackImageColor = new Color(normalBackImageColor.r/3f, normalBackImageColor.g/3f, normalBackImageColor.b/3f, 1f);
		// Dead survivors are deactivated here. HandleMojoChanged reads activeSelf to hide their
		// mojo bars.
		foreach ( GameObject item in armableSurvivorObjects ) {
			
			if (Screen.width > 900) {
				item.transform.localScale = new Vector3(2,2,1);
			}

			ArmableSurvivor a = (ArmableSurvivor)item.GetComponent(typeof(ArmableSurvivor));
			if ( Globals.Instance.IsAlive( a.survivorName ) ) {
				this.armableSurvivors.Add(a);
				if ( a.Weapon == null ) {
					AssignDefaultWeapon( a );
				}
			}
			else {
				item.SetActive( false );
			}
		}

		// Built after the default weapons are assigned, because those assignments lower counts and
		// a weapon at zero must drop out of the list.
		BuildWeaponList();

		// Set up bounds for scrolling.
		this.rectScrollUp = new Rect( );
		// These bounds are in the same space as the scaled mouse position in Update. Scroll-up
		// covers y 256 to 283 and scroll-down covers y 6 to 35, both over x 32 to 158.
		rectScrollUp.xMin = 32f;
		rectScrollUp.yMin = 256f;
		rectScrollUp.xMax = 158f;
		rectScrollUp.yMax = 283f;

		this.rectScrollDown = new Rect( );
		rectScrollDown.xMin = 32f;
		rectScrollDown.yMin = 6f;
		rectScrollDown.xMax = 158f;
		rectScrollDown.yMax = 35f;

		// Set up bounds for DONE button.
		this.rectDone = new Rect( );
		rectDone.xMin = 373f;
		rectDone.yMin = 280f;
		rectDone.xMax = 472f;
		rectDone.yMax = 314f;

		// Process the assignment data.
		foreach ( EquippedSurvivor es in Globals.Instance.EquippedSurvivors ) {
			Assign( es.SurvivorName, es.Weapon );
		}
		
		HandleMojoChanged();
	}

	public bool ScrollEnabled {
		get {
			return isScrollEnabled;
		}
		set {
			this.isScrollEnabled = value;
		}
	}


	/// <summary>
	/// Linear search returning the first survivor with that name, or null. Dead survivors are not
	/// in the list, so they return null.
	/// </summary>
	private ArmableSurvivor FindSurvivor( string survivorName ) {
		ArmableSurvivor survivor = null;
		foreach ( ArmableSurvivor item in this.armableSurvivors ) {
			if ( item.survivorName == survivorName ) {
				survivor = item;
				break;
			}
		}
		return survivor;
	}

	/// <summary>
	/// Each assignment that succeeds plays the arm sound and rebuilds the list, because the setter
	/// has changed inventory counts.
	/// </summary>
	private void Assign( string survivorName, Weapon weapon ) {
		if ( weapon.NumInInventory > 0 ) {
			ArmableSurvivor a = FindSurvivor( survivorName );
			if ( a != null && weapon.isFoundItem == false ) {
				a.Weapon = weapon;
				HandleWeaponAssignmentChanged();
			}
		}
	}

	/// <summary>
	/// Zero-count weapons are gathered first and removed afterwards, because removing from an
	/// ArrayList while a foreach walks it throws. The Globals order is kept, and scrolling turns on
	/// only when more than three weapons remain.
	/// </summary>
	private void BuildWeaponList() {
		ArrayList tempWeapons = new ArrayList();
		foreach ( Weapon weapon in Globals.Instance.Weapons ) {
			tempWeapons.Add (weapon);
		}
		ArrayList emptyWeapons = new ArrayList();
		foreach (Weapon w in tempWeapons) {
			if ( w.NumInInventory == 0) {
				emptyWeapons.Add (w);
			}
		}
		foreach (Weapon emptyWeapon in emptyWeapons) {
			tempWeapons.Remove (emptyWeapon);
		}
		weapons = new Weapon[ tempWeapons.Count ];
		int i = 0;
		foreach ( Weapon weap in tempWeapons ) {
			weapons[i++] = weap;
		}
		this.ScrollEnabled = (this.weapons.Length > 3);
		
		UpdateScroll();
	}

	/// <summary>
	/// Projects each survivor to the screen, ignores depth and returns the nearest one strictly
	/// within radius, or null. Because the running minimum starts at radius + 1, any hit inside the
	/// radius replaces it. With radius 50 and distances 30 and 40, the survivor at 30 is returned.
	/// </summary>
	public ArmableSurvivor GetSurvivorNearScreenPoint( Vector3 screenPoint, float radius ) {
		screenPoint.z = 0;
		ArmableSurvivor selectedSurvivor = null;
		float smallestDistance = radius + 1;
		foreach ( ArmableSurvivor item in armableSurvivors ) {
			Vector3 pt = this.survivorsCamera.WorldToScreenPoint( item.transform.position );
			pt.z = 0;
			Vector3 t = screenPoint - pt;
			float l = t.magnitude;
			if ( l < radius && l < smallestDistance ) {
				smallestDistance = l;
				selectedSurvivor = item;
			}
		}
		return selectedSurvivor;
	}
	
	/// <summary>
	/// Filled lazily by HandleMojoChanged from objects Survivor1 to Survivor4.
	/// </summary>
	private GUITexture[] mojoLevels = new GUITexture[4];
	private GUITexture[] mojoBkgs = new GUITexture[4];
	private GUIText[] mojoLabels = new GUIText[4];
	/// <summary>
	/// HandleMojoChanged pairs indices 0 to 3 with Token, Candi, Oma and Zed mojo in that order, so
	/// this array needs at least four entries in that order.
	/// </summary>
	public GameObject[] armableSurvivorObjects;
	public Camera survivorsCamera;
	
	public GameObject candi;
	public GameObject token;
	public GameObject zed;
	public GameObject oma;

	/// <summary>
	/// A null first slot marks the first call and triggers the scene lookups. Mojo is divided by
	/// 100 to give a fill fraction.
	/// </summary>
	public void HandleMojoChanged() {
		if ( mojoLevels[0] == null ) {
			mojoLevels[0] = 	GameObject.Find("/Survivor1MojoLevel").GetComponent<GUITexture>();
			mojoLevels[1] = 	GameObject.Find("/Survivor2MojoLevel").GetComponent<GUITexture>();
			mojoLevels[2] = 	GameObject.Find("/Survivor3MojoLevel").GetComponent<GUITexture>();
			mojoLevels[3] = 	GameObject.Find("/Survivor4MojoLevel").GetComponent<GUITexture>();

			mojoBkgs[0] = GameObject.Find("/Survivor1MojoBkg").GetComponent<GUITexture>();
			mojoBkgs[1] = GameObject.Find("/Survivor2MojoBkg").GetComponent<GUITexture>();
			mojoBkgs[2] = GameObject.Find("/Survivor3MojoBkg").GetComponent<GUITexture>();
			mojoBkgs[3] = GameObject.Find("/Survivor4MojoBkg").GetComponent<GUITexture>();

			mojoLabels[0] = GameObject.Find("/Survivor1Accuracy").GetComponent<GUIText>();
			mojoLabels[1] = GameObject.Find("/Survivor2Accuracy").GetComponent<GUIText>();
			mojoLabels[2] = GameObject.Find("/Survivor3Accuracy").GetComponent<GUIText>();
			mojoLabels[3] = GameObject.Find("/Survivor4Accuracy").GetComponent<GUIText>();

		}
		
		if ( armableSurvivorObjects[0].activeSelf ) {
			UpdateVisualMojoLevel(mojoLevels[0], Globals.Instance.TokenMojo / 100.0f );
		}
		else {
			// Hides the label, background and bar together for a survivor that was deactivated.
			mojoLabels[0].enabled = mojoBkgs[0].enabled = mojoLevels[0].enabled = false;
		}
		if ( armableSurvivorObjects[1].activeSelf ) {
			UpdateVisualMojoLevel(mojoLevels[1], Globals.Instance.CandiMojo / 100.0f );
		}
		else {
			mojoLabels[1].enabled = mojoBkgs[1].enabled = mojoLevels[1].enabled = false;
		}
		if ( armableSurvivorObjects[2].activeSelf ) {
			UpdateVisualMojoLevel(mojoLevels[2], Globals.Instance.OmaMojo / 100.0f );
		}
		else {
			mojoLabels[2].enabled = mojoBkgs[2].enabled = mojoLevels[2].enabled = false;
		}
		if ( armableSurvivorObjects[3].activeSelf ) {
			UpdateVisualMojoLevel(mojoLevels[3], Globals.Instance.ZedMojo / 100.0f );
		}
		else {
			mojoLabels[3].enabled = mojoBkgs[3].enabled = mojoLevels[3].enabled = false;
		}
	}
	
	/// <summary>
	/// The bar height is the fraction times 74 px. Mojo 50 gives 0.5 and a 37 px bar, and values
	/// over 100 draw taller than 74.
	/// </summary>
	private void UpdateVisualMojoLevel( GUITexture levelTexture, float level ) {
		Rect inset = levelTexture.pixelInset;
		inset.height = level * 74;
		levelTexture.pixelInset = inset;
		
	}
	
	// Update is called once per frame
	public void Update ()
	{
		// While help is visible the background is darkened and clicks are not processed.
		if ( Globals.Instance.IsHelpVisible ) {
			backImage.color = darkBackImageColor;
		}
		else {
			this.backImage.color = normalBackImageColor;
			if (Input.GetMouseButtonDown (0)) {
				// The mouse is scaled by the Globals factors so that it matches the fixed rects
				// set in Start.
				Vector3 mousePosition = new Vector3 (
					Input.mousePosition.x* Globals.Instance.MouseWidthFactor,
					Input.mousePosition.y* Globals.Instance.MouseHeightFactor,
					Input.mousePosition.z);
				if ( mousePosition.x >= rectScrollUp.xMin && mousePosition.y >= rectScrollUp.yMin && mousePosition.x <= rectScrollUp.xMax && mousePosition.y <= rectScrollUp.yMax) {
					// Scrolling up stops at 0.
					if ( --scrollIndex < 0 ) {
						scrollIndex = 0;
					}
					UpdateScroll();
				} else if ( mousePosition.x >= rectScrollDown.xMin && mousePosition.y >= rectScrollDown.yMin && mousePosition.x <= rectScrollDown.xMax && mousePosition.y <= rectScrollDown.yMax) {
					// The cap keeps the last panel on the last weapon. With 5 weapons the highest
					// index is 2, showing indices 2 to 4. With fewer than 3 weapons the cap goes
					// negative and is raised to 0.
					if ( ++scrollIndex > weapons.Length - 3 ) {
						scrollIndex = weapons.Length - 3;
						if ( scrollIndex < 0 ) {
							scrollIndex = 0;
						}
					}
					UpdateScroll();
				}
				// Done is checked on its own rather than as an else branch. It saves each living
				// survivor and fills an empty weapon slot from defaultWeaponName through the
				// setter, which also takes one from that weapon's count.
				if ( mousePosition.x >= rectDone.xMin && mousePosition.y >= rectDone.yMin && mousePosition.x <= rectDone.xMax && mousePosition.y <= rectDone.yMax) {
					// Save the assignments for the next battle.
					foreach ( ArmableSurvivor survivor in armableSurvivors ) {
						EquippedSurvivor equippedSurvivor = new EquippedSurvivor();
						equippedSurvivor.SurvivorName = survivor.survivorName;
						if ( survivor.Weapon == null ) {
							survivor.Weapon = Globals.Instance.GetWeapon( defaultWeaponName );
						}
						equippedSurvivor.Weapon = survivor.Weapon;
						Globals.Instance.RegisterEquippedSurvivor( equippedSurvivor );
					}
					Globals.Instance.EndCurrentGameMode();
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the list because the assignment that triggered this changed inventory counts.
	/// </summary>
	public void HandleWeaponAssignmentChanged() {
		armSoundSource.PlayOneShot(armSoundSource.clip);
		BuildWeaponList();
	}
	
	/// <summary>
	/// Zeroing the count makes BuildWeaponList drop the item.
	/// </summary>
	public void RemoveFoundItem(Weapon theFoundItem) {
		// Prep for next session.
		theFoundItem.NumInInventory = 0;
		this.BuildWeaponList();
	}
	
	/// <summary>
	/// Valid indices are 0 to 2. An empty panel returns null.
	/// </summary>
	public Weapon GetWeaponByVisibleIndex( int index ) {
		return this.weaponsVisualOrder[index];
	}
	
	/// <summary>
	/// Panel k shows weapons[scrollIndex + k] when it exists and is hidden otherwise. The quantity
	/// label appears as "X n" only when the count is above 1.
	/// </summary>
	private void UpdateScroll() {
		if ( weapons.Length > scrollIndex ) {
			listItemGUITextures[0].enabled = true;
			listItemGUITextures[0].texture = weapons[scrollIndex].panelTexture;
			weaponsVisualOrder[0] = weapons[scrollIndex];
			if(weapons[scrollIndex].NumInInventory > 1 ){
				item1QtyText.text="X "+weapons[scrollIndex].NumInInventory;
				item1QtyText.enabled=true;
			}else{
				item1QtyText.enabled=false;
			}
		}
		else {
			listItemGUITextures[0].enabled = false;
			weaponsVisualOrder[0] = null;
			item1QtyText.enabled=false;
		}
		if ( weapons.Length > scrollIndex + 1 ) {
			listItemGUITextures[1].enabled = true;
			listItemGUITextures[1].texture = weapons[scrollIndex + 1].panelTexture;
			weaponsVisualOrder[1] = weapons[scrollIndex + 1];
			if(weapons[scrollIndex+1].NumInInventory > 1 ){
				item2QtyText.text="X "+weapons[scrollIndex+1].NumInInventory;
				item2QtyText.enabled=true;
			}else{
				item2QtyText.enabled=false;
			}
		}
		else {
			listItemGUITextures[1].enabled = false;
			weaponsVisualOrder[1] = null;
			item2QtyText.enabled=false;
		}
		if ( weapons.Length > scrollIndex + 2 ) {
			listItemGUITextures[2].enabled = true;
			listItemGUITextures[2].texture = weapons[scrollIndex + 2].panelTexture;
			weaponsVisualOrder[2] = weapons[scrollIndex + 2];
			if(weapons[scrollIndex+2].NumInInventory > 1 ){
				item3QtyText.text="X "+weapons[scrollIndex+2].NumInInventory;
				item3QtyText.enabled=true;
			}else{
				item3QtyText.enabled=false;
			}
		}
		else {
			listItemGUITextures[2].enabled = false;
			weaponsVisualOrder[2] = null;
			item3QtyText.enabled=false;
		}
	}

	private GUITexture backImage;
	private Color normalBackImageColor;
	private Color darkBackImageColor;
}
