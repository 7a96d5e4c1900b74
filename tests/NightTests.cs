/*
 * The Night scene's wide layout through the real start: the panel moves to the left and its Done
 * button works.
 */
using Xunit;

public class NightTests
{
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
