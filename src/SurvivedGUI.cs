/*
 * Shows the end-of-night summary. Start saves, ends the night, writes the title, the nights left
 * and the score, and submits the score. OnGUI offers OK to leave the mode, or a leaderboard button
 * that also leaves the mode and then opens the Play Games leaderboard, signing in first if needed.
 */
using UnityEngine;


public class SurvivedGUI : MonoBehaviour {
	
	public GUIText titleText;
	public GUIText remainingText;
	public GUIText statsText;
	private Rect okRect;
	private Rect leadersRect;

	public void Start() {
		okRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2 - 65, Screen.height - 140, 130, 65));
		leadersRect = Globals.Instance.AdjustRectForFont(new Rect(90, Screen.height - 140, 130, 65));
		Globals.Instance.SaveGame();
		Globals.Instance.EndNight();

		// English titles use ordinals up to 20: first, second and third, then "4th" to "20th". Any
		// other count, including 0 and counts above 20, becomes "night N". Other languages use
		// localized strings.
		if (Globals.Instance.localization.language == SystemLanguage.English) {
			if (Globals.Instance.NightsSurvived == 1) {
				titleText.text = "You survived the first night";
			} else if (Globals.Instance.NightsSurvived == 2) {
				titleText.text = "You survived the second night";
			} else if (Globals.Instance.NightsSurvived == 3) {
				titleText.text = "You survived the third night";
			} else if (Globals.Instance.NightsSurvived > 3 && Globals.Instance.NightsSurvived < 21) {
				titleText.text = "You survived the " + Globals.Instance.NightsSurvived + "th night";
			} else {
				titleText.text = "You survived night " + Globals.Instance.NightsSurvived;
			}
		} else {
			if (Globals.Instance.NightsSurvived == 1) {
				titleText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.SurvivedFirstNight);
			} else {
				titleText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.NightsSurvived) + " " + Globals.Instance.NightsSurvived; 
			}
		}
		
		// Counts down to night 20. Example: after 18 nights, 2 remain and the formatted string is
		// used. After 19 or more nights, the single-night message is shown.
		int nightsRemaining = 20 - Globals.Instance.NightsSurvived;

		if (nightsRemaining <= 1) {
			remainingText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.OnlyOneMoreNight);
		} else {
			remainingText.text = string.Format(Globals.Instance.localization.GetString(Localization.ResourceKey.NightsRemainingUntilRescue), nightsRemaining);
		}
		
		statsText.text = string.Format("Score: {0:n0}", Globals.Instance.ScoreManager.Score);
		
		Globals.Instance.ScoreManager.SubmitScore();
	}

	public void Update() {

	}
		
	public void OnGUI() {
		GUI.skin = Globals.Instance.zombieDefenseSkin;

		if (GUI.Button(okRect, "OK")) {
			Globals.Instance.EndCurrentGameMode();
		}
		
		if (GUI.Button(leadersRect, Globals.Instance.Localization.GetString(Localization.ResourceKey.Leaderboards))) {
			Globals.Instance.EndCurrentGameMode();
			
			// The leaderboard is opened only after a successful sign-in. The cast requires the
			// active social platform to be the Play Games platform.
			if(!Social.localUser.authenticated) {
				Social.localUser.Authenticate(delegate(bool success) {
					if(success) {
						((GooglePlayGames.PlayGamesPlatform) Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
					}
				});
			} else {
				((GooglePlayGames.PlayGamesPlatform) Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
			}
		}
	}
}
