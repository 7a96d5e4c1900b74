// A stand-in for the game engine's API: state-only rendering and sound (nothing is drawn or heard).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Color color = Color.white;

        public Material()
        {
            name = "Material";
        }

        internal Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (KeyValuePair<string, Texture> pair in source.textures)
            {
                textures[pair.Key] = pair.Value;
            }
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetTexture(string propertyName, Texture texture) => textures[propertyName] = texture;

        internal Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];

        public Mesh()
        {
        }

        internal Mesh(Mesh source)
        {
            name = source.name;
            m_Vertices = (Vector3[])source.m_Vertices.Clone();
            m_Normals = (Vector3[])source.m_Normals.Clone();
            m_Uv = (Vector2[])source.m_Uv.Clone();
            m_Triangles = (int[])source.m_Triangles.Clone();
            bounds = source.bounds;
        }

        // Assigning vertices recomputes the bounds, as the engine does.
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set
            {
                m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            // A normals array of any length is kept in this stub, whereas the engine rejects one
            // whose length differs from the vertex count.
            set => m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0];
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            // As with normals, a uv array of any length is kept here, where the engine requires
            // exactly one entry for each vertex.
            set => m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0];
        }

        public int[] triangles
        {
            get => (int[])m_Triangles.Clone();
            // Indices are kept unchecked in this stub, whereas the engine rejects triangles whose
            // count is not a multiple of three or that refer past the end of the vertex array.
            set => m_Triangles = value != null ? (int[])value.Clone() : new int[0];
        }

        internal Bounds bounds { get; set; }

        internal void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        private bool ownsMesh;

        // Reading gives this filter its own copy of a shared mesh; assigning makes the mesh its own.
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh && sharedMesh != null)
                {
                    sharedMesh = new Mesh(sharedMesh) { name = sharedMesh.name + " Instance" };
                    ownsMesh = true;
                }
                return sharedMesh;
            }
            set
            {
                sharedMesh = value;
                ownsMesh = true;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        // Every renderer starts with a plain material of its own, so that scripts can set textures and colours.
        public Material sharedMaterial = new Material { name = "Default-Material" };

        private bool ownsMaterial;

        // Reading gives this renderer its own copy of a shared material; assigning makes the material its own.
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownsMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownsMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
    }

    /// <summary>
    /// Every clip lasts one second in this stub unless its length is set otherwise, whereas the
    /// engine reports the duration of the clip's actual audio.
    /// </summary>
    public class AudioClip : Object
    {
        // Seconds. A source playing the clip reports isPlaying for this long.
        internal float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        private bool playing;
        private float playEnd;
        private float oneShotEnd = float.NegativeInfinity;

        // Playing from Play until Stop, or until the clip's length runs out when not looping,
        // or while a one-shot clip lasts; a disabled source or an inactive object plays nothing.
        public bool isPlaying
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                return (playing && (loop || Time.time < playEnd)) || Time.time < oneShotEnd;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            playEnd = Time.time + clip.length;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }
    }
}
