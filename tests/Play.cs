/*
 * Drives the real start in-process: its own save folder, typed commands in, printed text out.
 */
using System;
using System.IO;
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

    public void Dispose()
    {
        if (ownsFolder && Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
    }
}
