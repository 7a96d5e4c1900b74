/*
 * The people of the night: the survivors TokenHD, CandiHD, OmaHD and ZedHD (loaded by Globals), and
 * the zombies that ZombieGenerator loads by name, registered with and without "HD". Each is a
 * billboard with one animation per name (and, for survivors, per weapon category), an axis-aligned
 * collider on its layer, and the game data chosen for it here. A wave spends 2 to 6 of its budget
 * (9 x the generator's difficulty) on each zombie, so that the waves of an Easy game's later nights
 * can be met with the guns, bombs, molotovs and sandbags that the days give.
 */
using System;
using UnityEngine;

internal static partial class Prefabs
{
    /// <summary>The zombie resource names, weakest first; the locations spawn them through ZombieGenerator.</summary>
    internal static readonly string[] ZombieNames = { "Zombie", "FemaleZombie", "FastZombie", "ClimberZombie", "SoldierZombie" };

    static readonly BillboardAnimation.AnimationName[] SurvivorAnimations =
    {
        BillboardAnimation.AnimationName.Idle, BillboardAnimation.AnimationName.Move, BillboardAnimation.AnimationName.Shoot,
        BillboardAnimation.AnimationName.Reload, BillboardAnimation.AnimationName.Die, BillboardAnimation.AnimationName.Dead,
        BillboardAnimation.AnimationName.Throw, BillboardAnimation.AnimationName.StandLeftRight, BillboardAnimation.AnimationName.StandLeftEnd,
    };

    static readonly BillboardAnimation.AnimationName[] ZombieAnimations =
    {
        BillboardAnimation.AnimationName.Idle, BillboardAnimation.AnimationName.Move, BillboardAnimation.AnimationName.Maul,
        BillboardAnimation.AnimationName.AttackObstacle, BillboardAnimation.AnimationName.Die, BillboardAnimation.AnimationName.Dead,
        BillboardAnimation.AnimationName.PrepareToClimb, BillboardAnimation.AnimationName.ClimbOver,
    };

    static void BuildPeople()
    {
        Weapon.WeaponCategory[] categories = (Weapon.WeaponCategory[])Enum.GetValues(typeof(Weapon.WeaponCategory));
        foreach (string name in new[] { "Token", "Candi", "Oma", "Zed" })
        {
            GameObject survivor = Person(name + "HD", DefenseModeGlobals.LayerHuman, new Vector3(0, 0.3f, 0), SurvivorAnimations, categories);
            survivor.GetComponent<Biped>().maxSpeed = 2f;
            Human human = survivor.AddComponent<Human>();
            human.survivorName = name;
            human.hitPoints = 100;
            human.shotOriginHeight = 1.2f;
            human.shotAccuracy = 0.1f;
            human.reloadSkillCoefficient = 1f;
            human.obstacleImpactParticlePrefab = Particle("BulletImpact", 0.5f);
            Engine.AddResource(survivor.name, survivor);
        }

        GameObject hit = Particle("ZombieHit", 0.5f);
        GameObject fire = Particle("ZombieFire", 5f);
        ZombiePrefab("Zombie", 100, 1.2f, 10, 0f, 2f, false, hit, fire);
        ZombiePrefab("FemaleZombie", 80, 1.4f, 10, 0f, 2f, false, hit, fire);
        ZombiePrefab("FastZombie", 70, 2.2f, 8, 3f, 3f, false, hit, fire);
        ZombiePrefab("ClimberZombie", 90, 1.2f, 10, 5f, 4f, true, hit, fire);
        ZombiePrefab("SoldierZombie", 250, 1f, 20, 8f, 6f, false, hit, fire);
    }

    static void ZombiePrefab(string name, int hitPoints, float speed, int maulDamage, float minDifficulty, float cost, bool climbs, GameObject hit, GameObject fire)
    {
        foreach (string resourceName in new[] { name, name + "HD" })
        {
            GameObject o = Person(resourceName, DefenseModeGlobals.LayerZombie, Vector3.zero, ZombieAnimations, new[] { Weapon.WeaponCategory.None });
            Biped biped = o.GetComponent<Biped>();
            biped.usePathfinding = true;
            biped.climbsObstacles = climbs;
            biped.maxSpeed = speed;
            Zombie zombie = o.AddComponent<Zombie>();
            zombie.hitPoints = hitPoints;
            zombie.targetHeight = 1.2f;
            zombie.elevation = 0.8f;
            zombie.maulFrequency = 1f;
            zombie.maulDamage = maulDamage;
            zombie.climbsObstacles = climbs;
            zombie.minDifficulty = minDifficulty;
            zombie.difficultyCost = cost;
            zombie.overpenetrationParticlePrefab = hit;
            zombie.fireParticlePrefab = fire;
            Engine.AddResource(resourceName, o);
        }
    }

    /// <summary>A billboard with an animation atlas (16 facing rows) per animation and weapon category, and a box on its layer.</summary>
    static GameObject Person(string name, int layer, Vector3 boxCentre, BillboardAnimation.AnimationName[] animations, Weapon.WeaponCategory[] categories)
    {
        GameObject o = Engine.Prefab(name);
        o.layer = layer;
        o.AddComponent<MeshFilter>().sharedMesh = Quad;
        o.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
        o.AddComponent<Billboard>().texture = Art.Texture(name, 64, 64);
        Art.Source(o);
        o.AddComponent<Biped>();
        o.AddComponent<BillboardAnimationManager>();
        Texture2D atlas = Art.Texture(name + "Frames", 256, 256);
        foreach (Weapon.WeaponCategory category in categories)
        {
            foreach (BillboardAnimation.AnimationName animationName in animations)
            {
                BillboardAnimation animation = o.AddComponent<BillboardAnimation>();
                animation.animationName = animationName;
                animation.weaponCategory = category;
                animation.animationFramesAtlas = atlas;
                animation.maxFrame = 7;
                animation.clampToEnd = animationName == BillboardAnimation.AnimationName.Dead;
            }
        }
        BoxCollider box = o.AddComponent<BoxCollider>();
        box.center = boxCentre;
        box.size = new Vector3(0.8f, 1.6f, 0.8f);
        return o;
    }
}
