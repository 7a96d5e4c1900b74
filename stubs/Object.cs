// A stand-in for the game engine's API: the base Object (a destroyed one compares equal to null) and
// GameObject (components, activity, tags, layers, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool dead;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, false, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, true, position, rotation);

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);

        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g)
            {
                g.transform.root.gameObject.keep = true;
            }
        }

        internal Object Copy() => (Object)MemberwiseClone();

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.dead;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && dead;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeFlag = true, keep, prefab;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { go = this };
            comps.Add(transform);
            Engine.Register(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get; }

        /// <summary>
        /// Any int is accepted as a layer in this stub, whereas the engine only takes layers 0 to
        /// 31 and logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas the engine throws when a tag that
        /// is not defined in the project is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeFlag;

        public bool activeInHierarchy => activeFlag && (transform.p == null || transform.p.go.activeInHierarchy);

        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => !c.dead && type.IsInstanceOfType(c));

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component[] GetComponents(Type type) => comps.Where(c => !c.dead && type.IsInstanceOfType(c)).ToArray();

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            Component found = GetComponent(type);
            foreach (Transform kid in transform.kids)
            {
                found = found ?? kid.go.GetComponentInChildren(type);
            }
            return found;
        }

        /// <summary>An active object by name, by path "A/B", or by root path "/A/B".</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject g in Engine.objects)
            {
                if (g.dead || g.name != parts[parts.Length - 1] || !g.activeInHierarchy)
                {
                    continue;
                }
                Transform t = g.transform.p;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.go.name == parts[i]; i--)
                {
                    t = t.p;
                }
                if (i < 0 && (!rooted || t == null))
                {
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike the engine, which
        /// throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(g => !g.dead && g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
