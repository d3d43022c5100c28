/*
 * Builds meshes for the island scene. WorldUV copies a primitive mesh and reprojects its UVs in
 * metres, so textures tile at a fixed real-world size however the object is scaled. IslandTop
 * builds a flat, slightly elliptical fan polygon. SolarFrame assembles flat quads through AddStrip
 * into a panel border and cell grid. Each call returns a new Mesh owned by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

public static class EnergyIslandVisualGeometry
{
    public static Mesh WorldUV(Mesh source, PrimitiveType primitive, Vector3 size, float tileMetres)
    {
        Mesh mesh = Object.Instantiate(source);
        mesh.name = source.name + " / metre scaled UV";
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = new Vector2[vertices.Length];
        // tileMetres is clamped to at least 0.1; 2 m gives scale 0.5, so a 4 m face spans two
        // texture repeats.
        float scale = 1f / Mathf.Max(0.1f, tileMetres);
        for (int index = 0; index < vertices.Length; index++)
        {
            Vector3 point = Vector3.Scale(vertices[index], size);
            Vector3 normal = normals[index];
            // Cylinder sides wrap UVs by angle times an approximate circumference, π × the mean of
            // size.x and size.z; caps and boxes use planar projection along the dominant normal
            // axis, with sign flips for opposite faces.
            if (primitive == PrimitiveType.Cylinder && Mathf.Abs(normal.y) < .5f)
            {
                float around = Mathf.Atan2(vertices[index].z, vertices[index].x) / (Mathf.PI * 2) + .5f;
                uv[index] = new Vector2(around * Mathf.PI * (size.x + size.z) * .5f, point.y) * scale;
            }
            else if (Mathf.Abs(normal.y) > .5f)
                uv[index] = new Vector2(point.x, point.z * Mathf.Sign(normal.y)) * scale;
            else if (Mathf.Abs(normal.x) > .5f)
                uv[index] = new Vector2(point.z * -Mathf.Sign(normal.x), point.y) * scale;
            else
                uv[index] = new Vector2(point.x * Mathf.Sign(normal.z), point.y) * scale;
        }
        // Tangents are recalculated after the UVs change, because they are derived from the UVs.
        mesh.uv = uv; mesh.RecalculateTangents(); return mesh;
    }

    public static Mesh IslandTop(int sides, float tileMetres)
    {
        Vector3[] vertices = new Vector3[sides + 1];
        Vector2[] uv = new Vector2[vertices.Length];
        int[] triangles = new int[sides * 3];
        vertices[0] = new Vector3(0, .255f, 0);
        for (int index = 0; index < sides; index++)
        {
            float angle = index * Mathf.PI * 2 / sides;
            // Every third rim vertex is pushed out by 0.7, and z is squashed by 0.815 into an
            // ellipse.
            float radius = 40.6f + (index % 3 == 0 ? .7f : 0);
            vertices[index + 1] = new Vector3(Mathf.Cos(angle) * radius, .255f, Mathf.Sin(angle) * radius * .815f);
            uv[index + 1] = new Vector2(vertices[index + 1].x, vertices[index + 1].z) / tileMetres;
            // (index + 1) % sides + 1 wraps the last triangle back to vertex 1. The winding is
            // clockwise seen from above, so the surface faces up; the centre keeps UV (0,0),
            // matching its x, z.
            triangles[index * 3] = 0; triangles[index * 3 + 1] = (index + 1) % sides + 1; triangles[index * 3 + 2] = index + 1;
        }
        Mesh mesh = new Mesh { name = "Coastal land surface / 25 metre UV", vertices = vertices, uv = uv, triangles = triangles };
        mesh.RecalculateNormals(); mesh.RecalculateTangents(); mesh.RecalculateBounds(); return mesh;
    }

    public static Mesh SolarFrame()
    {
        List<Vector3> vertices = new List<Vector3>(48); List<int> triangles = new List<int>(72);
        const float frame = .055f;
        AddStrip(vertices, triangles, -1.2f, -1.8f, frame, 3.6f); AddStrip(vertices, triangles, 1.2f - frame, -1.8f, frame, 3.6f);
        AddStrip(vertices, triangles, -1.2f, -1.8f, 2.4f, frame); AddStrip(vertices, triangles, -1.2f, 1.8f - frame, 2.4f, frame);
        // The inner area is 2.29 × 3.49; five dividers at 0.3817 spacing and three at 0.8725 split
        // it into 6 columns and 4 rows, each 0.04 wide and centred by the -0.02 offset.
        for (int divider = 1; divider < 6; divider++) AddStrip(vertices, triangles, -1.2f + frame + divider * .3817f - .02f, -1.8f + frame, .04f, 3.49f);
        for (int divider = 1; divider < 4; divider++) AddStrip(vertices, triangles, -1.2f + frame, -1.8f + frame + divider * .8725f - .02f, 2.29f, .04f);
        // 12 strips × 4 vertices = 48 vertices and × 6 indices = 72, matching the list capacities.
        Mesh mesh = new Mesh(); mesh.name = "PV aluminium frame and clear cell grid"; mesh.SetVertices(vertices); mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals(); mesh.RecalculateBounds(); return mesh;
    }

    /// <summary>
    /// Appends one flat quad at y = 0.067 as two triangles, wound clockwise from above so it faces
    /// up; start offsets the indices past earlier strips.
    /// </summary>
    static void AddStrip(List<Vector3> vertices, List<int> triangles, float x, float z, float width, float depth)
    {
        int start = vertices.Count;
        vertices.Add(new Vector3(x, .067f, z)); vertices.Add(new Vector3(x, .067f, z + depth));
        vertices.Add(new Vector3(x + width, .067f, z + depth)); vertices.Add(new Vector3(x + width, .067f, z));
        triangles.Add(start); triangles.Add(start + 1); triangles.Add(start + 2);
        triangles.Add(start); triangles.Add(start + 2); triangles.Add(start + 3);
    }
}
