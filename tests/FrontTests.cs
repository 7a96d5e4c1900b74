/*
 * Through the real start: the splash into the New/Resume screen, a new game at each difficulty,
 * and arming the survivors on the Equip screen.
 */
using System.IO;
using System.Linq;
using Xunit;

public class FrontTests
{
    [Fact]
    public void SplashFadesIntoTheDifficultyButtonsWhenNothingIsSaved()
    {
        using (Play play = new Play())
        {
            // Before 12 seconds the splash is up; after that, with no save, only the three
            // difficulty buttons appear.
            Assert.Contains("GUITexture Splash", play.Do("look"));
            string printed = play.Do("wait 12", "look");
            Assert.Contains("Scenes: Globals | Mode: NewOrLoad", printed);
            Assert.Contains("Button \"Easy\"", printed);
            Assert.Contains("Button \"Medium\"", printed);
            Assert.Contains("Button \"Hard\"", printed);
            Assert.DoesNotContain("Resume game", printed);
            Assert.DoesNotContain("New game", printed);
        }
    }

    /// <summary>
    /// Each button sets its difficulty factor: 0.7, 1 or 1.5.
    /// </summary>
    [Theory]
    [InlineData("Easy", 0.7f)]
    [InlineData("Medium", 1f)]
    [InlineData("Hard", 1.5f)]
    public void DifficultyLeadsToEquip(string button, float difficulty)
    {
        using (Play play = new Play())
        {
            string printed = play.Do("wait 12", "tap " + button, "wait 3", "look");
            Assert.Contains("Scene: Equip", printed);
            Assert.Contains("Scenes: Equip | Mode: Equip", printed);
            Assert.Equal(difficulty, Globals.Instance.Difficulty);
        }
    }

    [Fact]
    public void ArmingSurvivorsMovesWeaponsAndMojoAndDoneLeadsToChooseLocation()
    {
        // Mode 1 (Equip), one night, no score, and two of A Generic Cola as a third item.
        string folder = Play.WriteSave(1, 1, 0, ".22 Pistol", "A Generic Cola", "Token", "Candi", "Oma", "Zed");
        using (Play play = new Play(saveFolder: folder))
        {
            string before = play.Do("wait 12", "tap Resume game", "wait 3", "look");
            Assert.Contains("GUIText TokenWeapon \".22 Pistol\"", before);
            // Panels count from 0, so Item2Panel is the cola and there is no fourth item.
            Assert.Contains("GUITexture Item2Panel", before);
            Assert.Contains("GUIText Item2QtyText \"X 2\"", before);
            Assert.DoesNotContain("GUITexture Item3Panel", before);

            // The Glock goes to Candi and the colas to Zed, who keeps his .22 Pistol while the
            // cola panel and its count vanish.
            string after = play.Do("drag Item1Panel Candi", "drag Item2Panel Zed", "wait 1", "look");
            Assert.Contains("GUIText CandiWeapon \"9mm Glock 17\"", after);
            // Candi's name must sit within 40 pixels of her figure across, with the figure's Y 50
            // to 150 above the name's. Her weapon text must sit within 40 across and 20 to 60
            // below the name.
            int[] figure = At(after, "Object Candi "), name = At(after, "GUIText CandiName"), weapon = At(after, "GUIText CandiWeapon");
            Assert.InRange(name[0] - figure[0], -40, 40);
            Assert.InRange(figure[1] - name[1], 50, 150);
            Assert.InRange(weapon[0] - name[0], -40, 40);
            Assert.InRange(name[1] - weapon[1], 20, 60);
            Assert.Contains("GUIText ZedWeapon \".22 Pistol\"", after);
            Assert.DoesNotContain("GUITexture Item2Panel", after);
            Assert.DoesNotContain("Item2QtyText", after);
            // The mojo gauge's line changes after the drags.
            Assert.NotEqual(Line(before, "GUITexture Survivor4MojoLevel"), Line(after, "GUITexture Survivor4MojoLevel"));

            Assert.Contains("Mode: PickLocation", play.Do("tap 901,713", "wait 2", "look"));
        }
        Directory.Delete(folder, true);
    }

    static string Line(string printed, string start)
    {
        return printed.Split('\n').Last(line => line.StartsWith(start));
    }

    /// <summary>The screen point that the line's " at X,Y" gives.</summary>
    static int[] At(string printed, string start)
    {
        // Takes the text after the last " at " and splits it at the comma.
        string[] point = Line(printed, start).Split(" at ").Last().Split(',');
        return new[] { int.Parse(point[0]), int.Parse(point[1]) };
    }
}
