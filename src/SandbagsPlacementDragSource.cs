/*
 * On each left click checks whether the mouse is inside this icon's screen rectangle. A hit calls
 * OnMouseDown, which, during Prepare with sandbags left, creates a sandbags obstacle far out of
 * view and passes it to the prepare GUI's BeginObstaclePlacement; Obstacle's drag and drop do the rest.
 */
using UnityEngine;

public class SandbagsPlacementDragSource : MonoBehaviour {
	
	public void Update () {
		if(Input.GetMouseButtonDown(0) && GetComponent<GUITexture>().GetScreenRect().Contains(Input.mousePosition)) {
			OnMouseDown();
		}
	}
	
	public void OnMouseDown() {
		if(Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare &&
			Globals.Instance.NumSandbagsToPlace > 0) {
			
			// The new obstacle starts far out of view, which Obstacle treats as not yet placed.
			GameObject obstacle = DefenseModeGlobals.Instance.PrepareGUI.CreateObstacle(
				DefenseModeGlobals.Instance.sandbagsObstaclePrefab, new Vector3(-1000, -1000, -1000));
			DefenseModeGlobals.Instance.PrepareGUI.BeginObstaclePlacement(obstacle);
		}
	}
}
