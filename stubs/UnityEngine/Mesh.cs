// Plain stand-in for the Unity engine (not Unity's code): Mesh, CombineInstance and MeshUpdateFlags (CPU-side data only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    [Flags]
    public enum MeshUpdateFlags
    {
        Default = 0,
        DontRecalculateBounds = 1,
    }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector2[] m_uv = new Vector2[0];
        readonly List<int[]> m_submeshes = new List<int[]> { new int[0] };
        Bounds m_bounds;

        public Mesh() { }

        public Vector3[] vertices
        {
            get => (Vector3[])m_vertices.Clone();
            set => SetVertexArray((Vector3[])value.Clone(), true);
        }

        // Normals, empty when none were set or computed.
        public Vector3[] normals
        {
            get => (Vector3[])m_normals.Clone();
            set => m_normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        // Texture channel 0, empty when none were set.
        public Vector2[] uv
        {
            get => (Vector2[])m_uv.Clone();
            set => m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
        }

        // Setting makes the mesh one submesh; getting returns the indices of submesh 0.
        public int[] triangles
        {
            // Unity returns the triangles of all submeshes joined together, so for a mesh with
            // several submeshes this stub returns fewer indices.
            get => (int[])m_submeshes[0].Clone();
            set
            {
                m_submeshes.Clear();
                // No index is checked against the vertex count here. Unity logs an error and
                // refuses a triangle array that points past the vertices.
                m_submeshes.Add((int[])value.Clone());
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get => m_submeshes.Count;
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException(nameof(value));
                while (m_submeshes.Count > value) m_submeshes.RemoveAt(m_submeshes.Count - 1);
                while (m_submeshes.Count < value) m_submeshes.Add(new int[0]);
            }
        }

        public Bounds bounds { get => m_bounds; set => m_bounds = value; }

        public void SetVertices(List<Vector3> inVertices) => SetVertexArray(inVertices.ToArray(), true);

        public void SetVertices(Vector3[] inVertices, int start, int length, MeshUpdateFlags flags = MeshUpdateFlags.Default)
        {
            Vector3[] copy = new Vector3[length];
            Array.Copy(inVertices, start, copy, 0, length);
            SetVertexArray(copy, (flags & MeshUpdateFlags.DontRecalculateBounds) == 0);
        }

        // Other per-vertex channels follow the vertex count (cut or padded with zeros).
        void SetVertexArray(Vector3[] v, bool recalculateBounds)
        {
            m_vertices = v;
            if (m_normals.Length != 0 && m_normals.Length != v.Length) Array.Resize(ref m_normals, v.Length);
            if (m_uv.Length != 0 && m_uv.Length != v.Length) Array.Resize(ref m_uv, v.Length);
            if (recalculateBounds) RecalculateBounds();
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Unity accepts UV channels 0 to 7, but this stub throws for any channel other than 0.
            if (channel != 0) throw new NotSupportedException("The stand-in keeps only UV channel 0.");
            m_uv = uvs.ToArray();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_submeshes.Count) throw new ArgumentOutOfRangeException(nameof(submesh));
            m_submeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);

        public uint GetIndexCount(int submesh) => (uint)m_submeshes[submesh].Length;

        // Area-weighted vertex normals over every submesh; a triangle's front is its clockwise side.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_vertices.Length];
            foreach (int[] tris in m_submeshes)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                    n[a] += face;
                    n[b] += face;
                    n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 lo = m_vertices[0], hi = m_vertices[0];
            for (int i = 1; i < m_vertices.Length; i++)
            {
                Vector3 v = m_vertices[i];
                if (v.x < lo.x) lo.x = v.x; if (v.y < lo.y) lo.y = v.y; if (v.z < lo.z) lo.z = v.z;
                if (v.x > hi.x) hi.x = v.x; if (v.y > hi.y) hi.y = v.y; if (v.z > hi.z) hi.z = v.z;
            }
            Bounds b = new Bounds();
            b.SetMinMax(lo, hi);
            m_bounds = b;
        }

        /// <summary>
        /// The body is empty here, so no tangents are ever computed. Unity computes them from the
        /// normals and UVs.
        /// </summary>
        public void RecalculateTangents() { }
        /// <summary>
        /// The body is empty here, so the mesh's arrays stay readable even when
        /// markNoLongerReadable is true. Unity frees the CPU copy in that case, and the mesh can no
        /// longer be read afterwards.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void MarkDynamic() { }

        // Appends each instance's whole vertex set (moved by its matrix when useMatrices; normals by the
        // matrix's inverse transpose, renormalized) and the indices of its submesh, offset to the new vertices.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> parts = new List<int[]>();
            bool anyNormals = false, anyUv = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh src = ci.mesh;
                if (src == null || ci.subMeshIndex < 0 || ci.subMeshIndex >= src.m_submeshes.Count) continue;
                Matrix4x4 m = useMatrices ? ci.transform : Matrix4x4.identity;
                Matrix4x4 normalMatrix = NormalMatrix(m);
                int offset = verts.Count;
                Vector3[] sv = src.m_vertices;
                for (int i = 0; i < sv.Length; i++)
                {
                    verts.Add(m.MultiplyPoint3x4(sv[i]));
                    norms.Add(i < src.m_normals.Length ? normalMatrix.MultiplyVector(src.m_normals[i]).normalized : Vector3.zero);
                    uvs.Add(i < src.m_uv.Length ? src.m_uv[i] : Vector2.zero);
                }
                anyNormals |= src.m_normals.Length > 0;
                anyUv |= src.m_uv.Length > 0;
                int[] tris = src.m_submeshes[ci.subMeshIndex];
                int[] shifted = new int[tris.Length];
                for (int i = 0; i < tris.Length; i++) shifted[i] = tris[i] + offset;
                parts.Add(shifted);
            }

            m_vertices = verts.ToArray();
            m_normals = anyNormals ? norms.ToArray() : new Vector3[0];
            m_uv = anyUv ? uvs.ToArray() : new Vector2[0];
            m_submeshes.Clear();
            if (mergeSubMeshes || parts.Count == 0)
            {
                List<int> all = new List<int>();
                foreach (int[] p in parts) all.AddRange(p);
                m_submeshes.Add(all.ToArray());
            }
            else m_submeshes.AddRange(parts);
            RecalculateBounds();
        }

        static Matrix4x4 NormalMatrix(Matrix4x4 m)
        {
            Matrix4x4 linear = m;
            linear.m03 = 0f; linear.m13 = 0f; linear.m23 = 0f;
            linear.m30 = 0f; linear.m31 = 0f; linear.m32 = 0f; linear.m33 = 1f;
            Matrix4x4 inv = linear.inverse;
            Matrix4x4 t = new Matrix4x4();
            for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) t[r, c] = inv[c, r];
            return t;
        }

        internal override Object CloneForInstantiate()
        {
            Mesh copy = new Mesh();
            copy.name = name;
            copy.m_vertices = (Vector3[])m_vertices.Clone();
            copy.m_normals = (Vector3[])m_normals.Clone();
            copy.m_uv = (Vector2[])m_uv.Clone();
            copy.m_submeshes.Clear();
            foreach (int[] s in m_submeshes) copy.m_submeshes.Add((int[])s.Clone());
            copy.m_bounds = m_bounds;
            return copy;
        }
    }
}
