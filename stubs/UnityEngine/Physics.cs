// Plain stand-in for the Unity engine (not Unity's code): colliders as boxes and a real raycast against them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public bool enabled { get; set; } = true;
        internal override void OnAdded() { all.Add(this); }
        internal override void OnRemoved() { all.Remove(this); }

        /// <summary>The box this collider is tested as, in its own transform's local space.</summary>
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter ? filter.sharedMesh : null;
            center = size = Vector3.zero;
            if (!mesh) return false;
            Bounds b = mesh.bounds; center = b.center; size = b.size;
            return true;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; return true; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>Nearest enabled collider of an active object hit within maxDistance (slab test in each collider's local space).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            Vector3 origin = ray.origin, direction = ray.direction.normalized;
            foreach (Collider collider in Collider.all)
            {
                if (!collider || !collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                if (!collider.LocalBox(out Vector3 center, out Vector3 size)) continue;
                Matrix4x4 toLocal = collider.transform.worldToLocalMatrix;
                Vector3 o = toLocal.MultiplyPoint3x4(origin), d = toLocal.MultiplyVector(direction);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z, da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float ca = axis == 0 ? center.x : axis == 1 ? center.y : center.z, ha = Math.Abs(axis == 0 ? size.x : axis == 1 ? size.y : size.z) * .5f;
                    float lo = ca - ha, hi = ca + ha;
                    if (Math.Abs(da) < 1e-12f) { if (oa < lo || oa > hi) miss = true; continue; }
                    float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    enter = Math.Max(enter, t1); exit = Math.Min(exit, t2);
                    if (enter > exit) miss = true;
                }
                // The direction is a unit vector in world space, so t is the world distance. A ray starting inside does not hit.
                if (miss || enter < 0 || enter > best) continue;
                best = enter; found = true;
                hitInfo = new RaycastHit { collider = collider, point = origin + direction * enter, distance = enter };
            }
            return found;
        }
    }
}
