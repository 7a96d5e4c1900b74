/*
 * Through the real start: preparing the defences, defending with a bomb and a molotov, and a
 * defeat that drops the saved game; and rules the night rests on: one-shot animations, the
 * zombies' targets and a kill by fire.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class DefenceTests
{
    /// <summary>
    /// A new Easy game, then a tap at 901,713 and the Gym, which prints the Prepare screen.
    /// </summary>
    static string ToGym(Play play)
    {
        play.NewGame();
        return play.Do("tap 901,713", "wait 2", "tap Gym", "wait 2", "look");
    }

    static string Line(string printed, string start)
    {
        // Returns the last matching line, so when one output holds several looks the newest wins;
        // it throws if no line matches.
        return printed.Split('\n').Last(line => line.StartsWith(start));
    }

    [Fact]
    public void PreparePlacesMovesAndDeletesDefencesWarnsOfABlockedPathAndDoneSaves()
    {
        using (Play play = new Play())
        {
            ToGym(play);
            // Places two sandbags (one dragged onto Candi's figure), a bomb and a cake; after one
            // of each is placed, the bomb and cake counts print as empty text.
            string placed = play.Do("drag SandbagsPlacementDragSource w:18.5,6.5", "drag SandbagsPlacementDragSource \"CandiHD(Clone)\"",
                "drag BombPlacementDragSource w:24.5,6.5", "drag SpongecakePlacementDragSource w:20.5,9.5", "look");
            Assert.Contains("GUIText NumSandbagsText \"X 7\"", placed);
            Assert.Contains("GUIText NumBombsText \"\"", placed);
            Assert.Contains("GUIText NumSpongecakesText \"\"", placed);
            Assert.Contains("Object Bomb(Clone)", placed);
            Assert.Contains("Object Spongecake(Clone)", placed);

            // Dragging from a placed piece's world point moves it, so the last Sandbags line must
            // differ from the earlier one.
            string moved = play.Do("drag w:18.5,6.5 w:18.5,2.5", "look");
            Assert.NotEqual(Line(placed, "Object Sandbags(Clone)"), Line(moved, "Object Sandbags(Clone)"));
            // A drag to 942,92 takes the piece off the field and back into the count, which goes
            // from 7 to 8.
            string deleted = play.Do("drag w:18.5,2.5 942,92", "look");
            Assert.Contains("GUIText NumSandbagsText \"X 8\"", deleted);
            Assert.DoesNotContain("Sandbags(Clone)", deleted);

            // A tapped source leaves its piece at the field's corner, in view, from where it can be dragged on.
            string corner = play.Do("tap SandbagsPlacementDragSource", "look");
            Assert.Contains("GUIText NumSandbagsText \"X 7\"", corner);
            Assert.Contains("Object Sandbags(Clone) at 105,473", corner);
            Assert.Contains("Object Sandbags(Clone) at 147,484", play.Do("drag w:0,0 w:1.3,1.4", "look"));

            // Token is put in the corner cell at 0.5,0.5 and sandbags fill its neighbours along x
            // and z, so the help text reports a blocked path.
            string blocked = play.Do("drag \"TokenHD(Clone)\" w:0.5,0.5", "drag SandbagsPlacementDragSource w:1.5,0.5",
                "drag SandbagsPlacementDragSource w:0.5,1.5", "tap HelpButton", "look");
            Assert.Contains("Label \"You have blocked the path", blocked);

            string prefs = Path.Combine(play.SaveFolder, "PlayerPrefs.txt");
            // Before Done there is no SavedVersion line, and the file may not exist yet.
            Assert.False(File.Exists(prefs) && File.ReadAllText(prefs).Contains("SavedVersion"));
            // The tap at 500,300 closes the help box, as any tap does; Done then starts Defend and
            // saves.
            Assert.Contains("Mode: Defend", play.Do("tap 500,300", "tap Done", "wait 1", "look"));
            Assert.Contains("SavedVersion", File.ReadAllText(prefs));

            // A second host resumes from the same folder and still shows the blocked path, so the
            // defences were saved. Only the outer Play made the folder, so only it deletes it.
            using (Play resumed = new Play(saveFolder: play.SaveFolder))
            {
                Assert.Contains("Label \"You have blocked the path", resumed.Do("wait 12", "tap Resume game", "wait 3", "tap HelpButton", "look"));
            }
        }
    }

    [Fact]
    public void DefendingWithABombAndAMolotovKillsZombiesAndCountsTheScore()
    {
        using (Play play = new Play())
        {
            ToGym(play);
            // Six seconds into Defend, the score text, two molotovs and a zombie are on screen.
            string printed = play.Do("drag BombPlacementDragSource w:24.5,6.5", "tap Done", "wait 6", "look");
            Assert.Contains("GUIText ScoreText \"Score: ", printed);
            Assert.Contains("GUIText NumMolotovsText \"x 2\"", printed);
            Assert.Contains("Object Zombie(Clone)", printed);

            // Tapping the bomb's world point sets it off.
            printed = play.Do("tap w:24.5,6.5", "wait 1", "look");
            Assert.Contains("Object Explosion(Clone)", printed);
            Assert.DoesNotContain("Object Bomb(Clone)", printed);

            // The line ends with the zombie's "X,Y" screen point, which is used as the tap target.
            string zombie = Line(printed, "Object Zombie(Clone)").Split(' ').Last();
            string before = Line(printed, "GUIText ScoreText");
            // The Burn button hides once tapped, and the next tap aims the molotov.
            printed = play.Do("tap BurnButton", "look");
            Assert.DoesNotContain("BurnButton", printed);
            printed = play.Do("tap " + zombie, "wait 7", "look");
            Assert.Contains("Object MolotovFire(Clone)", printed);
            Assert.Contains("GUIText NumMolotovsText \"x 1\"", printed);
            Assert.NotEqual(before, Line(printed, "GUIText ScoreText"));

            // Dragging Token shows the reticle at 512,384, the middle of the 1024 by 768 screen.
            Assert.Contains("Object Reticle(Clone) at 512,384", play.Do("drag \"TokenHD(Clone)\" w:20,6", "look"));
            Assert.Contains("Scenes: Survived | Mode: Victory", play.Do("wait 60", "look"));
        }
    }

    [Fact]
    public void AOneShotAnimationStartedDuringAnotherPlaysAndThenGivesBackTheLoopingOne()
    {
        using (Play play = new Play())
        {
            ToGym(play);
            BillboardAnimationManager manager = GameObject.Find("TokenHD(Clone)").GetComponent<BillboardAnimationManager>();
            BillboardAnimation.AnimationName looping = manager.CurrentAnimation;
            // As a climbing zombie's ClimbOver follows its PrepareToClimb: 8 frames at 12 a second.
            manager.PlayOnce(BillboardAnimation.AnimationName.Shoot);
            play.Do("wait 0.5");
            manager.PlayOnce(BillboardAnimation.AnimationName.Throw);
            Assert.Equal(BillboardAnimation.AnimationName.Throw, manager.CurrentAnimation);
            play.Do("wait 1");
            Assert.Equal(looping, manager.CurrentAnimation);
        }
    }

    [Fact]
    public void AnEatenCakeIsNoLongerATargetAndAZombieBurnedToDeathScoresItsKill()
    {
        using (Play play = new Play())
        {
            ToGym(play);
            // Only the fire kills: the zombies reach the cake and eat it.
            Zombie.areInvincible = true;
            try
            {
                string printed = play.Do("drag SpongecakePlacementDragSource w:26.5,6.5", "tap Done", "wait 12", "look");
                play.Do("tap BurnButton", "tap " + Line(printed, "Object Zombie(Clone)").Split(' ').Last(), "wait 6");
                // The molotov has landed; the zombies that it set alight burn to death over the next seconds.
                Zombie[] zombies = DefenseModeGlobals.Instance.Zombies.Cast<Zombie>().ToArray();
                int score = Globals.Instance.ScoreManager.Score;
                printed = play.Do("wait 6", "look");
                Assert.Contains("Mode: Defend", printed);
                Assert.DoesNotContain("Spongecake(Clone)", printed);
                // With the cake eaten, twenty draws in a row must each still find a target.
                for (int i = 0; i < 20; i++)
                {
                    Assert.True(DefenseModeGlobals.Instance.FindRandomTarget() != null);
                }

                // Each zombie burned down to 0 hit points adds exactly one to the score: with 3
                // such deaths, the score is the snapshot plus 3.
                int dead = zombies.Count(zombie => zombie.isBurning && zombie.HitPoints == 0);
                Assert.True(dead > 0);
                Assert.Equal(score + dead, Globals.Instance.ScoreManager.Score);
            }
            finally
            {
                // The flag is static. Resetting it keeps later tests, which run one at a time,
                // from inheriting invincible zombies.
                Zombie.areInvincible = false;
            }
        }
    }

    [Fact]
    public void ABombAmongTheSurvivorsLosesTheGameAndDropsTheSave()
    {
        using (Play play = new Play())
        {
            ToGym(play);
            // A player not signed in to the leaderboard service still gets the results and Play again.
            Social.Active = new SignedOut();
            // The bomb is placed among the survivors and set off a second into Defend.
            string printed = play.Do("drag BombPlacementDragSource w:14.5,7", "tap Done", "wait 1", "tap w:14.5,7", "wait 4", "look");
            Assert.Contains("Scenes: DefeatMobilePlatforms | Mode: Defeat", printed);
            Assert.Contains("GUIText NightsText \"Nights survived: 0\"", printed);

            printed = play.Do("tap Play again", "wait 2", "look");
            Assert.Contains("Mode: NewOrLoad", printed);
            Assert.Contains("Button \"Easy\"", printed);
            // Play again shows no Resume button, because the defeat dropped the saved game.
            Assert.DoesNotContain("Resume game", printed);
        }
    }

    /// <summary>
    /// Every sign-in and every score report answers false.
    /// </summary>
    sealed class SignedOut : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser => this;
        public bool authenticated => false;
        public void Authenticate(Action<bool> callback) => callback(false);
        public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
    }
}
