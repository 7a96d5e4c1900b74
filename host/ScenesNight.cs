/*
 * The night: the Night scene (DefenseModeGlobals, Pathfinder and PrepareStandModeGUI with their
 * prefabs, the Prepare panel of drag sources and counts, the delete target, the camera over the
 * field), one scene per location (ground at x >= 0, z >= 0 with its near corner at the origin, in
 * the camera's view, zombie generator beyond x = 20, background, void colliders) built from one
 * table, and the "<Location>Accent" scenes shown on screens over 900 wide.
 * The survivors stand near x = 13 and the zombies walk in from the right.
 */
using UnityEngine;

internal static partial class Scenes
{
    /// <summary>
    /// One row of the location table. Ground's x and y are world x and z. Voids may be null, and
    /// HasAccent is true unless a row turns it off.
    /// </summary>
    sealed class NightLocation
    {
        public string Name;
        public Rect Ground;
        public int Zombies;
        public float Frequency;
        public Rect[] Voids;
        public bool HasAccent = true;
    }

    /// <summary>
    /// Every ground rectangle starts at the origin, so its width and height are also its far edges
    /// in x and z.
    /// </summary>
    static readonly NightLocation[] NightLocations =
    {
        new NightLocation { Name = "Gym", Ground = new Rect(0, 0, 36, 17), Zombies = 6, Frequency = 3f },
        new NightLocation { Name = "Alley", Ground = new Rect(0, 0, 40, 11), Zombies = 5, Frequency = 3f, Voids = new[] { new Rect(24, 8, 2, 3) } },
        new NightLocation { Name = "PostOffice", Ground = new Rect(0, 0, 36, 17), Zombies = 6, Frequency = 3f },
        new NightLocation { Name = "Warehouse", Ground = new Rect(0, 0, 40, 22), Zombies = 8, Frequency = 2.5f, Voids = new[] { new Rect(22, 0, 3, 4), new Rect(22, 17, 3, 5) } },
        new NightLocation { Name = "RailYard", Ground = new Rect(0, 0, 42, 19), Zombies = 8, Frequency = 2.5f },
        new NightLocation { Name = "PowerPlant", Ground = new Rect(0, 0, 38, 17), Zombies = 7, Frequency = 3f, Voids = new[] { new Rect(18, 13, 10, 1) } },
        new NightLocation { Name = "Intersection", Ground = new Rect(0, 0, 40, 22), Zombies = 10, Frequency = 2f },
        new NightLocation { Name = "Store", Ground = new Rect(0, 0, 34, 14), Zombies = 5, Frequency = 3.5f, HasAccent = false },
        new NightLocation { Name = "Attic", Ground = new Rect(0, 0, 32, 11), Zombies = 4, Frequency = 4f },
        new NightLocation { Name = "Basement", Ground = new Rect(0, 0, 34, 13), Zombies = 6, Frequency = 3f, Voids = new[] { new Rect(16, 0, 1, 3) } },
    };

    static void RegisterNight()
    {
        Engine.RegisterScene("Night", BuildNight);
        foreach (NightLocation location in NightLocations)
        {
            // Each lambda captures its own copy of the row, so each scene builds its own location.
            NightLocation l = location;
            Engine.RegisterScene(l.Name, () => BuildLocation(l));
            if (l.HasAccent)
            {
                // The accent quad stands at the ground's centre x, 0.5 up, one unit beyond its far
                // z edge: for the Gym, (18, 0.5, 18).
                Engine.RegisterScene(l.Name + "Accent", () => NightQuad(l.Name + "Accent", new Vector3(l.Ground.center.x, 0.5f, l.Ground.yMax + 1f)));
            }
        }
    }

    static void BuildNight()
    {
        // The camera at (29.6, 23.27, -9.3) looks down at (20, 0, 6), over the ground's near part.
        Camera camera = Art.MainCamera(new Vector3(29.6f, 23.27f, -9.3f), new Vector3(20f, 0f, 6f));
        Art.Object("Directional light", new Vector3(0, 10, 0)).AddComponent<Light>();

        GameObject night = Art.Object("Night", Vector3.zero);
        // A nodeSize of 1 makes each grid cell one world unit, matching the unit ground rectangles
        // in the table.
        night.AddComponent<Pathfinder>().nodeSize = 1f;
        // PrepareStandModeGUI starts first: DefenseModeGlobals.Start needs its hints (resumed
        // sandbags) and should keep the camera position that the wide layout gives.
        PrepareStandModeGUI prepare = night.AddComponent<PrepareStandModeGUI>();
        DefenseModeGlobals defence = night.AddComponent<DefenseModeGlobals>();

        // The panel quad is put at viewport (0.4, 0.92), 2 units in front of the camera, and given
        // the camera's rotation so it faces the view.
        GameObject panel = NightQuad("UIPanelBkg", camera.ViewportToWorldPoint(new Vector3(0.4f, 0.92f, 2f)));
        panel.transform.rotation = camera.transform.rotation;
        panel.transform.localScale = new Vector3(2.2f, 0.35f, 1f);
        NightTexture("Hints", new Vector3(0.3f, 0.3f), new Rect(0, 0, 320, 160), null);
        Art.GuiText("ScoreText", new Vector3(0.72f, 0.94f), "0");

        // Each drag source is a 48-pixel square centred on its viewport point, with its count text
        // 0.05 to the right and 0.01 higher, and is tagged PrepareMode.
        NightTexture("SandbagsPlacementDragSource", new Vector3(0.06f, 0.92f), new Rect(-24, -24, 48, 48), null, "PrepareMode")
            .AddComponent<SandbagsPlacementDragSource>();
        prepare.numSandbagsText = NightText("NumSandbagsText", new Vector3(0.11f, 0.93f), null, "PrepareMode");
        NightTexture("SpongecakePlacementDragSource", new Vector3(0.2f, 0.92f), new Rect(-24, -24, 48, 48), null, "PrepareMode")
            .AddComponent<SpongecakePlacementDragSource>().spongecakeToInstantiate = Prefabs.Spongecake;
        prepare.numSpongecakesText = NightText("NumSpongecakesText", new Vector3(0.25f, 0.93f), null, "PrepareMode");

        // The bomb drag source, its count, the burn button and the help button are all parented
        // under this one transform at the origin.
        Transform bombGui = Art.Object("BombGUI", Vector3.zero).transform;
        NightTexture("BombPlacementDragSource", new Vector3(0.34f, 0.92f), new Rect(-24, -24, 48, 48), bombGui, "PrepareMode")
            .AddComponent<BombPlacementDragSource>().bombToInstantiate = Prefabs.Bomb;
        prepare.numBombsText = NightText("NumBombsText", new Vector3(0.39f, 0.93f), bombGui, "PrepareMode");
        defence.molotovButton = NightTexture("BurnButton", new Vector3(0.48f, 0.92f), new Rect(-24, -24, 48, 48), bombGui);
        defence.molotovButton.AddComponent<BurnButton>();
        // The molotov count and the burn button get no tag, unlike the Prepare controls; the
        // delete target's tag is PrepareModeDragging.
        defence.numMolotovsText = NightText("NumMolotovsText", new Vector3(0.53f, 0.93f), null);
        defence.helpButton = NightTexture("HelpButton", new Vector3(0.62f, 0.92f), new Rect(-20, -16, 40, 32), bombGui, "PrepareMode");
        defence.helpButton.AddComponent<HelpButton>();

        NightTexture("DeleteDragTarget", new Vector3(0.92f, 0.12f), new Rect(-40, -40, 80, 80), null, "PrepareModeDragging")
            .AddComponent<DeleteDragTarget>();
        // The loading text reads its string through Globals.Instance, so the Globals scene must
        // already have been built.
        defence.loadingText = Art.GuiText("LoadingText", new Vector3(0.5f, 0.5f), Globals.Instance.localization.GetString(Localization.ResourceKey.Loading)).gameObject;
        defence.obstaclesRoot = Art.Object("Obstacles", Vector3.zero);

        // Chained assignments give both components the very same prefab.
        defence.validObstacleGUIPrefab = prepare.validObstacle = Prefabs.ValidMarker;
        defence.invalidObstacleGUIPrefab = prepare.invalidObstacle = Prefabs.InvalidMarker;
        defence.sandbagsObstaclePrefab = prepare.sandbagsPrefab = Prefabs.Sandbags;
        defence.bombPrefab = Prefabs.Bomb;
        defence.spongecakePrefab = Prefabs.Spongecake;
        defence.molotovPrefab = Prefabs.Molotov;
        defence.reticlePrefab = Prefabs.Reticle;
        defence.molotovParticleEmitterPrefab = defence.molotovEffectEmitter = Prefabs.MolotovFire;
        prepare.nodeCollider = Prefabs.NodeCollider;
        prepare.placeObstaclesButtonTexture = Art.Texture("PlaceObstacles");
        prepare.endPrepareButtonTexture = Art.Texture("EndPrepare");
        prepare.uiBkg = Art.Texture("UIPanelBkg", 1024, 96);
    }

    /// <summary>Ground on layer 8 under the whole location, the generator near its right edge, void colliders on layer 13.</summary>
    static void BuildLocation(NightLocation location)
    {
        Rect g = location.Ground;
        // A box 1 high centred at y = -0.5 puts the ground's top at y = 0; for the Gym, centre
        // (18, -0.5, 8.5) and size 36 by 1 by 17.
        Art.Box("Ground", new Vector3(g.center.x, -0.5f, g.center.y), new Vector3(g.width, 1f, g.height), DefenseModeGlobals.LayerGround);
        // The background lies 1 unit below the ground and is scaled 20 units larger in each
        // direction: 56 by 37 for the Gym.
        NightQuad("Background", new Vector3(g.center.x, -1f, g.center.y)).transform.localScale = new Vector3(g.width + 20f, g.height + 20f, 1f);

        // The generator stands 4 units in from the ground's far x edge, at mid depth: (32, 0, 8.5)
        // for the Gym.
        ZombieGenerator generator = Art.Object("ZombieGenerator1", new Vector3(g.xMax - 4f, 0f, g.center.y)).AddComponent<ZombieGenerator>();
        generator.zombieResourceNames = Prefabs.ZombieNames;
        generator.totalNumberToGenerate = location.Zombies;
        generator.generationFrequency = location.Frequency;

        // A null Voids list is treated as empty. Each void box spans y from 0 to 2: the
        // Warehouse's Rect(22, 0, 3, 4) becomes a box centred at (23.5, 1, 2) covering x 22 to 25
        // and z 0 to 4.
        foreach (Rect v in location.Voids ?? new Rect[0])
        {
            Art.Box(location.Name + "Void", new Vector3(v.center.x, 1f, v.center.y), new Vector3(v.width, 2f, v.height), DefenseModeGlobals.LayerVoid);
        }
    }

    static GameObject NightQuad(string name, Vector3 position)
    {
        GameObject o = Art.Object(name, position);
        o.AddComponent<MeshFilter>().sharedMesh = Prefabs.Quad;
        // The quad's texture is looked up by the object's name, so NightQuad("Background", ...)
        // shows the "Background" texture.
        o.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = Art.Texture(name);
        return o;
    }

    /// <summary>A GUITexture placed by its viewport position and pixel inset alone (no scale), tagged if given.</summary>
    static GameObject NightTexture(string name, Vector3 position, Rect inset, Transform parent, string tag = null)
    {
        // No texture is passed here; a null tag leaves the object's existing tag unchanged.
        GameObject o = Art.GuiTexture(name, position, inset, null, parent).gameObject;
        o.tag = tag ?? o.tag;
        return o;
    }

    static GUIText NightText(string name, Vector3 position, Transform parent, string tag = null)
    {
        // The text starts empty and is given no content here.
        GUIText text = Art.GuiText(name, position, string.Empty, parent);
        text.gameObject.tag = tag ?? text.gameObject.tag;
        return text;
    }
}
