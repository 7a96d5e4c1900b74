/*
 * Builds the victory screen. Start picks a win message from the difficulty band, writes it with
 * the kill total into the stats text and submits the score. On the first Update the full-screen
 * movie starts and the leaderboard is set to open 60 frames later. The Play Again button draws
 * only once showGui is true, which on desktop waits for HandleMovieFinished.
 */
using UnityEngine;

public class VictoryGUI : MonoBehaviour, IMovieListener
{
	public GUIText statsText;
	public MovieController movieController;
	
	private bool hasPlayedVideo = false;
	private bool showGui;
	
	private bool hasShownLeaderboard = false;
	private int showLeaderboardFrame;
	
	public void Start() 
	{
		// Desktop builds hide the GUI until the movie finishes; other deployments show it at once.
		showGui = !(Globals.Instance.deployment == Globals.DeploymentType.DesktopDeployment);

		string outcome = string.Empty;
		// Below 0.9 is easy, 0.9 up to below 1.5 is medium, and 1.5 or more is hard; for example,
		// 1.2 gives WonMedium.
		if (Globals.Instance.Difficulty < 0.9f)
		{
			outcome = Globals.Instance.localization.GetString(Localization.ResourceKey.WonEasy);
		}
		else if (Globals.Instance.Difficulty < 1.5f)
		{
			outcome = Globals.Instance.localization.GetString(Localization.ResourceKey.WonMedium);
		}
		else
		{
			outcome = Globals.Instance.localization.GetString(Localization.ResourceKey.WonHard);
		}
		
		// The n0 format adds group separators and drops decimals, so 12345 kills shows as 12,345
		// in an English culture.
		statsText.text = string.Format("{0}\n\n{1} {2:n0}", outcome, Globals.Instance.localization.GetString(Localization.ResourceKey.ZombiesKilled), Globals.Instance.TotalZombiesKilled);
		Globals.Instance.ScoreManager.SubmitScore();
	}

	private void HandleScoreReported(bool success)
	{
		Debug.Log("Score reported success = " + success);
	}
	
	
	public void Update()
	{
		if (!hasPlayedVideo)
		{
			hasPlayedVideo = true;

            Handheld.PlayFullScreenMovie("YouWin.3gp", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
            showLeaderboardFrame = Time.frameCount + 60;
		}

		// showLeaderboardFrame stays 0 until the movie starts, so the leaderboard can never open
		// before it.
		if (showLeaderboardFrame > 0 && Time.frameCount >= showLeaderboardFrame && !hasShownLeaderboard)
		{
			((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
			hasShownLeaderboard = true;
		}
	}
	
	
	public void OnGUI()
	{
		if (showGui)
		{
			GUI.skin = Globals.Instance.zombieDefenseSkin;
			if (hasPlayedVideo && GUI.Button(Globals.Instance.AdjustRectForFont(new Rect(0.85f * Screen.width, 0.75f * Screen.height, 100, 42)), Globals.Instance.localization.GetString(Localization.ResourceKey.PlayAgain)))
			{
				Globals.Instance.PlayAgain();
			}
		}
	}
	
	
	public void HandleMovieFinished()
	{
        showGui = true;
	}
}
