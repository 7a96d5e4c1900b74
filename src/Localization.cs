/*
 * Loads localized UI strings from a text asset chosen by the system language and answers lookups
 * by ResourceKey. French uses frenchStrings. Every other language falls back to englishStrings and
 * resets language to English. The table is empty until Start runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    public TextAsset englishStrings;
    public TextAsset frenchStrings;

    public SystemLanguage language = SystemLanguage.English;

    Dictionary<ResourceKey, string> strings = new Dictionary<ResourceKey, string>();

    /// <summary>
    /// Each member name must match the key text at the start of a line in the string assets,
    /// because LoadStrings parses keys with Enum.Parse.
    /// </summary>
    public enum ResourceKey
    {
        Loading,
        DifficultyLevel,
        EasyLevel,
        MediumLevel,
        HardLevel,
        DragToArm,
        Ready,
        EquipSurvivors,
        ArmHelp,
        Gym,
        Alley,
        PostOffice,
        Warehouse,
        Railyard,
        PowerPlant,
        Intersection,
        Store,
        Attic,
        Basement,
        PickLocation,
        PickLocationHelp,
        PrepareDefenses,
        PrepareDefensesHelp,
        SurvivedFirstNight,
        NightsRemainingUntilRescue,
        NightsSurvived,
        ZombiesKilled,
        Prepare,
        Search,
        SearchHelp,
        Searching,
        YouFound,
        RighteousBeefJerky,
        AGenericCola,
        PackOfCho,
        EnergyDrink,
        HairCare,
        Veggies,
        Chocolate,
        OK,
        Done,
        ResumeGame,
        NewGame,
        Help,
        WonEasy,
        WonMedium,
        WonHard,
        PlayAgain,
        FoundNothing,
        Hour,
        Hours,
        None,
        OnlyOneMoreNight,
        Leaderboards
    }

    void Start()
    {
        language = Application.systemLanguage;

        if (language == SystemLanguage.French)
        {
            LoadStrings(frenchStrings);
        }
        else
        {
            LoadStrings(englishStrings);
            language = SystemLanguage.English;  // Default fallback
        }
    }

    public string GetString(ResourceKey key)
    {
        // Throws KeyNotFoundException when the loaded asset had no line for the key.
        return strings[key];
    }

    void LoadStrings(TextAsset asset)
    {
        // Each non-empty line is one entry of the form Key=Value.
        string[] lines = asset.text.Split(new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            // Only the first two non-empty segments are used, so any text after a second '=' is
            // dropped. A line with no value makes segs[1] throw, and an unknown key name makes
            // Enum.Parse throw.
            string[] segs = line.Split(new char[]{'='}, StringSplitOptions.RemoveEmptyEntries);
            ResourceKey key = (ResourceKey) Enum.Parse(typeof(ResourceKey), segs[0]);
            string val = segs[1];
            // A literal backslash followed by n in the asset becomes a real line break.
            val = val.Replace("\\n", "\n");

            // Indexer assignment means a repeated key overwrites the earlier value instead of
            // throwing.
            strings[key] = val;
        }
    }
}
