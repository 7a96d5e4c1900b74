/*
 * Lights a molotov: a tap released on this icon during Defend, with Oma alive and molotovs left,
 * spends one and sets DefenseModeGlobals.isMolotovLit, so that the next tap on the field makes Oma
 * throw there.
 */
using UnityEngine;

public class BurnButton : MonoBehaviour {
	
	public void Update () {
		if(Input.GetMouseButtonUp(0) && GetComponent<GUITexture>().GetScreenRect().Contains(Input.mousePosition)) {
			OnMouseDown();
		}
	}
	
	public void OnMouseDown() {
		if(Globals.Instance.CurrentGameMode == Globals.GameMode.Defend &&
			Globals.Instance.IsAlive("Oma") &&
			Globals.Instance.NumMolotovsToThrow > 0 &&
			!DefenseModeGlobals.Instance.isMolotovLit) {
			
			Globals.Instance.NumMolotovsToThrow--;
			DefenseModeGlobals.Instance.isMolotovLit = true;
		}
	}
}
