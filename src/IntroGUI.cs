using UnityEngine;

/// <summary>
/// Draw the intro screen. After the globals are initialized, as indicated
/// by having the locale text properly localized, draw the locale-appropriate
/// greeting and launch button. Clicking the launch button starts the
/// interactive city phase of the game.
/// </summary>
public class IntroGUI : MonoBehaviour
{
    public GUIText text;
    private bool isUserFinished;
    private int numFramesPassed;

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = 0;
    }
	
	void Update ()
    {
        // This is a convenient way to quit without going out of fullscreen mode
        // (desirable mostly for debugging).
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
        
        if(Input.GetMouseButtonUp(0))
        {
            text.text = Globals.Instance.localization.GetString(Localization.ResourceKey.Loading);
            isUserFinished = true;
        }

        if(isUserFinished)
        {
            // Permit 10 frames for the "Loading" GUI to display before loading the
            // interactive city scene.
            if(++numFramesPassed == 10 && !Application.isLoadingLevel)
            {
                Application.LoadLevel("Globals");
            }
        }
	}
}
