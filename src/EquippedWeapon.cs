/*
 * Holds a weapon's name and firing settings: shots and timing per burst, spread, damage, bursts
 * per clip and a sound name.
 */
using UnityEngine;

public class EquippedWeapon
{
	private string weaponName;

	public int numShotsPerBurst;
	public float burstShotTimePeriod;
	public float burstShotSpread;
	public float shotDamage;

	public int numBurstsPerClip;

	public string audioClipName;
	
	public string WeaponName
	{
		get { return weaponName; }
		set { weaponName = value; }
	}
}
