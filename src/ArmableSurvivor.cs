/*
 * Represents one survivor on the arming screen. It holds the equipped weapon and keeps weapon
 * inventory counts and the billboard animation category in step with it. Feeding it a consumable
 * plays a clip and changes the matching mojo value in Globals, by an amount that depends on the
 * item and the survivor.
 */
using UnityEngine;

public class ArmableSurvivor : MonoBehaviour {

	public string survivorName;
	public GUIText weaponLabel;
	public GUIText nameLabel;
	public GUIText accuracyLabel;
	public AudioClip acceptBeefJerkySound;
	public AudioClip acceptChocolateSound;
	public AudioClip acceptCigarettesSound;
	public AudioClip acceptEnergyDrinkSound;
	public AudioClip acceptHairCareSound;
	public AudioClip acceptSodaSound;
	public AudioClip acceptVeggiesSound;
	
	/// <summary>
	/// Change this only through the Weapon property, so that inventory counts stay balanced.
	/// </summary>
	private Weapon weapon;
	private BillboardAnimationManager animationManager;
	
	// Use this for initialization
	void Awake () {
		if ( nameLabel != null ) {
			nameLabel.text = this.survivorName;
		}
		// The Weapon setter uses this reference, so a weapon can be assigned only after Awake has
		// run on an object that has a BillboardAnimationManager.
		animationManager = (BillboardAnimationManager)GetComponent(typeof(BillboardAnimationManager));
	}

	// Update is called once per frame
	void Update () {
		// Refreshed every frame, so the label follows any change of weapon.
		weaponLabel.text = weapon == null ? string.Empty : weapon.weaponName;
	}

	public Weapon Weapon {
		get {
			return this.weapon;
		}
		// Assigning the current weapon again does nothing, so counts are not changed twice. A swap
		// returns one of the old weapon and takes one of the new: swapping a pistol at count 0 for
		// a rifle at count 2 leaves 1 and 1. A null weapon shows the Handgun animation.
		set {
			if ( this.weapon != value ) {
				if ( this.weapon != null ) {
					this.weapon.NumInInventory += 1;
				}
				this.weapon = value;
				if ( this.weapon != null ) {
					this.weapon.NumInInventory -= 1;
				}
				this.animationManager.WeaponCategory = (this.weapon == null ? Weapon.WeaponCategory.Handgun : this.weapon.category);
			}
		}
	}

    /// <summary>
    /// Each Accept method plays its clip on the main camera's AudioSource when that clip is set. It
    /// then compares the name exactly, and any unmatched name changes no mojo. Here Zed gains 20
    /// and the others gain 10.
    /// </summary>
    public void AcceptBeefJerky() {
        if (acceptBeefJerkySound != null) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptBeefJerkySound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 20;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 10;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 10;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 10;
		}
    }

    /// <summary>
    /// Candi gains most from chocolate (+30) and Zed least (+2).
    /// </summary>
    public void AcceptChocolate() {
		if ( acceptChocolateSound != null ) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptChocolateSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 2;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 30;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 10;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 20;
		}
	}

    /// <summary>
    /// Cigarettes lower Candi's mojo by 20 and leave Token's unchanged.
    /// </summary>
    public void AcceptCigarettes() {
    	if (acceptCigarettesSound != null) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptCigarettesSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 40;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo -= 20;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 10;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 0;
		}
    }

    public void AcceptEnergyDrink() {
    	if ( acceptEnergyDrinkSound != null ) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptEnergyDrinkSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 10;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 16;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 16;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 20;
		}
    }

    /// <summary>
    /// Hair care lowers Zed's mojo by 10 and gives Candi the largest gain (+40).
    /// </summary>
    public void AcceptHairCare() {
    	if ( acceptHairCareSound != null ) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptHairCareSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo -= 10;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 40;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 10;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 20;
		}
    }

    public void AcceptSoda() {
    	if ( acceptSodaSound != null ) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptSodaSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 10;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 20;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 10;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += 20;
		}
    }
    
    /// <summary>
    /// Veggies lower Token's mojo by 6 and give Oma the largest gain (+20).
    /// </summary>
    public void AcceptVeggies() {
    	if ( acceptVeggiesSound != null ) {
			Camera.main.GetComponent<AudioSource>().PlayOneShot(acceptVeggiesSound);
		}
		if(survivorName == "Zed"){
			Globals.Instance.ZedMojo += 6;
		}else if(survivorName == "Candi"){
			Globals.Instance.CandiMojo += 10;
		}else if(survivorName == "Oma"){
			Globals.Instance.OmaMojo += 20;
		}else if(survivorName == "Token"){
			Globals.Instance.TokenMojo += -6;
		}
    }
}
