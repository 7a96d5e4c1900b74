/*
 * Shows and hides a help panel for the current game mode. A left click inside the button's
 * GUITexture opens the panel, and any left click while it is open closes it. Opening the panel
 * dims the scene and hides the button. Closing it restores the light and ambient values that Start
 * captured, so Start has to run before the panel is first shown. Update handles the clicks,
 * LateUpdate copies the visible flag into Globals.Instance.IsHelpVisible, and OnGUI draws a box
 * whose title and text depend on the game mode.
 */
using UnityEngine;

/// <summary>
/// Click to toggle display of help info for the current game mode.
/// </summary>
public class HelpButton : MonoBehaviour
{
    #region Fields
    bool isHelpVisible;

    /// <summary>
    /// A width of zero means the button's screen rectangle has not been measured yet. Update fills
    /// it in from the GUITexture the first time Globals.Instance exists.
    /// </summary>
    Rect rect = new Rect(0, 0, 0, 0);
    Light sceneLight;
    /// <summary>
    /// Intensity of the scene light before any dimming, written back when help is hidden.
    /// </summary>
    float originalLightIntensity;
    /// <summary>
    /// Ambient colour captured in Start and written back when help is hidden.
    /// </summary>
    Color originalAmbientColor;
    int numTimesActivated;

    /// <summary>
    /// Panel rectangles are computed once in Start, so they do not follow later changes in screen
    /// size.
    /// </summary>
    Rect boxRect;
    Rect textRect;

    #endregion

    #region Unity Messages
    public void Start() {
        GameObject lightObj;
        // Looks the light up by name, with a second name as a fallback. If neither object exists,
        // sceneLight stays null and the IsHelpVisible setter changes only the ambient colour.
        lightObj = GameObject.Find("DefaultLight");

        if (lightObj == null) {
            lightObj = GameObject.Find("Directional light");
        }

        if (lightObj != null) {
            sceneLight = lightObj.GetComponent(typeof(Light)) as Light;
            originalLightIntensity = sceneLight.intensity;
        }
        originalAmbientColor = RenderSettings.ambientLight;

        // Screens wider than 1024 pixels scale the button's pixel inset by width divided by 1024.
        // For example, on a 2048-wide screen the factor is 2, so an inset of (10, 10, 64, 64)
        // becomes (20, 20, 128, 128). Narrower screens keep the authored inset.
        if (Screen.width > 1024) {
            float scaleMult;
            scaleMult = Screen.width / 1024.0f;
            GetComponent<GUITexture>().pixelInset
                = new Rect(GetComponent<GUITexture>().pixelInset.x * scaleMult,
                           GetComponent<GUITexture>().pixelInset.y * scaleMult,
                           GetComponent<GUITexture>().pixelInset.width * scaleMult,
                           GetComponent<GUITexture>().pixelInset.height * scaleMult);
        }


        // Centres a 600 by 350 box on the screen before the font adjustment. For example, on a
        // 1024 by 768 screen the box starts at x 212, y 209.
        boxRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2f - 300,
                                                              Screen.height / 2f - 175,
                                                              600,
                                                              350));
        // The text area sits 20 pixels right of the box's left edge and 31 pixels below its top,
        // so the box title stays visible above it.
        textRect = Globals.Instance.AdjustRectForFont(new Rect(Screen.width / 2f - 280,
                                                               Screen.height / 2f - 144,
                                                               550,
                                                               280));
    }

    public void Update() {
        if (Globals.Instance != null) {
            if (rect.width == 0) {
                rect = (GetComponent<GUITexture>() as GUIElement).GetScreenRect();
            }

            // While help is shown, any left click anywhere closes it. Otherwise only a click whose
            // screen position falls inside the button rectangle (edges included) opens it.
            if (Input.GetMouseButtonDown(0)) {
                if (IsHelpVisible) {
                    IsHelpVisible = false;
                }
                else if (Input.mousePosition.x >= rect.xMin && Input.mousePosition.y >= rect.yMin
                    && Input.mousePosition.x <= rect.xMax && Input.mousePosition.y <= rect.yMax) {

                    IsHelpVisible = !IsHelpVisible;
                }
            }
        }
    }

    public void LateUpdate() {
        if (Globals.Instance != null) {
            // Runs after every Update, so other scripts reading the global flag in the next frame
            // see this frame's toggle.
            Globals.Instance.IsHelpVisible = isHelpVisible;
        }
    }

    /// <summary>
    /// Draw the GUI
    /// </summary>
    public void OnGUI() {
        if (isHelpVisible) {
            GUI.skin = Globals.Instance.zombieDefenseSkin;
            GUI.Box(boxRect, HelpTitle);

            string helpString = string.Empty;

            // Invincibility takes priority over every game mode. In modes not listed below, the
            // label is drawn with an empty string under the generic Help title.
            if (Human.areInvincible) {
                helpString = "Invincible activated!";
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.PickLocation) {
                helpString = Globals.Instance.localization.GetString(Localization.ResourceKey.PickLocationHelp);
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
                if (DefenseModeGlobals.Instance.IsBlocked) {
                    helpString = "You have blocked the path from the zombies' entrance to at least one of the survivors!\n\nThis means the zombies will tear down your barricades instead of going around them.\n\nIf this is not what you intended, then you might want to replace the last barricade that you moved.";
                }
                else {
                    helpString = Globals.Instance.localization.GetString(Localization.ResourceKey.PrepareDefensesHelp);
                }
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Search) {
                helpString = Globals.Instance.localization.GetString(Localization.ResourceKey.SearchHelp);
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Equip) {
                helpString = Globals.Instance.localization.GetString(Localization.ResourceKey.ArmHelp);
            }
            GUI.Label(textRect,
                      helpString,
                      Globals.Instance.leftLabelStyle);
        }
    }
    #endregion

    public bool IsHelpVisible {
        get { return isHelpVisible; }
        set {
            isHelpVisible = value;
            // The button texture is hidden while the panel is open, so only the panel is visible.
            this.GetComponent<GUITexture>().enabled = !isHelpVisible;

            if (isHelpVisible) {
                if (sceneLight != null) {
                    // Dims the scene while help is shown: the light drops to 0.1 and the ambient
                    // colour to a dark grey.
                    sceneLight.intensity = 0.1f;
                }
                RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
            }
            else {
                if (sceneLight != null) {
                    sceneLight.intensity = originalLightIntensity;
                }
                RenderSettings.ambientLight = originalAmbientColor;
            }
        }
    }

    /// <summary>
    /// Starts from the generic Help title and replaces it only for the four game modes that have
    /// their own heading.
    /// </summary>
    private string HelpTitle {
        get {
            string title = Globals.Instance.localization.GetString(Localization.ResourceKey.Help);
            if (Globals.Instance.CurrentGameMode == Globals.GameMode.PickLocation) {
                title = Globals.Instance.localization.GetString(Localization.ResourceKey.PickLocation);
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Prepare) {
                title = Globals.Instance.localization.GetString(Localization.ResourceKey.Prepare);
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Search) {
                title = Globals.Instance.localization.GetString(Localization.ResourceKey.Search);
            }
            else if (Globals.Instance.CurrentGameMode == Globals.GameMode.Equip) {
                title = Globals.Instance.localization.GetString(Localization.ResourceKey.EquipSurvivors);
            }
            return title;
        }
    }
}
