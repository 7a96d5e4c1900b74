/*
 * The menu that the Menu key loads over the game: one button that returns to the game.
 */
using UnityEngine;

public class MenuGUI : MonoBehaviour {
	
	public void OnGUI() {
		GUI.skin = Globals.Instance.zombieDefenseSkin;
		if(GUI.Button(new Rect(Screen.width / 2f - 60, Screen.height / 2f - 30, 120, 60),
			Globals.Instance.localization.GetString(Localization.ResourceKey.ResumeGame))) {
			Globals.Instance.HandleMenuDismissed();
			Destroy(gameObject);
		}
	}
}
