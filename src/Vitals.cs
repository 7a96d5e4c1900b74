/*
 * Holds a character's hit points, accuracy and reload coefficient, which are reset on Start.
 */
using UnityEngine;

public class Vitals : MonoBehaviour 
{	
	public int hitPoints;
	public float shotAccuracy;
	public float reloadSkillCoefficient;
	
	void Start () 
	{
		hitPoints = 100;
		shotAccuracy = 0f;
	
		reloadSkillCoefficient = 1f;
	}
	
	void Update () 
	{
	}
}
