/*
 * Holds one weapon's firing stats, sounds and inventory count. CreateEquippedWeapon copies the
 * burst-firing subset into a new EquippedWeapon, which then carries the firing data independently
 * of this component.
 */
using UnityEngine;

public class Weapon : MonoBehaviour 
{
	public enum WeaponCategory
	{
		Handgun,Rifle,SMG,Shotgun,None,Fists
	}
	
	public WeaponCategory category;
	public Texture2D panelTexture;
	public string audioClipName;
	public string weaponName;			// used for labeling in-game. 
											// Don't use the game-object name since 
											// non-unique names confuse
	public int numShotsPerBurst;		// for the frame engine
	public float burstShotTimePeriod;	// in secs, between bullet holes in a burst
	public float burstShotSpread;		// in deg, max delta of random direction for hit position
										// with respect to crosshair
	public float shotDamage;			// how big a boo-boo
	public float accuracy;
	public int numBurstsPerClip;		// x per max "ammo stock" to fire
	public float findChancePerDay;		// used to determine how often to find this weapon
										// If we ever have multiple weapons in a category,
										// we'll need to normalize each of them and share
										// an aggregate chance for all in the category
	public int minFindDay;
	public float reloadTime;
	public float normalShotPeriod;		// Time needed between normal shots
	
	public AudioClip fireBurstAudioClip;
 	public AudioClip reloadAudioClip;
	
	public bool isFoundItem;	// Displayed differently in the inventory;
								// allows us to treat the weapon specially
								// when being used in the overall game
	
	private int numInInventory;		// How many of this type do we have?
	
	/// <summary>
	/// Plain pass-through to numInInventory with no clamping, so any value, including a negative
	/// one, is stored as given.
	/// </summary>
	public int NumInInventory
	{
		get
			{
				return numInInventory;
			}
		set
			{
				numInInventory = value;
			}
	}
	
	void Start () 	{	}
	
	void Update () 	{	}
	
	/// <summary>
	/// Each call returns a new EquippedWeapon, so later edits to this component do not reach ones
	/// already created.
	/// </summary>
	public EquippedWeapon CreateEquippedWeapon()
	{
		// Only the name, burst settings, damage, clip size and clip name are copied. Accuracy,
		// reload time, normal shot period and the two AudioClips are not carried over.
		EquippedWeapon equippedWeapon = new EquippedWeapon();
		
		equippedWeapon.WeaponName = weaponName;
		equippedWeapon.numShotsPerBurst = numShotsPerBurst;
		equippedWeapon.burstShotTimePeriod = burstShotTimePeriod;
		equippedWeapon.burstShotSpread = burstShotSpread;
		equippedWeapon.shotDamage = shotDamage;
		equippedWeapon.numBurstsPerClip = numBurstsPerClip;
		equippedWeapon.audioClipName = audioClipName;
		
		return equippedWeapon;
	}
}
