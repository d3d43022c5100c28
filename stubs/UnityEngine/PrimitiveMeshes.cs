// Plain stand-in for the Unity engine (not Unity's code): builds the built-in primitive meshes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Unit cube (side 1, 24 vertices), cylinder (radius 0.5, height 2 along y, sides and caps) and
    // sphere (radius 0.5), all centred on the origin, with normals and uv; triangles are clockwise
    // seen from outside, so RecalculateNormals gives outward normals.
    internal static class PrimitiveMeshes
    {
        const int CylinderSides = 24;
        const int SphereLongitudes = 24;
        const int SphereLatitudes = 16;

        internal static Mesh Create(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Cube: return Cube();
                case PrimitiveType.Cylinder: return Cylinder();
                case PrimitiveType.Sphere: return Sphere();
                // Unity's PrimitiveType also has Capsule, Plane and Quad, which Unity builds; here
                // they throw NotSupportedException.
                default: throw new NotSupportedException("The stand-in has no " + type + " primitive.");
            }
        }

        sealed class Builder
        {
            public readonly List<Vector3> v = new List<Vector3>();
            public readonly List<Vector3> n = new List<Vector3>();
            public readonly List<Vector2> uv = new List<Vector2>();
            public readonly List<int> t = new List<int>();

            public int Add(Vector3 position, Vector3 normal, Vector2 texture)
            {
                v.Add(position); n.Add(normal); uv.Add(texture);
                return v.Count - 1;
            }

            public void Tri(int a, int b, int c) { t.Add(a); t.Add(b); t.Add(c); }

            /// <summary>
            /// Unity's built-in primitive meshes also carry tangents; the mesh built here has only
            /// vertices, normals, uv and triangles.
            /// </summary>
            public Mesh Build(string name)
            {
                Mesh mesh = new Mesh { name = name };
                mesh.vertices = v.ToArray();
                mesh.normals = n.ToArray();
                mesh.uv = uv.ToArray();
                mesh.triangles = t.ToArray();
                return mesh;
            }
        }

        static Mesh Cube()
        {
            Builder b = new Builder();
            // Each face: its outward normal and the direction that is "up" for a viewer facing it.
            Face(b, Vector3.forward, Vector3.up);
            Face(b, Vector3.back, Vector3.up);
            Face(b, Vector3.right, Vector3.up);
            Face(b, Vector3.left, Vector3.up);
            Face(b, Vector3.up, Vector3.forward);
            Face(b, Vector3.down, Vector3.back);
            return b.Build("Cube");
        }

        static void Face(Builder b, Vector3 normal, Vector3 up)
        {
            // Right as seen by a viewer outside looking along -normal (left-handed).
            Vector3 right = Vector3.Cross(normal, up);
            Vector3 c = normal * 0.5f, r = right * 0.5f, u = up * 0.5f;
            int p0 = b.Add(c - r - u, normal, new Vector2(0f, 0f));
            int p1 = b.Add(c - r + u, normal, new Vector2(0f, 1f));
            int p2 = b.Add(c + r + u, normal, new Vector2(1f, 1f));
            int p3 = b.Add(c + r - u, normal, new Vector2(1f, 0f));
            b.Tri(p0, p1, p2);
            b.Tri(p0, p2, p3);
        }

        static Mesh Cylinder()
        {
            Builder b = new Builder();
            const float radius = 0.5f, half = 1f;
            int n = CylinderSides;
            // Side: a seam column is duplicated so uv.x runs 0..1.
            int first = b.v.Count;
            for (int i = 0; i <= n; i++)
            {
                float angle = 2f * Mathf.PI * i / n;
                Vector3 dir = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                float u = (float)i / n;
                b.Add(dir * radius + Vector3.down * half, dir, new Vector2(u, 0f));
                b.Add(dir * radius + Vector3.up * half, dir, new Vector2(u, 1f));
            }
            for (int i = 0; i < n; i++)
            {
                int bot0 = first + 2 * i, top0 = bot0 + 1, bot1 = bot0 + 2, top1 = bot0 + 3;
                // Angle grows from +x towards +z, i.e. rightwards for a viewer outside.
                b.Tri(bot0, top0, top1);
                b.Tri(bot0, top1, bot1);
            }
            Cap(b, half, Vector3.up, radius, n);
            Cap(b, -half, Vector3.down, radius, n);
            return b.Build("Cylinder");
        }

        static void Cap(Builder b, float y, Vector3 normal, float radius, int n)
        {
            int centre = b.Add(new Vector3(0f, y, 0f), normal, new Vector2(0.5f, 0.5f));
            int ring = b.v.Count;
            for (int i = 0; i < n; i++)
            {
                float angle = 2f * Mathf.PI * i / n;
                float cx = Mathf.Cos(angle), sz = Mathf.Sin(angle);
                b.Add(new Vector3(cx * radius, y, sz * radius), normal, new Vector2(0.5f + cx * 0.5f, 0.5f + sz * 0.5f));
            }
            for (int i = 0; i < n; i++)
            {
                int a = ring + i, c = ring + (i + 1) % n;
                if (normal.y > 0f) b.Tri(centre, c, a);
                else b.Tri(centre, a, c);
            }
        }

        static Mesh Sphere()
        {
            Builder b = new Builder();
            const float radius = 0.5f;
            int lon = SphereLongitudes, lat = SphereLatitudes;
            for (int j = 0; j <= lat; j++)
            {
                float polar = Mathf.PI * j / lat; // 0 at the top
                float y = Mathf.Cos(polar), ring = Mathf.Sin(polar);
                for (int i = 0; i <= lon; i++)
                {
                    float angle = 2f * Mathf.PI * i / lon;
                    Vector3 dir = new Vector3(ring * Mathf.Cos(angle), y, ring * Mathf.Sin(angle));
                    b.Add(dir * radius, dir, new Vector2((float)i / lon, 1f - (float)j / lat));
                }
            }
            int stride = lon + 1;
            for (int j = 0; j < lat; j++)
            {
                for (int i = 0; i < lon; i++)
                {
                    int up0 = j * stride + i, up1 = up0 + 1, dn0 = up0 + stride, dn1 = dn0 + 1;
                    if (j != 0) b.Tri(up0, up1, dn0);
                    if (j != lat - 1) b.Tri(up1, dn1, dn0);
                }
            }
            return b.Build("Sphere");
        }
    }
}
