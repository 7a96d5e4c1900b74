/*
 * A named survivor that shows its weapon on a child GUIText label and reports its equipment when
 * the game enters Prepare. One delegate instance is created in Awake so the same handler can be
 * removed in OnDisable and again in Start.
 */
using UnityEngine;

public class Survivor : MonoBehaviour {
	public string survivorName;
	
	private BillboardAnimationManager animationManager;
	private Weapon weapon;
	private GUIText label;
	private Globals.GameModeChangeHandler modeChangeHandler;
	private bool isDead;

	public void Awake() {
		if (modeChangeHandler == null) {
			modeChangeHandler = new Globals.GameModeChangeHandler(HandleGameModeChanged);
		}
	}

	public void OnDisable() {
		Globals.Instance.OnGameModeChanged -= modeChangeHandler;
	}

	public bool IsDead {
		get { return isDead; }
		set { isDead = value; }
	}

	public void Start() {
		animationManager = (BillboardAnimationManager) GetComponent(typeof(BillboardAnimationManager));
		// Dead survivors start in the StandLeftEnd pose and live ones in StandLeftRight, and all
		// of them face +x.
		animationManager.CurrentAnimation = isDead ? BillboardAnimation.AnimationName.StandLeftEnd : BillboardAnimation.AnimationName.StandLeftRight;

		Biped b = (Biped) GetComponent(typeof(Biped));
		b.Facing = new Vector3(1, 0, 0);

		label = (GUIText) GetComponentInChildren(typeof(GUIText));

		// Removing the handler before adding it keeps a survivor from being subscribed twice.
		Globals.Instance.OnGameModeChanged -= modeChangeHandler;
		Globals.Instance.OnGameModeChanged += modeChangeHandler;
	}
	
	public void Update() {
		
	}
	
	public Weapon Weapon {
		get { return weapon; }
		set {
			// The label is rewritten only when the weapon actually changes. The label is found in
			// Start, so it must be set before this is used.
			if (value != weapon) {
				weapon = value;

				if(weapon != null) {
					label.text = survivorName + ": "+ weapon.weaponName;
				} else {
					label.text = survivorName;
				}
			}
		}
	}
	
	private void HandleGameModeChanged(Globals.GameMode newGameMode) {
		if (newGameMode == Globals.GameMode.Prepare) {
			EquippedSurvivor es = new EquippedSurvivor();
			es.SurvivorName = survivorName;

			// A survivor with no weapon gets the default weapon named by ArmSurvivorsGUI. The
			// field is assigned directly, not through the property, so the label text stays
			// unchanged.
			if(weapon == null) {
				weapon = Globals.Instance.GetWeapon(ArmSurvivorsGUI.Instance.defaultWeaponName);			
			}

			es.Weapon = weapon;
			
			Globals.Instance.RegisterEquippedSurvivor(es);
		}
	}
}
