/*
 * Through the real start: help on the screens that have it, French text and map, and the Escape
 * and Menu keys.
 */
using System;
using UnityEngine;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void HelpOpensWithTheScreensTextAndAnyTapClosesIt()
    {
        using (Play play = new Play())
        {
            play.NewGame();
            string help = play.Do("tap HelpButton", "look");
            Assert.Contains("Box \"Arm survivors\"", help);
            // While help is open its button is hidden; a tap anywhere closes it, and the map
            // screen has help of its own.
            Assert.DoesNotContain("GUITexture HelpButton", help);
            string closed = play.Do("tap 500,400", "look");
            Assert.DoesNotContain("Box \"", closed);
            Assert.Contains("Box \"Pick a location\"", play.Do("tap 901,713", "wait 2", "tap HelpButton", "look"));
        }
    }

    [Fact]
    public void FrenchLanguageGivesFrenchText()
    {
        // LANG is set to French for this test only and restored in finally, even if an assert
        // fails, because the tests share the process.
        string lang = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
        try
        {
            using (Play play = new Play())
            {
                string printed = play.Do("wait 12", "look");
                Assert.Contains("Button \"Facile\"", printed);
                Assert.Contains("Button \"Classements\"", printed);
                Assert.Contains("Mode: PickLocation", play.Do("tap Facile", "wait 3", "tap 901,713", "wait 2", "look"));
                // The map's material carries the French texture.
                Assert.Equal("MapFrench", GameObject.Find("Map").GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", lang);
        }
    }

    [Fact]
    public void MenuKeyOpensTheMenuAndItsButtonReturns()
    {
        using (Play play = new Play())
        {
            play.NewGame();
            // The Menu key adds the Menu scene over Equip; its Resume game button closes it, and
            // the key opens it again.
            string menu = play.Do("key Menu", "look");
            Assert.Contains("Scenes: Equip, Menu", menu);
            Assert.Contains("Button \"Resume game\"", menu);
            Assert.DoesNotContain("Button \"Resume game\"", play.Do("tap \"Resume game\"", "look"));
            Assert.Contains("Button \"Resume game\"", play.Do("key Menu", "look"));
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        using (Play play = new Play())
        {
            play.Do("wait 12");
            // Execute returns false on Escape, and "Quit." is printed.
            Assert.False(play.Host.Execute("key Escape"));
            Assert.Contains("Quit.", play.Output);
        }
    }
}
