using UnityEngine;

// Used for items that can be found during the stand season.
public class FoundItem : MonoBehaviour
{
	public Texture2D panelTexture;
	public string audioClipName;
	public string itemName;
	public int numHitPointsAdded = 0;
	public float accuracyChange = 0;
	public float findChancePerDay;
	public int minFindDay;
	public float reloadTimeChange = 0;
	
	private void Start()
	{		
	}
	
	private void Update()
	{
	}
}
