// Plain stand-in for the Unity engine (not Unity's code): Component, Behaviour, MonoBehaviour, coroutines and script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual void OnAdded() { }
        internal virtual void OnRemoved() { }

        internal override void DestroyNow()
        {
            // Unity also refuses to destroy a Transform, but it logs an error; this stub returns
            // without a message.
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour b) b.SendDisableAndDestroy();
            gameObject.components.Remove(this);
            OnRemoved();
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy && b.awoken)
                    StandInPlayer.Invoke(value ? b.onEnable : b.onDisable);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal int order;
        internal long serial;
        internal Action awake, onEnable, start, update, lateUpdate, onGUI, onDisable, onDestroy;
        internal Func<IEnumerator> startRoutine;
        internal Action<bool> onFocus;

        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] messageNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnGUI", "OnDisable", "OnDestroy", "OnApplicationFocus" };

        public MonoBehaviour()
        {
            MethodInfo[] m = Messages(GetType());
            awake = Bind<Action>(m[0]); onEnable = Bind<Action>(m[1]);
            if (m[2] != null)
            {
                if (m[2].ReturnType == typeof(IEnumerator)) startRoutine = Bind<Func<IEnumerator>>(m[2]);
                else start = Bind<Action>(m[2]);
            }
            update = Bind<Action>(m[3]); lateUpdate = Bind<Action>(m[4]); onGUI = Bind<Action>(m[5]);
            onDisable = Bind<Action>(m[6]); onDestroy = Bind<Action>(m[7]); onFocus = Bind<Action<bool>>(m[8]);
            var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(GetType(), typeof(DefaultExecutionOrder), true);
            order = attribute?.order ?? 0;
        }

        T Bind<T>(MethodInfo method) where T : Delegate => method == null ? null : (T)Delegate.CreateDelegate(typeof(T), this, method);

        /// <summary>Message methods, public or private, looked up on the script's class and its bases.</summary>
        static MethodInfo[] Messages(Type type)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue(type, out MethodInfo[] found)) return found;
                found = new MethodInfo[messageNames.Length];
                for (int i = 0; i < messageNames.Length; i++)
                {
                    Type[] parameters = i == 8 ? new[] { typeof(bool) } : Type.EmptyTypes;
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
                        found[i] = t.GetMethod(messageNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                    if (found[i] != null && i != 2 && found[i].ReturnType != typeof(void)) found[i] = null;
                    if (found[i] != null && i == 2 && found[i].ReturnType != typeof(void) && found[i].ReturnType != typeof(IEnumerator)) found[i] = null;
                }
                messageCache[type] = found;
                return found;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StandInPlayer.StartCoroutine(this, routine);

        /// <summary>Became active in the hierarchy: Awake once, then OnEnable when enabled.</summary>
        internal void Activate()
        {
            if (!awoken) { awoken = true; StandInPlayer.Invoke(awake); if (destroyed || !gameObject.activeInHierarchy) return; }
            if (enabled) StandInPlayer.Invoke(onEnable);
        }

        internal void Deactivate()
        {
            if (awoken && enabled) StandInPlayer.Invoke(onDisable);
            StandInPlayer.StopCoroutines(this);
        }

        internal void SendDisableAndDestroy()
        {
            if (destroyed) return;
            if (awoken && enabled && gameObject.activeInHierarchy) StandInPlayer.Invoke(onDisable);
            if (awoken) StandInPlayer.Invoke(onDestroy);
            StandInPlayer.StopCoroutines(this);
            StandInPlayer.Unregister(this);
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal int stamp;
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}
