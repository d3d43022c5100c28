// Plain stand-in for the Unity engine (not Unity's code): Object with Unity's null rules, Destroy and Instantiate.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        string objectName = "";
        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        internal virtual Object CloneForInstantiate() => throw new NotSupportedException("Instantiate of " + GetType().Name + " is not supported by the stand-in");

        public static T Instantiate<T>(T original) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)original.CloneForInstantiate();
        }

        /// <summary>Deferred to the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj) { if (obj) StandInPlayer.DeferDestroy(obj); }

        /// <summary>Runs at the end of the frame; subclasses detach and send messages first.</summary>
        internal virtual void DestroyNow() { destroyed = true; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsNull(this));
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }
}
