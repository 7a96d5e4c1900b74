/*
 * Scales this icon up on wide screens, then on each left click (while deployment mode isn't None)
 * checks whether the mouse is inside its screen rectangle. A hit calls OnMouseDown, which, during
 * Prepare with bombs left, passes a bomb object to the prepare GUI's BeginBombPlacement.
 */
using UnityEngine;

public class BombPlacementDragSource : MonoBehaviour {
	public GameObject bombToInstantiate;
	
	private Rect rect;
	private bool isFirstUpdate = true;
	
	public void Start() {
		if(Screen.width > 1024) {
			// For example, a width of 2048 gives a scale of 2, doubling the inset's position and
			// size.
			float scale = Screen.width / 1024f;
			GUITexture guiTexture = GetComponent<GUITexture>();
			guiTexture.pixelInset = new Rect(guiTexture.pixelInset.x * scale,
				guiTexture.pixelInset.y * scale,
				guiTexture.pixelInset.width * scale,
				guiTexture.pixelInset.height * scale);
		}
	}
	
	public void Update () {
		if(isFirstUpdate) {
			// The rect is read once, after Start's scaling, and is never recomputed afterwards.
			rect = GetComponent<GUITexture>().GetScreenRect();
			isFirstUpdate = false;
		}
		
		if(Globals.Instance.deployment != Globals.DeploymentType.None) {
			if(Input.GetMouseButtonDown(0)) {
				
				// All four edges count as inside.
				if(Input.mousePosition.x >= rect.xMin) {
					if(Input.mousePosition.y >= rect.yMin) {
						if(Input.mousePosition.x <= rect.xMax) {
							if(Input.mousePosition.y <= rect.yMax) {
								OnMouseDown();
							}
						}
					}
				}	
			}
		}
		
	}
	
	public void OnMouseDown() {
		if(Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare &&
			Globals.Instance.NumBombsToPlace > 0) {
		
			GameObject newBomb = null;
			
			// If a bomb to instantiate was set in the inspector, spawn that.
			// Otherwise default to using this game object.
			if(bombToInstantiate != null) {
				newBomb = GameObject.Instantiate(bombToInstantiate) as GameObject;
				
				// The new bomb starts far out of view.
				newBomb.transform.position = new Vector3(-1000, -1000, -1000);
			}
			else {
				newBomb = this.gameObject;
			}
			
			DefenseModeGlobals.Instance.PrepareGUI.BeginBombPlacement(newBomb);
		}
	}
}
