/*
 * Starts a spongecake placement when an on-screen GUITexture is tapped during the prepare mode.
 * Start scales the texture's pixel inset on screens wider than 1024 pixels. Update caches the
 * texture's screen rect once and hit-tests mouse presses against it. OnMouseDown hands the prepare
 * GUI either a fresh copy of the prefab or this object itself.
 */
using UnityEngine;

public class SpongecakePlacementDragSource : MonoBehaviour
{
	void Start ()
	{
		if (Screen.width > 1024)
		{
			// At 2048 pixels wide the multiplier is 2, doubling both the inset's position and its
			// size.
			float multiplier = (float)Screen.width / 1024;
			GetComponent<GUITexture> ().pixelInset = new Rect (GetComponent<GUITexture> ().pixelInset.x*multiplier, GetComponent<GUITexture> ().pixelInset.y*multiplier, GetComponent<GUITexture> ().pixelInset.width*multiplier, GetComponent<GUITexture> ().pixelInset.height*multiplier);
		}
	}
	
	public GameObject spongecakeToInstantiate;
	
	private Rect rect;
	private bool isFirstUpdate = true;
	
	void Update ()
	{
		if (isFirstUpdate)
		{
			// Start runs before the first Update, so this rect already includes the scaled inset.
			rect = GetComponent<GUITexture> ().GetScreenRect ();
			isFirstUpdate = false;
		}
		
		// Presses are ignored while deployment is None, and the bounds check below includes the
		// rect's edges.
		if (Globals.Instance.deployment != Globals.DeploymentType.None && Input.GetMouseButtonDown (0))
		{
			if (Input.mousePosition.x >= rect.xMin &&
			    Input.mousePosition.y >= rect.yMin &&
			    Input.mousePosition.x <= rect.xMax &&
			    Input.mousePosition.y <= rect.yMax)
			{
				OnMouseDown ();
			}
		}
	}
	
	public void OnMouseDown ()
	{
		if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare
		    && Globals.Instance.NumSpongecakesToPlace > 0)
		{
			GameObject spongecake = null;
			if (spongecakeToInstantiate != null)
			{
				spongecake = Instantiate (spongecakeToInstantiate) as GameObject;
				// Just temporary, so the position doesn't trigger the building ghost to get invalid and go red.
				spongecake.transform.position = new Vector3 (-1000, -1000, -1000);
			}
			else
			{
				// With no prefab assigned, this button object itself is what gets placed.
				spongecake = gameObject;
			}
			
			DefenseModeGlobals.Instance.PrepareGUI.BeginSpongecakePlacement (spongecake);
		}
	}
}
