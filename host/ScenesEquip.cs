/*
 * The Equip scene: ArmSurvivorsGUI over a full-screen back image, the three weapon list panels
 * on the left (scroll regions above and below them, Done at the top right, all in the back
 * image's art), the four armable survivors in a 2x2 grid on the right with their labels and mojo
 * bars, and the help button; an orthographic camera that is also the survivors' camera.
 */
using UnityEngine;

internal static partial class Scenes
{
    static void RegisterEquip()
    {
        Engine.RegisterScene("Equip", BuildEquip);
    }

    static void BuildEquip()
    {
        float width = Screen.width, height = Screen.height;
        // The camera sits at z = -10 looking at the origin and is made orthographic here, before
        // the survivor loop below; EquipSurvivor turns viewport spots into world points through
        // this same camera, so its position and projection must be set first.
        Camera camera = Art.MainCamera(new Vector3(0, 0, -10), Vector3.zero);
        camera.orthographic = true;
        Art.Source(camera.gameObject);

        // The back image's inset is the whole screen in pixels; its art is 480 by 320, and the
        // panel and text positions below are written in that art's pixels, divided by 480 or 320
        // to give viewport fractions.
        GUITexture back = Art.GuiTexture("BackImage", Vector3.zero, new Rect(0, 0, width, height), Art.Texture("EquipBackground", 480, 320));
        back.gameObject.AddComponent<BackImageSizer>();

        ArmSurvivorsGUI gui = new GameObject("ArmSurvivorsGUI").AddComponent<ArmSurvivorsGUI>();
        gui.armSoundSource = Art.Source(gui.gameObject, Art.Clip("Arm"));
        gui.defaultWeaponName = ".22 Pistol";
        gui.survivorsCamera = camera;

        // A list panel is 66 art pixels square, scaled by the screen height: on a screen 640 high,
        // size = 66 * 640 / 320 = 132 pixels, and the inset centres the panel on its position.
        float size = 66 * height / 320;
        gui.listItemGUITextures = new GUITexture[3];
        GUIText[] quantities = new GUIText[3];
        // Panel centre heights in art pixels from the bottom, top panel first: 219 / 320 gives
        // viewport y of about 0.684. Each quantity text sits 28 art pixels below its panel and at
        // x = 140 / 480, right of the panel's x = 95 / 480.
        float[] rows = { 219, 145.5f, 72 };
        for (int i = 0; i < 3; i++)
        {
            GUITexture panel = Art.GuiTexture("Item" + (i + 1) + "Panel", new Vector3(95 / 480f, rows[i] / 320f, 1),
                new Rect(-size / 2, -size / 2, size, size), Art.Texture("EmptyPanel", 128, 128));
            // visualIndex is the same i as the panel's slot in listItemGUITextures and its
            // quantity text.
            panel.gameObject.AddComponent<ItemPanel>().visualIndex = i;
            gui.listItemGUITextures[i] = panel;
            quantities[i] = Art.GuiText("Item" + (i + 1) + "QtyText", new Vector3(140 / 480f, (rows[i] - 28) / 320f, 2));
        }
        gui.item1QtyText = quantities[0];
        gui.item2QtyText = quantities[1];
        gui.item3QtyText = quantities[2];

        // names, spots and armableSurvivorObjects share one order (top left, top right, bottom
        // right, bottom left in viewport fractions), and the named fields set after the loop read
        // back by that order.
        string[] names = { "Token", "Candi", "Oma", "Zed" };
        Vector2[] spots = { new Vector2(0.55f, 0.68f), new Vector2(0.82f, 0.68f), new Vector2(0.82f, 0.27f), new Vector2(0.55f, 0.27f) };
        gui.armableSurvivorObjects = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            Vector2 spot = spots[i];
            gui.armableSurvivorObjects[i] = EquipSurvivor(names[i], camera, spot);
            string bar = "Survivor" + (i + 1);
            // The mojo bar sits 0.1 left of and 0.08 below the survivor's spot. The level inset is
            // 1 pixel in from each side of the 10-by-74 background and half its height.
            Vector3 barAt = new Vector3(spot.x - 0.1f, spot.y - 0.08f, 1);
            Art.GuiTexture(bar + "MojoBkg", barAt, new Rect(0, 0, 10, 74));
            Art.GuiTexture(bar + "MojoLevel", barAt, new Rect(1, 0, 8, 37));
            Art.GuiText(bar + "Accuracy", new Vector3(spot.x - 0.1f, spot.y + 0.06f, 2), "Mojo");
        }
        gui.token = gui.armableSurvivorObjects[0];
        gui.candi = gui.armableSurvivorObjects[1];
        gui.oma = gui.armableSurvivorObjects[2];
        gui.zed = gui.armableSurvivorObjects[3];

        // The help button is a 48-pixel square centred at the top middle of the screen.
        Art.GuiTexture("HelpButton", new Vector3(0.5f, 0.92f, 2), new Rect(-24, -24, 48, 48)).gameObject.AddComponent<HelpButton>();
    }

    static GameObject EquipSurvivor(string name, Camera camera, Vector2 spot)
    {
        // The viewport spot becomes a screen pixel, then a world point at the near plane; for
        // example, spot (0.55, 0.68) on a 480-by-320 screen is pixel (264, 217.6). z is then
        // forced to 1.
        Vector3 at = camera.ScreenToWorldPoint(new Vector3(Screen.width * spot.x, Screen.height * spot.y, camera.nearClipPlane));
        at.z = 1;
        GameObject o = Art.Object(name, at);
        o.transform.localScale = new Vector3(2, 2, 1);
        o.AddComponent<Billboard>().texture = Art.Texture(name + "Billboard");
        o.AddComponent<BillboardAnimationManager>();
        // One Idle animation per category, None included, with atlas names built from the
        // category's name, for example "TokenIdleRifle". Frames of 32 pixels in a 512 atlas give
        // 16 per row.
        foreach (Weapon.WeaponCategory category in new[] { Weapon.WeaponCategory.Handgun, Weapon.WeaponCategory.Rifle,
            Weapon.WeaponCategory.SMG, Weapon.WeaponCategory.Shotgun, Weapon.WeaponCategory.None })
        {
            BillboardAnimation idle = o.AddComponent<BillboardAnimation>();
            idle.animationName = BillboardAnimation.AnimationName.Idle;
            idle.weaponCategory = category;
            idle.animationFramesAtlas = Art.Texture(name + "Idle" + category, 512, 512);
            idle.frameSizePixels = 32;
            idle.maxFrame = 15;
        }
        ArmableSurvivor survivor = o.AddComponent<ArmableSurvivor>();
        survivor.survivorName = name;
        survivor.nameLabel = Art.GuiText(name + "Name", new Vector3(spot.x, spot.y - 0.13f, 2));
        survivor.weaponLabel = Art.GuiText(name + "Weapon", new Vector3(spot.x, spot.y - 0.18f, 2));
        // Each item sound is looked up by the survivor's name plus the item, for example
        // "CandiSoda".
        survivor.acceptBeefJerkySound = Art.Clip(name + "Jerky");
        survivor.acceptChocolateSound = Art.Clip(name + "Chocolate");
        survivor.acceptCigarettesSound = Art.Clip(name + "Cigarettes");
        survivor.acceptEnergyDrinkSound = Art.Clip(name + "EnergyDrink");
        survivor.acceptHairCareSound = Art.Clip(name + "HairCare");
        survivor.acceptSodaSound = Art.Clip(name + "Soda");
        survivor.acceptVeggiesSound = Art.Clip(name + "Veggies");
        return o;
    }
}
