/*
 * The Night pieces: placement markers, the sandbags obstacle and its node collider, the bomb, the
 * sponge cake, the molotov, the aiming reticle and the particles they leave. Particles burn out
 * after a while, as the engine's particle emitters do.
 */
using UnityEngine;

internal static partial class Prefabs
{
    internal static GameObject ValidMarker, InvalidMarker, Sandbags, NodeCollider, Bomb, Spongecake, Molotov, Reticle, MolotovFire;

    static Mesh quad;

    /// <summary>The unit square that every placeholder renderer shows.</summary>
    internal static Mesh Quad
    {
        get
        {
            if (quad == null)
            {
                quad = new Mesh { name = "Quad" };
                quad.vertices = new[] { new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, -0.5f, 0) };
                quad.uv = new[] { new Vector2(1, 1), new Vector2(0, 1), new Vector2(0, 0), new Vector2(1, 0) };
                quad.triangles = new[] { 2, 1, 0, 0, 3, 2 };
            }
            return quad;
        }
    }

    static void BuildDefences()
    {
        ValidMarker = Piece("ValidPlacement", 0);
        InvalidMarker = Piece("InvalidPlacement", 0);

        Sandbags = Piece("Sandbags", 0);
        Obstacle obstacle = Sandbags.AddComponent<Obstacle>();
        obstacle.crossTex = Art.Texture("SandbagsCross");
        obstacle.northeastCornerTex = Art.Texture("SandbagsNortheastCorner");
        obstacle.northeastTex = Art.Texture("SandbagsNortheast");
        obstacle.northeastTeeTex = Art.Texture("SandbagsNortheastTee");
        obstacle.northwestCornerTex = Art.Texture("SandbagsNorthwestCorner");
        obstacle.northwestTex = Art.Texture("SandbagsNorthwest");
        obstacle.northwestTeeTex = Art.Texture("SandbagsNorthwestTee");
        obstacle.orphanTex = Art.Texture("SandbagsOrphan");
        obstacle.southeastCornerTex = Art.Texture("SandbagsSoutheastCorner");
        obstacle.southeastTeeTex = Art.Texture("SandbagsSoutheastTee");
        obstacle.southwestCornerTex = Art.Texture("SandbagsSouthwestCorner");
        obstacle.southwestTeeTex = Art.Texture("SandbagsSouthwestTee");

        NodeCollider = Engine.Prefab("NodeCollider");
        NodeCollider.layer = DefenseModeGlobals.LayerObstacle;
        NodeCollider.AddComponent<NodeCollider>();
        BoxCollider box = NodeCollider.AddComponent<BoxCollider>();
        box.center = new Vector3(0, -0.15f, 0);
        box.size = new Vector3(0.9f, 1.3f, 0.9f);

        Bomb = Piece("Bomb", DefenseModeGlobals.LayerBomb);
        Bomb bomb = Bomb.AddComponent<Bomb>();
        bomb.explosionPrefab = Particle("Explosion", 1.5f);
        bomb.blastRadius = 4f;
        bomb.maxDamage = 1000;
        Bomb.AddComponent<SphereCollider>().radius = 0.5f;

        Spongecake = Piece("Spongecake", DefenseModeGlobals.LayerSpongecake);
        Spongecake.AddComponent<Spongecake>().hitPoints = 60;
        Spongecake.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.8f);

        MolotovFire = Particle("MolotovFire", 3f);
        Molotov = Piece("Molotov", 0);
        Molotov molotov = Molotov.AddComponent<Molotov>();
        molotov.molotovParticleEmitterPrefab = MolotovFire;
        molotov.molotovWickParticleEmitterPrefab = Piece("MolotovWick", 0);

        Reticle = Piece("Reticle", 0);
        Reticle.GetComponent<Renderer>().sharedMaterial.color = new Color(1f, 0.2f, 0.2f, 0.8f);
    }

    /// <summary>A placeholder object outside the scene with a quad, its own material and a layer.</summary>
    static GameObject Piece(string name, int layer)
    {
        GameObject o = Engine.Prefab(name);
        o.layer = layer;
        o.AddComponent<MeshFilter>().sharedMesh = Quad;
        o.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
        o.GetComponent<Renderer>().sharedMaterial.mainTexture = Art.Texture(name);
        return o;
    }

    /// <summary>A particle effect that removes itself after some seconds.</summary>
    static GameObject Particle(string name, float seconds)
    {
        GameObject o = Piece(name, 0);
        o.AddComponent<Burnout>().seconds = seconds;
        return o;
    }
}

/// <summary>The engine's self-destroying particle emitter: gone some seconds after it starts.</summary>
internal sealed class Burnout : MonoBehaviour
{
    public float seconds;

    void Start()
    {
        Destroy(gameObject, seconds);
    }
}
