// A stand-in for the game engine's API: the static Engine class through which the start drives the
// frame loop, scenes, prefabs, resources and input, plus the object, message and coroutine machinery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class DrawnControl
    {
        public string Kind;
        public string Text;
        public float? Value;
        public Rect Rect;
    }

    public static class Engine
    {
        /// <summary>
        /// These six are the only messages this stub ever sends, unlike Unity, which also sends
        /// OnEnable, OnDestroy, FixedUpdate, and collision and trigger messages, among others.
        /// </summary>
        enum Msg { Awake, Start, Update, LateUpdate, OnGUI, OnDisable }

        public static TextWriter Log = Console.Out;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> created = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly List<(string name, bool additive)> loads = new List<(string, bool)>();
        static readonly List<string> scenes = new List<string>();
        static readonly List<DrawnControl> controls = new List<DrawnControl>();
        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
        static readonly Queue<bool> buttonQueue = new Queue<bool>();
        static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static int depth, frameNo;
        static bool inFrame, lastQueued, clickFree;
        static float guiOffsetX, guiOffsetY;
        internal static bool makingPrefab, held, downEdge, upEdge;
        internal static float px, py;
        internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static IReadOnlyList<string> LoadedScenes => scenes;
        public static IReadOnlyList<DrawnControl> Controls => controls;
        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !o.dead).ToArray();
        public static bool QuitRequested { get; internal set; }
        internal static bool IsLoading => loads.Count > 0;

        public static void Reset(int width, int height, string saveFolder, int seed)
        {
            objects.Clear();
            behaviours.Clear();
            created.Clear();
            coroutines.Clear();
            doomed.Clear();
            builders.Clear();
            resources.Clear();
            loads.Clear();
            scenes.Clear();
            controls.Clear();
            buttonQueue.Clear();
            pendingKeys = new HashSet<KeyCode>();
            keysUp = new HashSet<KeyCode>();
            depth = frameNo = 0;
            inFrame = lastQueued = held = downEdge = upEdge = makingPrefab = false;
            px = py = 0;
            Screen.width = width;
            Screen.height = height;
            // The game strips two folders off dataPath to find its documents folder: this keeps it in the save folder.
            Application.dataPath = Path.Combine(Path.GetFullPath(saveFolder), "Game", "Data");
            PlayerPrefs.Load(Path.Combine(saveFolder, "PlayerPrefs.txt"));
            Random.rng = new System.Random(seed);
            Time.time = 0;
            Time.frameCount = 0;
            QuitRequested = false;
            GUI.ResetState();
            Social.ResetState();
            GooglePlayGames.PlayGamesPlatform.ResetState();
        }

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        public static void AddResource(string path, Object obj) => resources[path] = obj;

        internal static Object LoadResource(string path) => resources.TryGetValue(path, out Object o) && o ? o : null;

        internal static void Build(Action action)
        {
            depth++;
            try
            {
                action();
            }
            finally
            {
                depth--;
            }
            if (depth == 0 && created.Count > 0)
            {
                MonoBehaviour[] list = created.ToArray();
                created.Clear();
                AwakeAll(list);
            }
        }

        public static GameObject Prefab(string name)
        {
            makingPrefab = true;
            try
            {
                return new GameObject(name);
            }
            finally
            {
                makingPrefab = false;
            }
        }

        public static void SetPointer(float x, float y, bool down)
        {
            px = x;
            py = y;
            if (down != lastQueued)
            {
                buttonQueue.Enqueue(down);
                lastQueued = down;
            }
        }

        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        public static void Frame()
        {
            inFrame = true;
            frameNo++;
            try
            {
                if (loads.Count > 0)
                {
                    var now = loads.ToArray();
                    loads.Clear();
                    foreach (var (name, additive) in now)
                    {
                        DoLoad(name, additive);
                    }
                }
                FlushDestroys();

                downEdge = upEdge = false;
                if (buttonQueue.Count > 0)
                {
                    bool want = buttonQueue.Dequeue();
                    if (want != held)
                    {
                        held = want;
                        downEdge = want;
                        upEdge = !want;
                    }
                }
                keysUp = pendingKeys;
                pendingKeys = new HashSet<KeyCode>();

                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.dead && mb.awoken && !mb.started && mb.on && !mb.go.prefab && mb.go.activeInHierarchy)
                    {
                        mb.started = true;
                        Send(mb, Msg.Start);
                    }
                }
                FlushDestroys();
                RunPhase(Msg.Update);
                ResumeCoroutines();
                FlushDestroys();
                RunPhase(Msg.LateUpdate);

                controls.Clear();
                clickFree = upEdge;
                // Each OnGUI runs once a frame here, whereas Unity calls OnGUI several times a
                // frame, once for each GUI event such as layout and repaint.
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.msgs[(int)Msg.OnGUI] != null && Runs(mb))
                    {
                        GUI.ResetState();
                        Send(mb, Msg.OnGUI);
                    }
                }
                FlushDestroys();
            }
            finally
            {
                inFrame = false;
                objects.RemoveAll(o => o.dead);
                behaviours.RemoveAll(b => b.dead);
                coroutines.RemoveAll(c => c.done);
                Time.frameCount++;
                // Time here is the frame count times deltaTime, not the elapsed time that Unity
                // measures between frames.
                Time.time = Time.frameCount * Time.deltaTime;
            }
        }

        static void RunPhase(Msg msg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.msgs[(int)msg] != null && Runs(mb))
                {
                    Send(mb, msg);
                }
            }
            FlushDestroys();
        }

        static bool Runs(MonoBehaviour mb) => !mb.dead && mb.started && mb.on && !mb.go.prefab && mb.go.activeInHierarchy;

        static void DoLoad(string name, bool additive)
        {
            if (!builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has no builder");
                return;
            }
            if (!additive)
            {
                foreach (GameObject g in objects.ToArray())
                {
                    if (!g.dead && g.transform.p == null && !g.keep)
                    {
                        DestroyNow(g);
                    }
                }
                scenes.Clear();
            }
            scenes.Add(name);
            Build(builder);
        }

        internal static void QueueLoad(string name, bool additive) => loads.Add((name, additive));

        // Objects and components.

        internal static void Register(GameObject g)
        {
            g.prefab = makingPrefab;
            if (!g.prefab)
            {
                objects.Add(g);
            }
        }

        internal static Component AddComponent(GameObject g, Type type, bool withRequired)
        {
            if (withRequired)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (rc.m_Type0 != null && g.GetComponent(rc.m_Type0) == null)
                    {
                        AddComponent(g, rc.m_Type0, true);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour mb)
            {
                mb.msgs = Messages(type);
                if (!g.prefab)
                {
                    behaviours.Add(mb);
                    Awaken(new[] { mb });
                }
            }
            return c;
        }

        static void Awaken(IEnumerable<MonoBehaviour> list)
        {
            if (depth > 0)
            {
                created.AddRange(list);
            }
            else
            {
                AwakeAll(list.ToArray());
            }
        }

        static void AwakeAll(MonoBehaviour[] list)
        {
            foreach (MonoBehaviour mb in list)
            {
                if (!mb.awoken && !mb.dead && !mb.go.prefab && mb.go.activeInHierarchy)
                {
                    mb.awoken = true;
                    Send(mb, Msg.Awake);
                }
            }
        }

        static IEnumerable<MonoBehaviour> BehavioursIn(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.dead)
                {
                    yield return mb;
                }
            }
            foreach (Transform kid in g.transform.kids.ToArray())
            {
                foreach (MonoBehaviour mb in BehavioursIn(kid.go))
                {
                    yield return mb;
                }
            }
        }

        static List<MonoBehaviour> Live(GameObject g) =>
            BehavioursIn(g).Where(mb => mb.on && mb.awoken && mb.go.activeInHierarchy).ToList();

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.activeFlag == value)
            {
                return;
            }
            if (!value)
            {
                List<MonoBehaviour> live = Live(g);
                g.activeFlag = false;
                live.ForEach(Disabled);
            }
            else
            {
                g.activeFlag = true;
                if (!g.prefab)
                {
                    Awaken(BehavioursIn(g).ToList());
                }
            }
        }

        internal static void Disabled(MonoBehaviour mb) => Send(mb, Msg.OnDisable);

        internal static void MakePrefab(GameObject g)
        {
            g.prefab = true;
            objects.Remove(g);
            behaviours.RemoveAll(b => b.go == g);
            foreach (Transform kid in g.transform.kids)
            {
                MakePrefab(kid.go);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj)
            {
                return;
            }
            // Outside a frame, a Destroy with no delay takes effect at once in this stub, while
            // Unity always defers destruction until after the current Update loop.
            if (delay <= 0 && !inFrame)
            {
                DestroyNow(obj);
            }
            else
            {
                doomed.Add((obj, Time.time + Math.Max(delay, 0)));
            }
        }

        static void FlushDestroys()
        {
            for (int i = 0; i < doomed.Count; i++)
            {
                if (doomed[i].due <= Time.time + 1e-4f)
                {
                    Object obj = doomed[i].obj;
                    doomed.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject g)
            {
                Live(g).ForEach(Disabled);
                Kill(g);
                g.transform.p?.kids.Remove(g.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, while Unity refuses it and logs
                // an error.
                if (c is Transform)
                {
                    return;
                }
                if (c is MonoBehaviour mb && mb.on && mb.awoken && c.go.activeInHierarchy)
                {
                    Disabled(mb);
                }
                c.dead = true;
                c.go.comps.Remove(c);
            }
            else
            {
                obj.dead = true;
            }
        }

        static void Kill(GameObject g)
        {
            g.dead = true;
            g.comps.ForEach(c => c.dead = true);
            g.transform.kids.ForEach(k => Kill(k.go));
        }

        // Instantiate: copies an object with its children into the scene.

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).go;
            Object result = null;
            Build(() =>
            {
                var map = new Dictionary<Object, Object>();
                GameObject root = CopyTree(source, null, map);
                root.name = source.name + "(Clone)";
                Transform t = root.transform;
                t.lp = place ? position : source.transform.position;
                t.lr = place ? rotation : source.transform.rotation;
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, (Component)pair.Value, map);
                    }
                }
                result = map[original];
            });
            return result;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.lp = src.transform.lp;
            g.transform.lr = src.transform.lr;
            g.transform.ls = src.transform.ls;
            if (parent != null)
            {
                g.transform.p = parent;
                parent.kids.Add(g.transform);
            }
            foreach (Component c in src.comps.ToArray())
            {
                if (!(c is Transform) && !c.dead)
                {
                    Component n = AddComponent(g, c.GetType(), false);
                    map[c] = n;
                    if (c is Behaviour b)
                    {
                        ((Behaviour)n).on = b.on;
                    }
                }
            }
            foreach (Transform kid in src.transform.kids.ToArray())
            {
                if (!kid.dead)
                {
                    CopyTree(kid.go, g.transform, map);
                }
            }
            return g;
        }

        // Game scripts: public and [SerializeField] fields of serializable types. Stand-in components (this assembly):
        // public and [SerializeField] fields and auto-property values; their other private fields are run-time state.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool builtIn = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(all))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    bool saved = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (builtIn ? !saved && f.Name[0] != '<' : !saved || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object))
            {
                return false;
            }
            return t.Assembly == typeof(Object).Assembly || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (value is Array a)
            {
                var n = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                {
                    for (int i = 0; i < n.Length; i++)
                    {
                        n.SetValue(Remap(a.GetValue(i), map), i);
                    }
                }
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(value.GetType());
                foreach (object x in list)
                {
                    n.Add(Remap(x, map));
                }
                return n;
            }
            // Instances of a serializable class held in a field are shared between the original
            // and the clone here, while Unity's Instantiate gives the clone its own copies.
            return value;
        }

        // Messages, found by reflection whatever their access.

        static MethodInfo[] Messages(Type type)
        {
            if (!messageCache.TryGetValue(type, out MethodInfo[] found))
            {
                found = new MethodInfo[6];
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (int i = 0; i < found.Length; i++)
                {
                    string name = ((Msg)i).ToString();
                    for (Type t = type; found[i] == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        found[i] = t.GetMethods(all).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                    }
                }
                messageCache[type] = found;
            }
            return found;
        }

        static void Send(MonoBehaviour mb, Msg msg)
        {
            MethodInfo m = mb.msgs[(int)msg];
            if (m == null)
            {
                return;
            }
            try
            {
                // A Start that returns IEnumerator only creates its enumerator here and runs none
                // of its body, unlike Unity, which runs such a Start as a coroutine.
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(mb.GetType().Name + "." + msg, e.InnerException);
            }
        }

        static void LogException(string where, Exception e) => Log.WriteLine("Exception in " + where + ": " + e);

        // Coroutines.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, startFrame = inFrame ? frameNo : -1 };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    LogException(co.owner.GetType().Name + " coroutine", ex);
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator sub)
                {
                    co.stack.Push(sub);
                    continue;
                }
                // Any other yielded value, including WaitForSeconds, WaitForEndOfFrame or null,
                // resumes on the next frame after Update in this stub, unlike Unity, which waits
                // the given seconds or until the end of the frame.
                co.wait = e.Current as Coroutine;
                return;
            }
            co.done = true;
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.startFrame == frameNo || (co.wait != null && !co.wait.done))
                {
                    continue;
                }
                if (!co.owner || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                co.wait = null;
                Step(co);
            }
        }

        // Immediate GUI support.

        internal static Rect Record(string kind, string text, float? value, Rect r)
        {
            var abs = new Rect(r.x + guiOffsetX, r.y + guiOffsetY, r.width, r.height);
            controls.Add(new DrawnControl { Kind = kind, Text = text ?? "", Value = value, Rect = abs });
            return abs;
        }

        internal static bool PointerIn(Rect r)
        {
            float x = px, y = Screen.height - py;
            return x >= r.x && x < r.x + r.width && y >= r.y && y < r.y + r.height;
        }

        internal static bool TakeClick(Rect abs)
        {
            if (clickFree && PointerIn(abs))
            {
                clickFree = false;
                return true;
            }
            return false;
        }

        internal static void InWindow(Rect r, Action body)
        {
            float ox = guiOffsetX, oy = guiOffsetY;
            guiOffsetX += r.x;
            guiOffsetY += r.y;
            try
            {
                body();
            }
            finally
            {
                guiOffsetX = ox;
                guiOffsetY = oy;
            }
        }
    }
}
