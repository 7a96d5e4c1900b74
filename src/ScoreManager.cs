/*
 * Keeps the running score, adds kill points, shows them in an optional GUIText and sends the total
 * to the active social platform's leaderboard. The handler subscribed in Start reacts to game-mode
 * changes: any mode other than Defend detaches the display, Victory adds 1000, and NewOrLoad sets
 * the score back to zero.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	private int score;
	private GUIText output;
	
	/// <summary>
	/// Assigning a non-null text shows the current score at once. Assigning null detaches the
	/// display, so later kills change only the number.
	/// </summary>
	public GUIText Output {
		get { return output; }
		set {
			output = value;
			if (output != null) {
				UpdateDisplay();
			}
		}
	}

	private void Start() {
		Globals.Instance.OnGameModeChanged += delegate(Globals.GameMode newGameMode) {

			if(newGameMode != Globals.GameMode.Defend) {
				Output = null;
			}

			if(newGameMode == Globals.GameMode.Victory) {
				score += 1000;
			}

			if(newGameMode == Globals.GameMode.NewOrLoad) {
				score = 0;
			}
		};
	}

	public void Reset() {
		score = 0;
	}

	public int Score {
		get { return score; }
		set { score = value; }
	}

	/// <summary>
	/// When the user is not signed in, this authenticates first and calls itself again only on
	/// success, so a failed sign-in submits nothing.
	/// </summary>
	public void SubmitScore() {
		if(!Social.localUser.authenticated) {
			Social.localUser.Authenticate(delegate(bool success) {
				Debug.Log("Login success " + success);

				if(success) {
					SubmitScore();
				}
			});
			return;
		}

		Social.ReportScore(score, "YOUR_LEADERBOARD_ID", delegate(bool success) {
		});
	}

	public void HandleZombieKilled() {
		score++;
		UpdateDisplay();
	}

	/// <summary>
	/// A burn is worth 2 points, while a plain kill or a blast is worth 1 each.
	/// </summary>
	public void HandleZombieBurned() {
		score += 2;
		UpdateDisplay();
	}
	
	public void HandleZombieBlownUp() {
		score += 1;
		UpdateDisplay();
	}

	private void UpdateDisplay() {
		if (Output != null) {
			Output.text = string.Format("Score: {0:n0}", score);
		}
	}
}
