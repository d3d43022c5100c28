// Plain stand-in for the Unity engine (not Unity's code): Camera with a real perspective projection.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = .3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(.19f, .3f, .47f, 0f);
        /// <summary>Normalised viewport rect on the screen, origin bottom left.</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

        internal override void OnAdded() { all.Add(this); }
        internal override void OnRemoved() { all.Remove(this); }

        /// <summary>First enabled camera on an active object, or null.</summary>
        internal static Camera FirstActive()
        {
            foreach (Camera c in all) if (c && c.enabled && c.gameObject.activeInHierarchy) return c;
            return null;
        }

        float Focal => 1f / Mathf.Tan(fieldOfView * .5f * Mathf.Deg2Rad);

        /// <summary>Pixels from the bottom left of the screen; z is the depth along the view axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Focal, ax = v.x * f / aspect / v.z, ay = v.y * f / v.z;
            Rect p = pixelRect;
            return new Vector3(p.x + (ax + 1f) * .5f * p.width, p.y + (ay + 1f) * .5f * p.height, v.z);
        }

        /// <summary>The ray from the near plane through a screen pixel (origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect p = pixelRect;
            float ax = (position.x - p.x) / p.width * 2f - 1f, ay = (position.y - p.y) / p.height * 2f - 1f, f = Focal;
            Vector3 local = new Vector3(ax * aspect / f, ay / f, 1f);
            Quaternion r = transform.rotation;
            return new Ray(transform.position + r * (local * nearClipPlane), r * local);
        }
    }
}
