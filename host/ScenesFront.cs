/*
 * The front scenes: Splash (a full-screen fading GUITexture that loads Globals), Globals (the kept
 * Globals object with its Localization, sounds, weapons, skin and fonts, then the New/Resume
 * screen) and NewOrLoad (that screen again, after Play Again).
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

internal static partial class Scenes
{
    static void RegisterFront()
    {
        // The high-resolution fonts are added as engine resources under their own names before any
        // scene is registered; the Globals builder below makes its own fonts without the HiRes
        // suffix.
        Engine.AddResource("ZITZHDHiRes", FrontFont("ZITZHDHiRes"));
        Engine.AddResource("ZITZLargeHiRes", FrontFont("ZITZLargeHiRes"));
        Engine.AddResource("ZITZLargeRedHiRes", FrontFont("ZITZLargeRedHiRes"));
        Engine.RegisterScene("Splash", BuildSplash);
        Engine.RegisterScene("Globals", () =>
        {
            BuildGlobals();
            BuildNewOrLoad();
        });
        // NewOrLoad is the same screen without BuildGlobals, so loading it again does not create a
        // second Globals object.
        Engine.RegisterScene("NewOrLoad", BuildNewOrLoad);
    }

    static void BuildSplash()
    {
        Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        GUITexture splash = Art.GuiTexture("Splash", new Vector3(0.5f, 0.5f, 0), new Rect(0, 0, 0, 0), Art.Texture("Splash", 1024, 768));
        splash.gameObject.AddComponent<WidthFiller>().controlScene = true;
    }

    static void BuildGlobals()
    {
        // Globals, Localization and every audio source made below share this one GameObject.
        GameObject o = new GameObject("Globals");
        Globals globals = o.AddComponent<Globals>();
        Localization localization = o.AddComponent<Localization>();
        localization.englishStrings = FrontStrings("English");
        localization.frenchStrings = FrontStrings("French");
        globals.localization = localization;

        globals.weaponObjects = Prefabs.Weapons;
        // The fire-burst clip of every weapon prefab; Distinct keeps one copy of a clip shared by
        // several weapons, in first-seen order.
        globals.audioClips = Prefabs.Weapons.Select(w => w.GetComponent<Weapon>().fireBurstAudioClip).Distinct().ToArray();
        // Each zombie sound set has three numbered clips and three separate sources on the Globals
        // object.
        globals.zombieHurtClips = FrontClips("ZombieHurt", 3);
        globals.zombieHurtSources = FrontSources(o, 3);
        globals.zombieAttackObstacleClips = FrontClips("ZombieAttackObstacle", 3);
        globals.zombieAttackObstacleSources = FrontSources(o, 3);
        globals.zombieAttackHumanClips = FrontClips("ZombieAttackHuman", 3);
        globals.zombieAttackHumanSources = FrontSources(o, 3);
        globals.backMusic = Art.Source(o, Art.Clip("BackMusic"));
        globals.backMusic.loop = true;
        globals.bombExplodeClip = Art.Clip("BombExplode");
        globals.molotovExplodeClip = Art.Clip("MolotovExplode");
        globals.fireBurningClip = Art.Clip("FireBurning");
        globals.bombExplodeSource = Art.Source(o);
        globals.molotovExplodeSource = Art.Source(o);
        globals.fireBurningSource = Art.Source(o);
        globals.fadeTexture = Art.Texture("Fade", 16, 16);
        globals.smallFont = FrontFont("ZITZ");
        globals.largeFont = FrontFont("ZITZLarge");
        globals.largeRedFont = FrontFont("ZITZLargeRed");
        // The skin is made in code and carries only a name and the small font.
        globals.zombieDefenseSkin = new GUISkin();
        globals.zombieDefenseSkin.name = "ZombieDefenseSkin";
        globals.zombieDefenseSkin.font = globals.smallFont;
        globals.version = "1.0";
    }

    static void BuildNewOrLoad()
    {
        Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero).gameObject.AddComponent<CameraWander>();
        Art.Object("Background", new Vector3(0, 0, 10)).AddComponent<MeshRenderer>().material = new Material { name = "Background" };
        GameObject glow = Art.Object("EvilGlow", new Vector3(1.5f, 1, 5));
        glow.AddComponent<MeshFilter>();
        glow.AddComponent<MeshRenderer>().material = new Material { name = "EvilGlow", mainTexture = Art.Texture("EvilGlow") };
        glow.AddComponent<EvilGlower>();
        new GameObject("NewOrLoadGUI").AddComponent<NewOrLoadGUI>();
    }

    static TextAsset FrontStrings(string language)
    {
        // The strings come from Strings/<language>.txt under the application's base directory;
        // File.ReadAllText throws when that file is missing, which stops BuildGlobals.
        TextAsset asset = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Strings", language + ".txt")));
        asset.name = language;
        return asset;
    }

    static Font FrontFont(string name)
    {
        // The font is given only a name, with no glyph data.
        Font font = new Font();
        font.name = name;
        return font;
    }

    static AudioClip[] FrontClips(string name, int count)
    {
        // Numbering starts at 1: a count of 3 gives name1, name2 and name3.
        return Enumerable.Range(1, count).Select(i => Art.Clip(name + i)).ToArray();
    }

    static AudioSource[] FrontSources(GameObject o, int count)
    {
        // Each source is a separate AudioSource on o with no clip set.
        return Enumerable.Range(0, count).Select(i => Art.Source(o)).ToArray();
    }
}
