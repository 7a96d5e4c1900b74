// A stand-in for the game engine's API: Component, Behaviour, MonoBehaviour (messages and coroutines),
// the attributes scripts carry and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component[] GetComponents(Type type) => go.GetComponents(type);

        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
    }

    public class Behaviour : Component
    {
        internal bool on = true;

        /// <summary>Disabling an awoken MonoBehaviour on an active object sends OnDisable.</summary>
        public bool enabled
        {
            get => on;
            // Setting enabled to true sends no message in this stub, unlike Unity, which calls
            // OnEnable when a behaviour on an active object is enabled.
            set
            {
                if (on == value)
                {
                    return;
                }
                bool wasLive = on && go.activeInHierarchy;
                on = value;
                if (!value && wasLive && this is MonoBehaviour mb && mb.awoken)
                {
                    Engine.Disabled(mb);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal MethodInfo[] msgs;

        /// <summary>Runs the routine up to its first yield now; it resumes once a frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine wait;
        internal int startFrame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class SerializeField : Attribute
    {
    }
}
