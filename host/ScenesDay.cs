/*
 * The day's scenes: ChooseLocation (the map, a collider per location, the sweep's sun, help),
 * Daylight (the search sliders, build counts and found items), Survived, and the two endings
 * (VictoryMobilePlatforms, DefeatMobilePlatforms) with their movie controllers.
 */
using UnityEngine;

internal static partial class Scenes
{
    /// <summary>
    /// The names of the location colliders; each name's position in this list decides its slot on
    /// the map grid.
    /// </summary>
    static readonly string[] DayLocations =
    {
        "Gym", "Alley", "PostOffice", "Warehouse", "RailYard", "PowerPlant", "Intersection", "Store", "Attic", "Basement"
    };

    static void RegisterDay()
    {
        Engine.RegisterScene("ChooseLocation", BuildChooseLocation);
        Engine.RegisterScene("Daylight", BuildDaylight);
        Engine.RegisterScene("Survived", BuildSurvived);
        Engine.RegisterScene("VictoryMobilePlatforms", BuildVictory);
        Engine.RegisterScene("DefeatMobilePlatforms", BuildDefeat);
    }

    /// <summary>A 3.56 x 2 map on the ground seen from above; at 480 wide the camera shows a quarter of it.</summary>
    static void BuildChooseLocation()
    {
        // Set explicitly because looking straight down along world up leaves LookAt's roll
        // undefined; Euler(90, 0, 0) points the view down with +Z up the screen and +X to the
        // right.
        Camera camera = Art.MainCamera(new Vector3(0, 10, 0), Vector3.zero);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.orthographic = true;
        // An orthographic size of 0.5 shows one world unit of the map's height.
        camera.orthographicSize = 0.5f;

        GameObject map = Art.Object("Map", Vector3.zero);
        map.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = Art.Texture("Map", 1024, 576);
        PickLocationGUI picker = map.AddComponent<PickLocationGUI>();
        picker.frenchMapImage = Art.Texture("MapFrench", 1024, 576);
        picker.headerText = Art.GuiText("HeaderText", new Vector3(0.5f, 0.95f, 0), DayText(Localization.ResourceKey.PickLocation));
        picker.headerText.enabled = false;

        // Indices 0–3 form the top row at z 0.6 and 4–7 the middle row at z 0, with x at −1.1,
        // −0.5, 0.1 or 0.7; 8 and 9 sit at z −0.6, x −0.8 and 0.2. Warehouse (3) lands at (0.7, 0,
        // 0.6) and Attic (8) at (−0.8, 0, −0.6).
        for (int i = 0; i < DayLocations.Length; i++)
        {
            float x = i < 8 ? -1.1f + 0.6f * (i % 4) : -0.8f + 1.0f * (i - 8);
            float z = i < 4 ? 0.6f : i < 8 ? 0f : -0.6f;
            Art.Box(DayLocations[i], new Vector3(x, 0, z), new Vector3(0.4f, 0.1f, 0.3f), 16);
        }
        Art.Object("Sun180", new Vector3(0, 5, 0)).AddComponent<Light>();
        // With x 1 the inset reaches from 44 to 4 pixels left of the right edge and from 36 to 4
        // pixels below the top.
        DayHelpButton(new Rect(-44, -36, 40, 32));
    }

    /// <summary>Four rows (Toby, Zed, Candi, Oma) beside the sliders, tagged Planning; the results, tagged Results.</summary>
    static void BuildDaylight()
    {
        Camera camera = Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        camera.orthographic = true;
        // Size 1 makes the view two units tall around the origin.
        camera.orthographicSize = 1f;

        DaylightGUI gui = Art.Object("DaylightGUI", Vector3.zero).AddComponent<DaylightGUI>();
        gui.searchingText = DayPlanning(Art.GuiText("SearchingText", new Vector3(0.12f, 0.92f, 0)));
        gui.searchText = DayPlanning(Art.GuiText("SearchText", new Vector3(0.57f, 0.92f, 0)));
        gui.prepareText = DayPlanning(Art.GuiText("PrepareText", new Vector3(0.9f, 0.92f, 0)));
        string[] names = { "Toby", "Zed", "Candi", "Oma" };
        string[] builds = { "Bomb", "Sandbag", "Spongecake", "Molotov" };
        GameObject[] people = new GameObject[4];
        GameObject[] icons = new GameObject[4];
        GUIText[] hours = new GUIText[4];
        GUIText[] counts = new GUIText[4];
        for (int i = 0; i < 4; i++)
        {
            // The rows sit at viewport heights 0.745, 0.545, 0.345 and 0.145.
            float y = 0.745f - 0.2f * i;
            // A depth of 10 equals the camera's distance, so the point lands on the z = 0 plane.
            // At 1024×768 the first row gives x (0.24 − 1) × 1.333 ≈ −1.01 and y 0.49.
            Vector3 world = camera.ViewportToWorldPoint(new Vector3(0.12f, y, 10));
            people[i] = DayPlanning(Art.Object(names[i], world));
            people[i].AddComponent<MeshRenderer>().sharedMaterial.mainTexture = Art.Texture(names[i]);
            hours[i] = DayPlanning(Art.GuiText(names[i] + "SearchHoursText", new Vector3(0.57f, y + 0.07f, 0)));
            // The −16 offsets centre the 32-pixel icon on its viewport point.
            icons[i] = DayPlanning(Art.GuiTexture(builds[i] + "Icon", new Vector3(0.88f, y, 0), new Rect(-16, -16, 32, 32)).gameObject);
            counts[i] = DayPlanning(Art.GuiText("Num" + builds[i] + "sText", new Vector3(0.94f, y, 0)));
        }
        // The array order follows names and builds, so those two lists and these assignments must
        // change together.
        gui.toby = people[0];
        gui.zed = people[1];
        gui.candi = people[2];
        gui.oma = people[3];
        gui.tobySearchHoursText = hours[0];
        gui.zedSearchHoursText = hours[1];
        gui.candiSearchHoursText = hours[2];
        gui.omaSearchHoursText = hours[3];
        gui.bombIcon = icons[0];
        gui.sandbagIcon = icons[1];
        gui.spongecakeIcon = icons[2];
        gui.molotovIcon = icons[3];
        gui.numBombsText = counts[0];
        gui.numSandbagsText = counts[1];
        gui.numSpongecakesText = counts[2];
        gui.numMolotovsText = counts[3];

        gui.searchResultsHeader = DayResults(Art.GuiText("SearchResultsHeader", new Vector3(0.5f, 0.88f, 0)));
        gui.searchResultText = DayResults(Art.GuiText("SearchResultText", new Vector3(0.5f, 0.3f, 0)));
        gui.searchResultImage = DayResults(Art.GuiTexture("SearchResultImage", new Vector3(0.5f, 0.5f, 0), new Rect(-64, -64, 128, 128)));
        gui.foundItemImages = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Four found-item slots across the bottom at x 0.2, 0.4, 0.6 and 0.8.
            gui.foundItemImages[i] = DayResults(Art.GuiTexture("FoundItem" + (i + 1), new Vector3(0.2f + 0.2f * i, 0.12f, 0), new Rect(-32, -32, 64, 64)).gameObject);
        }
        // Untagged, so it belongs to neither the Planning nor the Results group.
        gui.loadingText = Art.GuiText("LoadingText", new Vector3(0.5f, 0.5f, 0), DayText(Localization.ResourceKey.Loading));
        DayHelpButton(new Rect(4, -52, 48, 48), 0f);
    }

    static void BuildSurvived()
    {
        Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        SurvivedGUI gui = Art.Object("SurvivedGUI", Vector3.zero).AddComponent<SurvivedGUI>();
        gui.titleText = Art.GuiText("TitleText", new Vector3(0.5f, 0.85f, 0));
        gui.remainingText = Art.GuiText("RemainingText", new Vector3(0.5f, 0.7f, 0));
        gui.statsText = Art.GuiText("StatsText", new Vector3(0.5f, 0.55f, 0));
    }

    static void BuildVictory()
    {
        Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        // The background here is not handed to VictoryGUI, unlike the one in BuildDefeat.
        Art.GuiTexture("Background", new Vector3(0.5f, 0.5f, 0), new Rect(-240, -160, 480, 320));
        VictoryGUI gui = Art.Object("VictoryGUI", Vector3.zero).AddComponent<VictoryGUI>();
        gui.statsText = Art.GuiText("StatsText", new Vector3(0.3f, 0.6f, 0));
        gui.movieController = Art.Object("MovieController", Vector3.zero).AddComponent<MovieController>();
    }

    static void BuildDefeat()
    {
        Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        DefeatGUI gui = Art.Object("DefeatGUI", Vector3.zero).AddComponent<DefeatGUI>();
        gui.background = Art.GuiTexture("Background", new Vector3(0.5f, 0.5f, 0), new Rect(-240, -160, 480, 320)).gameObject;
        gui.statsText = Art.GuiText("StatsText", new Vector3(0.3f, 0.6f, 0));
        gui.nightsText = Art.GuiText("NightsText", new Vector3(0.3f, 0.5f, 0));
        gui.movieController = Art.Object("MovieController", Vector3.zero).AddComponent<MovieController>();
    }

    /// <summary>"/HelpButton" at a corner of the top edge (x 1: right, 0: left) with its pixel inset.</summary>
    static void DayHelpButton(Rect inset, float x = 1f)
    {
        // x gives the edge in viewport units and y 1 the top; the inset offsets from that corner
        // in pixels.
        GUITexture button = Art.GuiTexture("HelpButton", new Vector3(x, 1, 0), inset);
        button.gameObject.AddComponent<HelpButton>();
    }

    static string DayText(Localization.ResourceKey key)
    {
        // Without a Globals instance, the key's enum name stands in for the text, for example
        // "PickLocation".
        return Globals.Instance == null ? key.ToString() : Globals.Instance.localization.GetString(key);
    }

    /// <summary>
    /// Returns its argument so that creation and tagging fit in one expression.
    /// </summary>
    static T DayPlanning<T>(T part) where T : Object
    {
        DayTagged(part, "Planning");
        return part;
    }

    static T DayResults<T>(T part) where T : Object
    {
        DayTagged(part, "Results");
        return part;
    }

    static void DayTagged(Object part, string tag)
    {
        // Accepts a GameObject or a Component; any other Object fails the cast.
        GameObject o = part as GameObject ?? ((Component)part).gameObject;
        o.tag = tag;
    }
}
