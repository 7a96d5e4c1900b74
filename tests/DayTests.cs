/*
 * Through the real start: choosing a location, the Survived and Daylight screens, Victory and
 * resuming. The Victory test plays the README's twenty Easy nights from a new game; the other
 * saved games are written as the stand-in's PlayerPrefs file, in the order of Globals.SaveGame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class DayTests
{
    /// <summary>
    /// On a 480 by 320 screen the map view first shows no header and moves on its own, since the
    /// Intersection line changes between a look at 1.2 seconds and one half a second later. Once
    /// the move ends, the header is up, Intersection rests at 272,160 and the Gym is off screen
    /// until a drag brings it into view.
    /// </summary>
    [Fact]
    public void TappingTheMapStartsTheNightAndSmallScreensSweepAndDrag()
    {
        using (Play play = new Play(480, 320))
        {
            play.NewGame("Easy");
            string early = play.Do("tap 422,297", "wait 1.2", "look");
            string later = play.Do("wait 0.5", "look");
            Assert.Contains("Mode: PickLocation", early);
            Assert.DoesNotContain("HeaderText", early);
            // If neither look prints an Intersection line, both are null and this assert fails.
            Assert.NotEqual(Line(early, "Object Intersection"), Line(later, "Object Intersection"));

            string swept = play.Do("wait 3", "look");
            Assert.Contains("GUIText HeaderText \"Pick a location\"", swept);
            Assert.Contains("Object Intersection at 272,160", swept);
            Assert.DoesNotContain("Object Gym", swept);
            Assert.Contains("Object Gym at 118,272", play.Do("drag 100,200 400,120", "look"));

            string night = play.Do("tap Gym", "wait 2", "look");
            Assert.Contains("Scenes: Night, Gym | Mode: Prepare", night);
        }
    }

    [Fact]
    public void SurvivedShowsTheNightScoreAndTheLeaderboardThenDaylight()
    {
        using (Play play = new Play(800, 480))
        {
            play.NewGame("Easy");
            // Waiting 120 seconds after Done lets the first night run out to the Survived screen,
            // with 19 of the 20 nights left.
            string printed = play.Do("tap 703,446", "wait 2", "tap Attic", "wait 2", "tap Done", "wait 120", "look");
            Assert.Contains("Scenes: Survived | Mode: Victory", printed);
            Assert.Contains("GUIText TitleText \"You survived the first night\"", printed);
            Assert.Contains("GUIText RemainingText \"19 nights left until rescue\"", printed);
            // The score is printed with comma grouping, as in 4,321, so it is read with
            // AllowThousands under the invariant culture; the leaderboard line carries the plain
            // number.
            int score = int.Parse(Regex.Match(printed, "Score: ([0-9,]+)").Groups[1].Value, NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
            Assert.InRange(score, 1001, 1100);

            printed = play.Do("tap Leaderboards", "wait 2");
            Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID (Local Player): " + score, printed);
            Assert.Contains("Scene: Daylight", printed);
        }
    }

    [Fact]
    public void DaylightSearchCreditsBuildsAndFindsThenLeadsToEquip()
    {
        // A save in mode 2 with no nights behind it, 1000 points, four survivors and no found
        // item: resuming opens the Survived screen, and its OK leads to Daylight.
        string folder = Play.WriteSave(2, 0, 1000, ".22 Pistol", null, "Token", "Candi", "Oma", "Zed");
        using (Play play = new Play(saveFolder: folder))
        {
            string printed = play.Do("wait 12", "tap Resume game", "wait 2", "tap OK", "wait 2", "look");
            Assert.Contains("Scenes: Daylight | Mode: Search", printed);
            // One slider per saved survivor, each starting at 6 hours.
            Assert.Equal(4, Regex.Matches(printed, "HorizontalSlider \"\" = 6 ").Count);
            Assert.Contains("Box \"Search\"", play.Do("tap HelpButton", "look"));
            // Any tap closes the help box and brings the sliders back.
            Assert.Contains("HorizontalSlider", play.Do("tap 20,20", "look"));

            Assert.Contains("GUIText OmaSearchHoursText \"12 hours\"", play.Do("drag 583,112 1000,112", "look"));
            // The save held 5 sandbags and 2 bombs; after these taps Zed searches no hours and the
            // screen shows 9 sandbags and 2 bombs.
            printed = play.Do("tap 330,419", "tap 330,572", "look");
            Assert.Contains("GUIText ZedSearchHoursText \"None\"", printed);
            Assert.Contains("GUIText NumSandbagsText \"x 9\"", printed);
            Assert.Contains("GUIText NumBombsText \"x 2\"", printed);

            // Both looks are printed: the first, right after Done, shows the loading text, and the
            // second, 1.2 seconds on, shows the search results.
            printed = play.Do("tap Done", "look", "wait 1.2", "look");
            Assert.Contains("GUIText LoadingText \"Loading...\"", printed);
            Assert.Contains("GUIText SearchResultsHeader \"You found:\"", printed);
            Assert.Matches("SearchResultText \"[^\"]+\"", printed);
            // Only the text after the last Daylight look is checked, so sliders printed by earlier
            // looks don't count.
            Assert.DoesNotContain("HorizontalSlider", printed.Substring(printed.LastIndexOf("Scenes: Daylight")));

            printed = play.Do("wait 12", "tap OK", "wait 2", "look");
            // The save held two items, so a panel numbered 2 (counting from 0) means the search
            // found a third.
            Assert.Contains("GUITexture Item2Panel", printed);
            printed = play.Do("tap 901,713", "wait 2", "tap Gym", "wait 2", "look");
            // The Night screen prints its counts with a capital X; bombs stand at 4 against the 2
            // in the save.
            Assert.Contains("GUIText NumSandbagsText \"X 9\"", printed);
            Assert.Contains("GUIText NumBombsText \"X 4\"", printed);
        }
        Directory.Delete(folder, true);
    }

    [Fact]
    public void TheReadmesTwentyEasyNightsEndInVictoryAndPlayAgainResetsTheScore()
    {
        using (Play play = new Play(seed: 0))
        {
            string printed = play.Do(ReadmeCommands("## Twenty nights on Easy"));
            Assert.DoesNotContain("No target", printed);
            Assert.Contains("Movie: YouWin.3gp", printed);
            Assert.Contains("Scenes: VictoryMobilePlatforms | Mode: Victory", printed);
            Assert.Contains("GUIText StatsText \"Rescued! You survived 20 nights on Easy.", printed);
            // An empty match means no local player leaderboard line was printed.
            string board = Regex.Match(printed, "Leaderboard YOUR_LEADERBOARD_ID \\(Local Player\\): [0-9]+").Value;
            Assert.NotEqual("", board);

            printed = play.Do("tap Play again", "wait 2", "look");
            Assert.Contains("Scenes: NewOrLoad | Mode: NewOrLoad", printed);
            Assert.Contains("Button \"Resume game\"", printed);
            // Play again leaves the same leaderboard score in place.
            Assert.Contains(board, play.Do("tap Leaderboards", "wait 1"));

            printed = play.Do("tap New game", "tap Easy", "wait 3", "tap 901,713", "wait 2", "tap Gym", "wait 2", "tap Done", "look");
            // A new game after victory starts its score at 0.
            Assert.Contains("GUIText ScoreText \"Score: 0\"", printed);
        }
    }

    /// <summary>The lines of the first fenced block after the README's heading.</summary>
    static string[] ReadmeCommands(string heading)
    {
        // Walks up from the test binaries' folder one parent at a time until it finds a folder
        // holding README.md.
        string folder = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "README.md")))
        {
            folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
        }
        string readme = File.ReadAllText(Path.Combine(folder, "README.md"));
        // After the heading, the text is split on the fence marks, so parts[1] is the first fenced
        // block's contents; its lines are returned untrimmed.
        string[] parts = readme.Substring(readme.IndexOf(heading)).Split("```");
        return parts[1].Split('\n');
    }

    [Fact]
    public void ResumeComesBackInItsModeWithSurvivorsWeaponsCountsAndScore()
    {
        // Mode 0 with five nights behind them, 4321 points, three survivors, and Token carrying
        // the Glock.
        string folder = Play.WriteSave(0, 5, 4321, "9mm Glock 17", null, "Token", "Candi", "Zed");
        string night = Resume(folder, 0, "look", "tap Done", "look");
        Assert.Contains("Scenes: Night, Gym, GymAccent | Mode: Prepare", night);
        Assert.Contains("GUIText NumSandbagsText \"X 5\"", night);
        Assert.Contains("Object ZedHD(Clone)", night);
        Assert.DoesNotContain("OmaHD", night);
        Assert.Contains("GUIText ScoreText \"Score: 4,321\"", night);

        string equip = Resume(folder, 1, "look");
        Assert.Contains("Scenes: Equip | Mode: Equip", equip);
        Assert.Contains("GUIText TokenWeapon \"9mm Glock 17\"", equip);
        Assert.DoesNotContain("Object Oma ", equip);

        // The save is resumed twice from the same folder. Showing Survived must leave the saved
        // nights and score alone, so the second run still reads the 6th night (5 saved plus 1) and
        // 14 left (20 minus 6).
        for (int run = 0; run < 2; run++)
        {
            string survived = Resume(folder, 2, "look");
            Assert.Contains("GUIText TitleText \"You survived the 6th night\"", survived);
            Assert.Contains("GUIText RemainingText \"14 nights left until rescue\"", survived);
            Assert.Contains("GUIText StatsText \"Score: 4,321\"", survived);
        }
        Directory.Delete(folder, true);
    }

    /// <summary>A new run on the folder, its saved mode set, resumed.</summary>
    static string Resume(string folder, int mode, params string[] commands)
    {
        string file = Path.Combine(folder, "PlayerPrefs.txt");
        // Key 1 of the PlayerPrefs file is the saved mode, because Play.WriteSave writes the
        // values under their index; only that int line is rewritten.
        File.WriteAllLines(file, File.ReadAllLines(file).Select(line => line.StartsWith("i\t1\t") ? "i\t1\t" + mode : line));
        using (Play play = new Play(saveFolder: folder))
        {
            // Twelve seconds get past the splash, so that Resume game can be tapped.
            play.Do("wait 12", "tap Resume game", "wait 3");
            return play.Do(commands);
        }
    }

    static string Line(string printed, string start)
    {
        // Returns the first line that starts this way, or null if there is none.
        return printed.Split('\n').FirstOrDefault(line => line.StartsWith(start));
    }
}
