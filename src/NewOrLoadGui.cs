/*
 * Shows the title menu, which either resumes the saved game or starts a new one at a chosen
 * difficulty, plus a leaderboard button for signed-in players. OnGUI only records the player's
 * choices in flags. Update acts on those flags on a later frame. It calls LoadGame for a resume,
 * or EndCurrentGameMode once a difficulty has been picked, and hasEnded keeps either call from
 * happening more than once.
 */
using UnityEngine;
using GooglePlayGames;

public class NewOrLoadGUI : MonoBehaviour
{
    bool resumeGame = false;
    bool newGame = false;
    bool hasEnded = false;

    bool hasChosenDifficulty;

    GameObject backgroundObject;

    Rect resumeButtonRect;
    Rect newButtonRect;

    Rect easyButtonRect;
    Rect mediumButtonRect;
    Rect hardButtonRect;

    Rect leadersButtonRect;

    readonly Color whiteColor = new Color(1, 1, 1, 1);

    public void Start()
    {
        // With no saved game there is nothing to resume, so the menu opens directly on the
        // difficulty buttons.
        if (!Globals.Instance.SavedGameExists)
        {
            newGame = true;
        }

        // Expects an object named Background at the scene root. Find returns null otherwise, and
        // the next line then throws.
        backgroundObject = GameObject.Find("/Background");
        backgroundObject.GetComponent<Renderer>().material.color = whiteColor;

        // Screens wider than 600 pixels get larger buttons passed through AdjustRectForFont, while
        // narrower screens use fixed sizes. At 1024×768 the resume rect starts at x 452, y 279
        // before adjustment, and the new-game rect at y 429.
        if (Screen.width > 600)
        {
            resumeButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width * 0.5f - 60, Screen.height / 2f - 105, 120, 60));
            newButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width * 0.5f - 60, Screen.height / 2f + 45, 120, 60));

            easyButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2f - 135, Screen.height / 2f - 216, 270, 84));
            mediumButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2f - 135, Screen.height / 2f - 42, 270, 84));
            hardButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2f - 135, Screen.height / 2f + 132, 270, 84));

            // The leaderboard button sits near the right edge, at the same height as the medium
            // button.
            leadersButtonRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width - 240, Screen.height / 2f - 42, 140, 84));
        }
        else
        {
            resumeButtonRect = new Rect(Screen.width * 0.5f - 50, Screen.height / 2f - 55, 100, 50);
            newButtonRect = new Rect(Screen.width * 0.5f - 50, Screen.height / 2f + 55, 100, 50);

            easyButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f - 110, 260, 65);
            mediumButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f - 10, 260, 65);
            hardButtonRect = new Rect(Screen.width / 2f - 130, Screen.height / 2f + 90, 260, 65);

            leadersButtonRect = new Rect(Screen.width - 150, Screen.height / 2f - 10, 140, 65);
        }
    }

    public void Update()
    {
        if (!hasEnded)
        {
            if (newGame)
            {
                // A new game waits for a difficulty, so the mode ends only after an OnGUI button
                // sets hasChosenDifficulty.
                if (hasChosenDifficulty)
                {
                    Globals.Instance.EndCurrentGameMode();
                    hasEnded = true;
                }
            }
            else if (resumeGame)
            {
                Globals.Instance.LoadGame();
                hasEnded = true;
            }
        }
    }

    public void OnGUI()
    {
        GUI.skin = Globals.Instance.zombieDefenseSkin;

        // The resume and new buttons show only until one of them is pressed.
        if(!newGame && !resumeGame)
        {
            if (GUI.Button(resumeButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.ResumeGame)))
            {
                resumeGame = true;
            }
            if (GUI.Button(newButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.NewGame)))
            {
                newGame = true;
            }
        }

        if (newGame)
        {
            if (!hasChosenDifficulty)
            {
                if (GUI.Button(easyButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.EasyLevel)))
                {
                    // Difficulty is stored on Globals as 0.7, 1.0 or 1.5 for easy, medium and
                    // hard.
                    Globals.Instance.Difficulty = 0.7f;
                    hasChosenDifficulty = true;
                }
                if (GUI.Button(mediumButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.MediumLevel)))
                {
                    Globals.Instance.Difficulty = 1.0f;
                    hasChosenDifficulty = true;
                }
                if (GUI.Button(hardButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.HardLevel)))
                {
                    Globals.Instance.Difficulty = 1.5f;
                    hasChosenDifficulty = true;
                }
            }
        }

        // The leaderboard button appears only for an authenticated social user. The cast below
        // needs PlayGamesPlatform to be the active Social platform.
        if (Social.localUser.authenticated)
        {
            if (GUI.Button(leadersButtonRect, Globals.Instance.localization.GetString(Localization.ResourceKey.Leaderboards)))
            {
                (( GooglePlayGames.PlayGamesPlatform )Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
            }
        }
    }
}
