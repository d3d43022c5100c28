// Plain stand-in for the Unity engine (not Unity's code): GameObject, components lookup, activation and primitives.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DisallowMultipleComponent : Attribute { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            StandInPlayer.Register(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            bool after = activeInHierarchy;
            if (before != after) Propagate(this, after);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to behaviours whose activeInHierarchy changed.</summary>
        static void Propagate(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (nowActive) b.Activate();
                    else b.Deactivate();
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.active) Propagate(child.gameObject, nowActive);
        }

        public T AddComponent<T>() where T : Component
        {
            if (Attribute.IsDefined(typeof(T), typeof(DisallowMultipleComponent)))
            {
                T existing = GetComponent<T>();
                if (existing != null && existing.GetType() == typeof(T)) return existing;
            }
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            component.OnAdded();
            if (component is MonoBehaviour behaviour)
            {
                StandInPlayer.Register(behaviour);
                if (activeInHierarchy) behaviour.Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed) return found;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T found && !c.destroyed) result.Add(found);
            foreach (Transform child in go.transform.children)
                if (!child.gameObject.destroyed) Collect(child.gameObject, includeInactive, result);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity gives a sphere a SphereCollider, a capsule or cylinder a CapsuleCollider and a
            // plane or quad a MeshCollider, and only a cube a BoxCollider.
            var go = new GameObject(type.ToString());
            Mesh mesh = PrimitiveMeshes.Create(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.Default;
            // Every primitive gets a box-shaped collider: the unit box for a cube, else the mesh bounds.
            BoxCollider box = go.AddComponent<BoxCollider>();
            Bounds bounds = mesh.bounds;
            box.center = bounds.center;
            box.size = bounds.size;
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b) b.SendDisableAndDestroy();
            foreach (Component c in components) { c.OnRemoved(); c.destroyed = true; }
            transform.Detach();
            destroyed = true;
            StandInPlayer.Unregister(this);
        }
    }
}
