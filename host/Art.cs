/*
 * Blank placeholder art and the small builders that the scenes and prefabs share: textures,
 * clips and fonts carry only a name and a size, and the objects get just the components that the
 * game's scripts look up.
 */
using UnityEngine;

internal static class Art
{
    public static Texture2D Texture(string name, int width = 64, int height = 64)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.name = name;
        return texture;
    }

    public static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    public static GameObject Object(string name, Vector3 position, Transform parent = null)
    {
        GameObject o = new GameObject(name);
        o.transform.position = position;
        if (parent != null)
        {
            o.transform.parent = parent;
        }
        return o;
    }

    /// <summary>A GUITexture placed in viewport units with its pixel inset (scale zero: the inset alone sizes it).</summary>
    public static GUITexture GuiTexture(string name, Vector3 position, Rect pixelInset, Texture2D texture = null, Transform parent = null)
    {
        GUITexture guiTexture = Object(name, position, parent).AddComponent<GUITexture>();
        guiTexture.transform.localScale = Vector3.zero;
        guiTexture.pixelInset = pixelInset;
        guiTexture.texture = texture ?? Texture(name, (int)pixelInset.width, (int)pixelInset.height);
        return guiTexture;
    }

    public static GUIText GuiText(string name, Vector3 position, string text = "", Transform parent = null)
    {
        GUIText guiText = Object(name, position, parent).AddComponent<GUIText>();
        guiText.text = text;
        return guiText;
    }

    public static AudioSource Source(GameObject o, AudioClip clip = null)
    {
        AudioSource source = o.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    /// <summary>The camera tagged MainCamera, at position and looking at a point.</summary>
    public static Camera MainCamera(Vector3 position, Vector3 lookAt)
    {
        GameObject o = Object("Main Camera", position);
        o.tag = "MainCamera";
        o.transform.LookAt(lookAt);
        return o.AddComponent<Camera>();
    }

    /// <summary>An object with an axis-aligned box collider on a layer.</summary>
    public static BoxCollider Box(string name, Vector3 centre, Vector3 size, int layer, Transform parent = null)
    {
        GameObject o = Object(name, centre, parent);
        o.layer = layer;
        BoxCollider box = o.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }
}
