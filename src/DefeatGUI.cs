/*
 * Runs the defeat screen. Awake fills in the kill and nights-survived texts and hides them, and
 * Start deletes the saved game and submits the score. Update plays the losing movie and then
 * reveals the results. On Mac deployments the reveal waits for the movie controller to call
 * HandleMovieFinished; on other deployments it is scheduled 60 frames after the movie call. Once
 * the results are revealed, OnGUI draws a Play Again button that hands control to
 * Globals.PlayAgain.
 */
using UnityEngine;

public class DefeatGUI : MonoBehaviour, IMovieListener
{
	public GUIText statsText;
	public GUIText nightsText;
	public GameObject background;
	public MovieController movieController;

	private bool hasPlayedVideo = false;
	private bool showGui = false;
	private Rect playAgainButtonRect;
	private bool hasShownLeaderboard = false;
	private int showResultsFrame = -1;

	public void Awake()
	{		
		if (Globals.Instance.deployment == Globals.DeploymentType.Mac)
		{
	        // Only Mac registers for the finished callback; other deployments rely on the frame
	        // delay set in Update.
	        movieController.SetListener(this);
		}
		
        // The n0 format groups digits and shows no decimals, so 12345 reads as 12,345 under an
        // English culture.
        statsText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.ZombiesKilled) + 
				string.Format(" {0:n0}", Globals.Instance.TotalZombiesKilled);
		if (Globals.Instance.NightsSurvived == 11)
		{
			 nightsText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.NightsSurvived) + " 1 1";
		}
		else
		{
        	nightsText.text = Globals.Instance.localization.GetString(Localization.ResourceKey.NightsSurvived) +
				" " + Globals.Instance.NightsSurvived;
		}
		background.SetActive(false);
		statsText.gameObject.SetActive(false);
		nightsText.gameObject.SetActive(false);
	}

	public void Start()
	{
		playAgainButtonRect = Globals.Instance.AdjustRectForFont(new Rect(0.75f * Screen.width, 0.73f * Screen.height, 90, 62));
		
		Globals.Instance.DeleteSavedGame();
		
		// Submit leaderboard
        Globals.Instance.ScoreManager.SubmitScore();
	}
	
	public void Update()
	{
		if (!hasPlayedVideo)
		{
	        // This call repeats each frame until hasPlayedVideo is set. Non-Mac deployments set it
	        // right away, while Mac waits for HandleMovieFinished.
	        Handheld.PlayFullScreenMovie("YouLose.3gp", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
			if (Globals.Instance.deployment != Globals.DeploymentType.Mac)
			{
				hasPlayedVideo = true;
				showResultsFrame = Time.frameCount + 60;
			}
		}
		else if (showResultsFrame > 0 && Time.frameCount >= showResultsFrame)
		{
			// The leaderboard opens at most once, and only for an authenticated user; the results
			// then stay enabled on every later frame.
			if (!hasShownLeaderboard && Social.localUser.authenticated)
			{
	        	((GooglePlayGames.PlayGamesPlatform) Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
				hasShownLeaderboard = true;
			}
					
			background.SetActive(true);
			statsText.gameObject.SetActive(true);
			nightsText.gameObject.SetActive(true);
			showGui = true;
		}
	}

	public void OnGUI()
	{
		if (showGui)
		{
			GUI.skin = Globals.Instance.zombieDefenseSkin;
			
			if (hasPlayedVideo)
			{
				if (GUI.Button(playAgainButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.PlayAgain)))
				{
					Globals.Instance.PlayAgain();
				}
			}
		}
	}
	
	public void HandleMovieFinished()
	{
		hasPlayedVideo = true;
		// Schedules the results for the next frame, so Update reveals them.
		showResultsFrame = Time.frameCount + 1;
	}
}
