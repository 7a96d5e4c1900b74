/*
 * Drives the real start in-process: its own save folder, typed commands in, printed text out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly bool ownsFolder;
    public readonly string SaveFolder;
    public readonly GameHost Host;

    public Play(int width = 1024, int height = 768, string saveFolder = null, int seed = 1)
    {
        ownsFolder = saveFolder == null;
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Host = new GameHost(output, width, height, seed, SaveFolder);
        Host.Start();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
        return output.ToString().Substring(start);
    }

    public string Output
    {
        get { return output.ToString(); }
    }

    /// <summary>From the splash to the Equip screen with a new game at the given difficulty.</summary>
    public string NewGame(string difficulty = "Easy")
    {
        return Do("wait 12", "tap " + difficulty, "wait 3");
    }

    /// <summary>
    /// A saved game as Globals.SaveGame writes it, in the PlayerPrefs file of a new save folder: at
    /// the gym, 300 kills, 5 sandbags, 2 bombs, 3 cakes, 1 molotov, Easy, and two of a found item if given.
    /// </summary>
    public static string WriteSave(int mode, int nights, int score, string tokenWeapon, string foundItem, params string[] survivors)
    {
        string folder = Path.Combine(Path.GetTempPath(), "day-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        List<object> values = new List<object> { score, mode, "Gym", nights, survivors.Length };
        values.AddRange(survivors);
        values.AddRange(new object[] { 0, 0, 0, 0, 0, 0, 0, foundItem == null ? 2 : 3, ".22 Pistol", survivors.Length, "9mm Glock 17", 1 });
        values.AddRange(foundItem == null ? new object[] { survivors.Length } : new object[] { foundItem, 2, survivors.Length });
        values.AddRange(survivors.SelectMany(name => new object[] { name, name == "Token" ? tokenWeapon : ".22 Pistol" }));
        values.AddRange(new object[] { 300, nights, 5, 2, 3, 1, 0.7f });
        File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), values.Select((value, key) => (value is int ? "i" : value is float ? "f" : "s")
            + "\t" + key + "\t" + Convert.ToString(value, CultureInfo.InvariantCulture)).Append("s\tSavedVersion\t1.0"));
        return folder;
    }

    public void Dispose()
    {
        if (ownsFolder && Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
    }
}
