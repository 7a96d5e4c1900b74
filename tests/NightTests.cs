/*
 * The night through the real start: a first night on Easy won by waiting, and the wide layout's
 * Done button.
 */
using Xunit;

public class NightTests
{
    [Fact]
    public void FirstEasyNightIsWonByWaiting()
    {
        using (Play play = new Play())
        {
            play.NewGame("Easy");
            string printed = play.Do("tap 901,713", "wait 2", "tap Gym", "wait 2", "look");
            Assert.Contains("Scenes: Night, Gym, GymAccent | Mode: Prepare", printed);
            Assert.Contains("GUIText NumSandbagsText \"X 8\"", printed);
            Assert.Contains("Object TokenHD(Clone)", printed);

            printed = play.Do("tap Done", "wait 1", "look");
            Assert.Contains("Mode: Defend", printed);
            Assert.Contains("GUIText ScoreText", printed);
            Assert.DoesNotContain("SandbagsPlacementDragSource", printed);

            printed = play.Do("wait 60", "look");
            Assert.Contains("Scenes: Survived | Mode: Victory", printed);
        }
    }

    [Fact]
    public void WideLayoutMovesThePanelLeftAndItsDoneWorks()
    {
        using (Play play = new Play(800, 480))
        {
            play.NewGame("Easy");
            string printed = play.Do("tap 703,446", "wait 2", "tap Gym", "wait 2", "look");
            Assert.Contains("Scenes: Night, Gym | Mode: Prepare", printed);
            Assert.Contains("GUITexture SandbagsPlacementDragSource at 40,384", printed);
            Assert.Contains("GUITexture BombPlacementDragSource at 40,240", printed);
            Assert.Matches("Button \"Done\" at \\d+,436", printed);

            printed = play.Do("tap Done", "wait 1", "look");
            Assert.Contains("Mode: Defend", printed);
        }
    }
}
