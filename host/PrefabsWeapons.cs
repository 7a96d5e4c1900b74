/*
 * The weapon prefabs (Globals.weaponObjects, in Equip's list order and the Daylight search's order):
 * the two handguns that a new game starts with, three guns that the search finds from later days,
 * and the seven found items that raise mojo. Firing numbers are game data, chosen once here: a
 * survivor with the .22 puts about 8.5 damage a second into a zombie that every shot hits; the rifle,
 * the submachine gun and the shotgun put in about four times that (a rifle shot fells a zombie on
 * Easy), and a day's search of about six hours a survivor finds each of them about one day in three,
 * as an Easy game needs by its later nights.
 */
using System.Collections.Generic;
using UnityEngine;

internal static partial class Prefabs
{
    internal static GameObject[] Weapons;

    static void BuildWeapons()
    {
        Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        AudioClip reload = Art.Clip("Reload");
        List<GameObject> weapons = new List<GameObject>();

        void Add(string name, Weapon.WeaponCategory category, string clipName, int minFindDay, float findChance,
            int shots, float shotGap, float spread, float damage, float accuracy, int clip, float reloadTime, float burstGap)
        {
            GameObject o = Engine.Prefab(name);
            Weapon weapon = o.AddComponent<Weapon>();
            weapon.weaponName = name;
            weapon.category = category;
            weapon.isFoundItem = category == Weapon.WeaponCategory.None;
            weapon.panelTexture = Art.Texture(name + " Panel", 128, 128);
            weapon.audioClipName = clipName;
            if (!clips.TryGetValue(clipName, out AudioClip fire))
            {
                clips[clipName] = fire = Art.Clip(clipName);
            }
            weapon.fireBurstAudioClip = fire;
            weapon.reloadAudioClip = reload;
            weapon.minFindDay = minFindDay;
            weapon.findChancePerDay = findChance;
            weapon.numShotsPerBurst = shots;
            weapon.burstShotTimePeriod = shotGap;
            weapon.burstShotSpread = spread;
            weapon.shotDamage = damage;
            weapon.accuracy = accuracy;
            weapon.numBurstsPerClip = clip;
            weapon.reloadTime = reloadTime;
            weapon.normalShotPeriod = burstGap;
            weapons.Add(o);
        }

        Add(".22 Pistol", Weapon.WeaponCategory.Handgun, "PistolShot", 0, 0.2f, 1, 0.1f, 0.02f, 10, 0.1f, 8, 2, 1);
        Add("9mm Glock 17", Weapon.WeaponCategory.Handgun, "GlockShot", 0, 0.25f, 1, 0.1f, 0.02f, 14, 0.08f, 12, 2, 0.8f);
        Add("Hunting Rifle", Weapon.WeaponCategory.Rifle, "RifleShot", 1, 0.3f, 1, 0.1f, 0.01f, 70, 0.04f, 5, 3, 1.6f);
        Add("Submachine Gun", Weapon.WeaponCategory.SMG, "SMGBurst", 2, 0.3f, 3, 0.1f, 0.05f, 12, 0.15f, 10, 2.5f, 0.9f);
        Add("Pump Shotgun", Weapon.WeaponCategory.Shotgun, "ShotgunBlast", 3, 0.3f, 5, 0, 0.08f, 12, 0.25f, 6, 3, 1.4f);
        foreach (string item in new[]
        {
            "Righteous Beef Jerky", "Rich, sensual, dark...chocolate", "A pack of cigarettes",
            "A Ridiculously Stimulating Energy Drink", "Fabulous hair care products", "A Generic Cola",
            "A medley of healthy vegetables"
        })
        {
            Add(item, Weapon.WeaponCategory.None, "FoundItem", 0, 0.15f, 1, 0, 0, 0, 0, 1, 1, 1);
        }
        Weapons = weapons.ToArray();
    }
}
