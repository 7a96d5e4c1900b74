/*
 * Pairs a survivor name with a Weapon. CloneTo copies both into another instance by plain
 * assignment.
 */
using UnityEngine;

public class EquippedSurvivor
{
    private string survivorName;
    private Weapon weapon;

    public string SurvivorName
    {
        get { return survivorName; }
        set { survivorName = value; }
    }

    public Weapon Weapon
    {
        get { return weapon; }
        set { weapon = value; }
    }
	
	public void CloneTo(EquippedSurvivor other)
	{
		other.Weapon = Weapon;
		other.SurvivorName = SurvivorName;
	}
}
