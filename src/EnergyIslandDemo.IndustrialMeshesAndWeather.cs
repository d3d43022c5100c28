/*
 * Builds procedural meshes for the energy-island scene and runs a camera-local weather system on
 * top of the scene lighting. The mesh builders (a superellipse loft, a twisted tapered airfoil
 * blade, a fan, a roof) append vertices, UVs and indices to shared lists through the quad,
 * triangle and cap helpers, then hand them to IndustrialMesh, which builds the Mesh and records it
 * in ownedMeshes. The weather code captures the scene's lighting, fog and skybox on first use.
 * Each tick it eases a working copy toward a per-weather target and animates a fixed pool of rain
 * or snow quads parented to the camera. ClearEducationWeather restores the captured values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Lofts a tube along local Z: each axis entry becomes one ring scaled by radiusX and radiusY
    /// at that row, and consecutive rings are stitched with quads; axis, radiusX and radiusY are
    /// indexed by the same row and need equal lengths.
    /// </summary>
    private Mesh IndustrialLoft(
        string name,
        float[] axis,
        float[] radiusX,
        float[] radiusY,
        int sides,
        float roundness)
    {
        // Each ring holds sides + 1 vertices because the last one repeats the first position with
        // u = 1, giving the texture a seam; the extra two are the cap centres.
        List<Vector3> points = new List<Vector3>((sides + 1) * axis.Length + 2);
        List<Vector2> uv = new List<Vector2>((sides + 1) * axis.Length + 2);
        List<int> indices = new List<int>(axis.Length * sides * 6);
        for (int row = 0; row < axis.Length; row++)
        {
            for (int side = 0; side <= sides; side++)
            {
                // The ring is a superellipse: sign(cos)·|cos|^roundness keeps the quadrant while
                // the exponent sets the shape, so at 45° (cos ≈ 0.707) roundness 1 gives 0.707 (a
                // plain ellipse) and roundness 0.2 gives about 0.933, pushing the outline toward a
                // rounded box.
                float angle = side * Mathf.PI * 2.0f / sides;
                float cosine = Mathf.Cos(angle);
                float sine = Mathf.Sin(angle);
                points.Add(new Vector3(
                    Mathf.Sign(cosine) * Mathf.Pow(Mathf.Abs(cosine), roundness) * radiusX[row],
                    Mathf.Sign(sine) * Mathf.Pow(Mathf.Abs(sine), roundness) * radiusY[row],
                    axis[row]));
                // v normalises this ring's axis position between the first and last entries, e.g.
                // axis {0, 2, 4} gives v = 0, 0.5, 1.
                uv.Add(new Vector2((float)side / sides, (axis[row] - axis[0]) / (axis[axis.Length - 1] - axis[0])));
                // Quads are emitted only once a previous ring exists, and only for the first sides
                // vertices so the seam vertex is used as the right edge but never starts a quad.
                if (row > 0 && side < sides)
                {
                    // With a ring stride of sides + 1, the quad joins vertex side and side + 1 of
                    // the previous ring to the same pair on the current ring; it is split into two
                    // triangles with matching winding.
                    int previousA = (row - 1) * (sides + 1) + side,
                        previousB = previousA + 1,
                        currentA = row * (sides + 1) + side,
                        currentB = currentA + 1;
                    indices.Add(previousA);
                    indices.Add(previousB);
                    indices.Add(currentA);
                    indices.Add(previousB);
                    indices.Add(currentB);
                    indices.Add(currentA);
                }
            }
        }
        // Caps rely on ring 0 starting at vertex index 0, so they must be added before any other
        // vertices are appended.
        IndustrialCaps(points, uv, indices, sides, axis.Length, new Vector3(0.0f, 0.0f, axis[0]), new Vector3(0.0f, 0.0f, axis[axis.Length - 1]));
        return IndustrialMesh(name, points, uv, indices);
    }

    /// <summary>
    /// Builds one rotor blade as nine airfoil sections stacked along +Y, each scaled by chord and
    /// rotated by twist, then stitched and capped like the loft.
    /// </summary>
    private Mesh BuildIndustrialAirfoil()
    {
        // span, chord and twist are parallel per-station tables; the thickness lerp below divides
        // by 8, matching these nine stations.
        float[] span = { 0.50f, 0.87f, 1.48f, 2.80f, 4.60f, 6.70f, 8.50f, 10.10f, 10.55f },
                chord = { 0.40f, 0.58f, 0.88f, 1.08f, 0.85f, 0.61f, 0.39f, 0.15f, 0.018f },
                twist = { 26f, 24f, 19f, 13f, 8f, 4f, 0.5f, -2f, -3f };
        const int sides = 20;
        List<Vector3> points = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> indices = new List<int>();
        for (int n = 0; n < span.Length; n++)
        {
            // p runs once around the section, 0..sides inclusive, so the closing vertex duplicates
            // the first one as in the loft.
            for (int p = 0; p <= sides; p++)
            {
                // x = (1 − cos θ)/2 goes 0 → 1 → 0 as θ goes around, clustering points at the
                // leading and trailing edges. thickness is the NACA four-digit half-thickness
                // polynomial with the thickness ratio falling from 0.24 at the root to 0.11 at the
                // tip, and the first half of the loop takes the upper surface.
                float theta = p * Mathf.PI * 2.0f / sides,
                        x = (1.0f - Mathf.Cos(theta)) * 0.5f,
                        thickness = 5.0f * Mathf.Lerp(0.24f, 0.11f, n / 8f) * chord[n] *
                                (0.2969f * Mathf.Sqrt(x) - 0.1260f * x - 0.3516f * x * x +
                                 0.2843f * x * x * x - 0.1036f * x * x * x * x),
                        gentleCamber = Mathf.Sin(x * Mathf.PI) * chord[n] * 0.018f,
                        z = (p <= sides / 2 ? 1.0f : -1.0f) * thickness + gentleCamber;
                // Subtracting 0.34 puts the twist pivot at 34% chord before the section is rotated
                // about the span axis.
                Vector3 position = Quaternion.Euler(0.0f, twist[n], 0.0f) *
                        new Vector3((x - 0.34f) * chord[n], 0.0f, z);
                // Offsets each station: X grows with the square of relative span (0.51 at the tip,
                // about 0.17 at the 6.70 station), and Z leans back by 2.6% of span, about −0.27
                // at the 10.55 tip.
                position += new Vector3(Mathf.Pow(span[n] / span[span.Length - 1], 2.0f) * 0.51f,
                        span[n], -span[n] * 0.026f);
                points.Add(position);
                // u follows the chordwise position and v the fraction of tip span, so u is
                // symmetric between upper and lower surfaces.
                uv.Add(new Vector2(x, span[n] / span[span.Length - 1]));
                if (n > 0 && p < sides)
                {
                    int a = (n - 1) * (sides + 1) + p, b = a + 1, c = n * (sides + 1) + p, d = c + 1;
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(c);
                    indices.Add(b);
                    indices.Add(d);
                    indices.Add(c);
                }
            }
        }
        // Cap centres are the mean of each end ring's first sides vertices, excluding the
        // duplicate seam vertex that would otherwise weight one point twice.
        Vector3 rootCentre = Vector3.zero, tipCentre = Vector3.zero;
        for (int p = 0; p < sides; p++) { rootCentre += points[p]; tipCentre += points[(span.Length - 1) * (sides + 1) + p]; }
        IndustrialCaps(points, uv, indices, sides, span.Length, rootCentre / sides, tipCentre / sides);
        return IndustrialMesh("Twisted NACA-style tapered airfoil", points, uv, indices);
    }

    /// <summary>
    /// Adds two cap fans: one centre vertex per end, the first fan over ring 0 and the last over
    /// ring rows − 1, assuming rings of sides + 1 vertices starting at index 0.
    /// </summary>
    private static void IndustrialCaps(
        List<Vector3> points,
        List<Vector2> uv,
        List<int> indices,
        int sides,
        int rows,
        Vector3 first,
        Vector3 last)
    {
        int firstCentre = points.Count;
        points.Add(first);
        uv.Add(new Vector2(0.5f, 0.0f));
        int lastCentre = points.Count;
        points.Add(last);
        uv.Add(new Vector2(0.5f, 1.0f));
        // The two fans use opposite vertex orders (centre, i + 1, i versus centre, i, i + 1) so
        // each cap faces away from the tube.
        for (int i = 0; i < sides; i++)
        {
            indices.Add(firstCentre);
            indices.Add(i + 1);
            indices.Add(i);
            int row = (rows - 1) * (sides + 1) + i;
            indices.Add(lastCentre);
            indices.Add(row);
            indices.Add(row + 1);
        }
    }

    /// <summary>
    /// Builds a flat fan in the XY plane: a 20-segment ring between radii 0.34 and 0.43 plus six
    /// blade quads 60° apart.
    /// </summary>
    private Mesh BuildIndustrialFan()
    {
        List<Vector3> points = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> indices = new List<int>();
        for (int i = 0; i < 20; i++)
        {
            float a = i * Mathf.PI * 2.0f / 20, b = (i + 1) * Mathf.PI * 2.0f / 20;
            IndustrialQuad(points, uv, indices,
                new Vector3(Mathf.Cos(a) * 0.43f, Mathf.Sin(a) * 0.43f, 0.0f),
                new Vector3(Mathf.Cos(b) * 0.43f, Mathf.Sin(b) * 0.43f, 0.0f),
                new Vector3(Mathf.Cos(b) * 0.34f, Mathf.Sin(b) * 0.34f, 0.0f),
                new Vector3(Mathf.Cos(a) * 0.34f, Mathf.Sin(a) * 0.34f, 0.0f));
        }
        for (int blade = 0; blade < 6; blade++)
        {
            Quaternion rotation = Quaternion.Euler(0.0f, 0.0f, blade * 60.0f);
            // Blades sit 0.018 in front of the rim plane; every quad gets its own four vertices,
            // so blade and rim normals are never averaged together.
            IndustrialQuad(points, uv, indices,
                rotation * new Vector3(-0.06f, 0.07f, 0.018f),
                rotation * new Vector3(0.07f, 0.08f, 0.018f),
                rotation * new Vector3(0.21f, 0.30f, 0.018f),
                rotation * new Vector3(-0.02f, 0.34f, 0.018f));
        }
        return IndustrialMesh("Axial fan impeller and rim", points, uv, indices);
    }

    /// <summary>
    /// Builds a low gable roof: two slopes rising from x = ±5 to a ridge at y = 0.7 running along
    /// Z, closed by end triangles at z = ±3.9.
    /// </summary>
    private Mesh BuildIndustrialRoof()
    {
        List<Vector3> points = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> indices = new List<int>();
        IndustrialQuad(points, uv, indices,
            new Vector3(-5.0f, 0.0f, -3.9f), new Vector3(-5.0f, 0.0f, 3.9f),
            new Vector3(0.0f, 0.7f, 3.9f), new Vector3(0.0f, 0.7f, -3.9f));
        IndustrialQuad(points, uv, indices,
            new Vector3(0.0f, 0.7f, -3.9f), new Vector3(0.0f, 0.7f, 3.9f),
            new Vector3(5.0f, 0.0f, 3.9f), new Vector3(5.0f, 0.0f, -3.9f));
        IndustrialTriangle(points, uv, indices,
            new Vector3(-5.0f, 0.0f, -3.9f), new Vector3(0.0f, 0.7f, -3.9f),
            new Vector3(5.0f, 0.0f, -3.9f));
        IndustrialTriangle(points, uv, indices,
            new Vector3(5.0f, 0.0f, 3.9f), new Vector3(0.0f, 0.7f, 3.9f),
            new Vector3(-5.0f, 0.0f, 3.9f));
        return IndustrialMesh("Low pitch folded zinc roof", points, uv, indices);
    }

    /// <summary>
    /// Appends a quad as four new vertices split along a→c; because nothing is shared with
    /// neighbours, RecalculateNormals gives hard edges. UVs map a, b, c, d to (0,0), (0,1), (1,1),
    /// (1,0).
    /// </summary>
    private static void IndustrialQuad(
        List<Vector3> points,
        List<Vector2> uv,
        List<int> indices,
        Vector3 a,
        Vector3 b,
        Vector3 c,
        Vector3 d)
    {
        int offset = points.Count;
        points.Add(a);
        points.Add(b);
        points.Add(c);
        points.Add(d);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.up);
        uv.Add(Vector2.one);
        uv.Add(Vector2.right);
        indices.Add(offset);
        indices.Add(offset + 1);
        indices.Add(offset + 2);
        indices.Add(offset);
        indices.Add(offset + 2);
        indices.Add(offset + 3);
    }

    /// <summary>
    /// Same as IndustrialQuad with a single triangle and UVs (0,0), (0,1), (1,1).
    /// </summary>
    private static void IndustrialTriangle(
        List<Vector3> points,
        List<Vector2> uv,
        List<int> indices,
        Vector3 a,
        Vector3 b,
        Vector3 c)
    {
        int offset = points.Count;
        points.Add(a);
        points.Add(b);
        points.Add(c);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.up);
        uv.Add(Vector2.one);
        indices.Add(offset);
        indices.Add(offset + 1);
        indices.Add(offset + 2);
    }

    /// <summary>
    /// Builds the mesh from the collected lists as a single submesh; normals come from triangle
    /// winding, so the helpers' vertex order decides which way faces point.
    /// </summary>
    private Mesh IndustrialMesh(
        string name,
        List<Vector3> vertices,
        List<Vector2> uv,
        List<int> triangles)
    {
        Mesh mesh = new Mesh { name = name };
        mesh.SetVertices(vertices);
        mesh.SetUVs(0, uv);
        mesh.SetTriangles(triangles, 0);
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Every mesh built here is recorded in ownedMeshes along with the precipitation mesh.
        ownedMeshes.Add(mesh);
        return mesh;
    }

    /// <summary>
    /// Adds to the running industrialTriangles total rather than resetting it, reading submesh 0's
    /// index count of each child MeshFilter that has a mesh, divided by three.
    /// </summary>
    private void CountIndustrialTriangles(Transform root)
    {
        foreach (MeshFilter filter in root.GetComponentsInChildren<MeshFilter>())
        {
            if (filter.sharedMesh) industrialTriangles += (int)(filter.sharedMesh.GetIndexCount(0) / 3);
        }
    }

    /// <summary>
    /// Loads a Material and a Cubemap that share one resource name; each is applied only if it
    /// loads, and the cubemap switches reflections to a custom source at intensity 0.65.
    /// </summary>
    private void ConfigureCoastalSky()
    {
        Material sky = Resources.Load<Material>("CoastalSky");
        Cubemap reflection = Resources.Load<Cubemap>("CoastalSky");
        if (sky) RenderSettings.skybox = sky;
        if (reflection)
        {
            RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
            RenderSettings.customReflection = reflection;
            RenderSettings.reflectionIntensity = 0.65f;
        }
    }

    // Local education atmosphere. No meshes are created per change, and rain/snow use
    // a fixed pool around the camera. Clear returns to the original scene.
    public int EducationWeather { get; private set; }
    /// <summary>
    /// True from the first SetEducationWeather until ClearEducationWeather; gates capture, ticking
    /// and restore.
    /// </summary>
    public bool EducationWeatherEnabled { get; private set; }
    /// <summary>
    /// Current number of live precipitation quads, which ramps rather than jumping to the pool
    /// limit.
    /// </summary>
    public int WeatherParticleCount { get { return educationParticleCount; } }

    /// <summary>
    /// Selects weather 0–3 (out-of-range values are clamped); 0 eases back to the captured values
    /// while staying enabled, 2 is rain, 3 is snow, and 1 only changes lighting. Does nothing until
    /// both the camera and sun exist.
    /// </summary>
    public void SetEducationWeather(int weather)
    {
        if (!sceneCamera || !gameSun) return;
        // Capture happens only on the first call after enable, so switching rain to snow keeps the
        // original scene values rather than capturing the rain look.
        if (!EducationWeatherEnabled) CaptureEducationAtmosphere();
        EducationWeather = Mathf.Clamp(weather, 0, 3);
        EducationWeatherEnabled = true;
        if (EducationWeather >= 2)
        {
            EnsureEducationPrecipitation();
            // Changing particle kind restarts the fade-in from zero and scatters the whole pool
            // through the view (not just the top), so the first frame is not an empty band.
            if (EducationWeather != educationParticleKind)
            {
                educationParticleKind = EducationWeather;
                educationParticleAmount = 0.0f;
                educationParticleCount = 0;
                educationParticleDepthScale = EducationPrecipitationScale();
                educationPrecipitationRenderer.sharedMaterial = EducationWeather == 2 ? educationRainMaterial : educationSnowMaterial;
                for (int i = 0; i < EducationRainLimit; i++) ResetEducationParticle(i, false);
            }
            // Enabling here is provisional; UpdateEducationPrecipitation sets enabled from the
            // live count each tick.
            educationPrecipitationRenderer.enabled = true;
        }
        if (EducationWeather == 3) EnsureEducationSnowCover();
    }

    /// <summary>
    /// Stops the weather immediately rather than easing, then restores the captured scene.
    /// </summary>
    public void ClearEducationWeather()
    {
        if (!EducationWeatherEnabled) return;
        EducationWeatherEnabled = false;
        educationParticleAmount = 0.0f;
        educationParticleCount = 0;
        educationSnowAmount = 0.0f;
        if (educationPrecipitationRenderer) educationPrecipitationRenderer.enabled = false;
        if (educationSnowCoverRenderer) educationSnowCoverRenderer.enabled = false;
        // ApplyEducationAtmosphere forces Trilight ambient, exponential-squared fog and the
        // private skybox, so the lines after it must run afterward to put back the captured
        // skybox, ambient mode, fog switch and fog mode.
        ApplyEducationAtmosphere(educationOriginal);
        RenderSettings.skybox = educationOriginalSky;
        RenderSettings.ambientMode = educationOriginalAmbientMode;
        RenderSettings.fog = educationOriginalFog;
        RenderSettings.fogMode = educationOriginalFogMode;
        if (sceneCamera) sceneCamera.backgroundColor = educationOriginalBackground;
        // −1 matches no weather value, so the next rain or snow request rebuilds the pool and
        // material.
        educationParticleKind = -1;
    }

    /// <summary>
    /// Advances the weather by dt seconds; call it every frame while enabled.
    /// </summary>
    public void TickEducationWeather(float dt)
    {
        if (!EducationWeatherEnabled || !sceneCamera || !gameSun) return;
        // NaN or infinite steps become zero and long hitches are capped at 0.1 s, so one bad frame
        // can't jump the fade or fling particles.
        if (float.IsNaN(dt) || float.IsInfinity(dt)) dt = 0.0f;
        dt = Mathf.Clamp(dt, 0.0f, 0.1f);
        educationWeatherClock += dt;
        // Frame-rate independent exponential easing: at dt = 0.1 the blend is 1 − e^−0.165 ≈
        // 0.152, and repeated small steps add up to the same curve.
        float blend = 1.0f - Mathf.Exp(-dt * 1.65f);
        EducationAtmosphere target = EducationWeatherTarget();
        educationCurrent.sun = Mathf.Lerp(educationCurrent.sun, target.sun, blend);
        educationCurrent.shadow = Mathf.Lerp(educationCurrent.shadow, target.shadow, blend);
        educationCurrent.density = Mathf.Lerp(educationCurrent.density, target.density, blend);
        educationCurrent.exposure = Mathf.Lerp(educationCurrent.exposure, target.exposure, blend);
        educationCurrent.reflection = Mathf.Lerp(educationCurrent.reflection, target.reflection, blend);
        educationCurrent.sunColor = Color.Lerp(educationCurrent.sunColor, target.sunColor, blend);
        educationCurrent.sky = Color.Lerp(educationCurrent.sky, target.sky, blend);
        educationCurrent.equator = Color.Lerp(educationCurrent.equator, target.equator, blend);
        educationCurrent.ground = Color.Lerp(educationCurrent.ground, target.ground, blend);
        educationCurrent.fog = Color.Lerp(educationCurrent.fog, target.fog, blend);
        educationCurrent.tint = Color.Lerp(educationCurrent.tint, target.tint, blend);
        ApplyEducationAtmosphere(educationCurrent);
        UpdateEducationPrecipitation(dt);
        if (educationSnowCoverRenderer)
        {
            // Snow cover grows toward 1 under snow and shrinks otherwise at 0.33 per second, about
            // three seconds end to end, and is hidden below 0.015.
            educationSnowAmount = Mathf.MoveTowards(educationSnowAmount, EducationWeather == 3 ? 1.0f : 0.0f, dt * 0.33f);
            educationSnowCoverRenderer.enabled = educationSnowAmount > 0.015f;
            if (educationSnowCoverRenderer.enabled)
            {
                for (int i = 0; i < educationSnowCoverVertices.Length; i++)
                {
                    // Vertices come in groups of 13 sharing one centre; each is scaled toward its
                    // centre by the snow amount, e.g. 0.5 puts a vertex halfway between centre and
                    // base.
                    Vector3 centre = educationSnowCoverCentres[i / 13];
                    educationSnowCoverVertices[i] = centre + (educationSnowCoverBase[i] - centre) * educationSnowAmount;
                }
                // Bounds are not recalculated because the vertices only shrink toward their base
                // positions.
                educationSnowCoverMesh.SetVertices(educationSnowCoverVertices, 0, educationSnowCoverVertices.Length, MeshUpdateFlags.DontRecalculateBounds);
            }
        }
    }

    /// <summary>
    /// Saves the lighting, fog, ambient, background and skybox state that ClearEducationWeather
    /// restores, and seeds the eased working copy from it.
    /// </summary>
    private void CaptureEducationAtmosphere()
    {
        educationOriginalSky = RenderSettings.skybox;
        educationOriginalAmbientMode = RenderSettings.ambientMode;
        educationOriginalFogMode = RenderSettings.fogMode;
        educationOriginalFog = RenderSettings.fog;
        educationOriginalBackground = sceneCamera.backgroundColor;
        educationOriginal = new EducationAtmosphere
        {
            sun = gameSun.intensity, shadow = gameSun.shadowStrength, sunColor = gameSun.color,
            sky = RenderSettings.ambientSkyColor, equator = RenderSettings.ambientEquatorColor, ground = RenderSettings.ambientGroundColor,
            fog = RenderSettings.fogColor, density = RenderSettings.fogDensity,
            reflection = RenderSettings.reflectionIntensity,
            exposure = educationOriginalSky && educationOriginalSky.HasProperty(WeatherExposureId) ?
                    educationOriginalSky.GetFloat(WeatherExposureId) : 1.0f,
            tint = educationOriginalSky && educationOriginalSky.HasProperty(WeatherTintId) ?
                    educationOriginalSky.GetColor(WeatherTintId) : Color.gray
        };
        educationCurrent = educationOriginal;
        // A private sky instance carries the weather's exposure and tint.
        // ClearEducationWeather restores the original project skybox synchronously.
        if (educationOriginalSky)
        {
            // The private sky is created once and reused; on later captures its shader and
            // properties are recopied so it tracks the current original skybox.
            if (!educationSky)
            {
                educationSky = new Material(educationOriginalSky) { name = "Education weather / private sky instance" };
                ownedMaterials.Add(educationSky);
            }
            else
            {
                educationSky.shader = educationOriginalSky.shader;
                educationSky.CopyPropertiesFromMaterial(educationOriginalSky);
            }
        }
    }

    /// <summary>
    /// Returns the captured values for weather 0; otherwise multiplies sun, exposure and reflection
    /// from the captured baseline and sets colours, shadow and fog density outright, with rain,
    /// snow and a third set used for weather 1.
    /// </summary>
    private EducationAtmosphere EducationWeatherTarget()
    {
        EducationAtmosphere target = educationOriginal;
        if (EducationWeather == 0) return target;
        bool rain = EducationWeather == 2, snow = EducationWeather == 3;
        target.sun = educationOriginal.sun * (rain ? 0.25f : snow ? 0.43f : 0.48f);
        target.shadow = rain ? 0.22f : snow ? 0.28f : 0.34f;
        target.sunColor = rain ? new Color(0.77f, 0.85f, 0.95f) : snow ? new Color(0.87f, 0.92f, 1.00f) : new Color(0.90f, 0.93f, 0.98f);
        target.sky = rain ? new Color(0.31f, 0.36f, 0.42f) : snow ? new Color(0.50f, 0.55f, 0.61f) : new Color(0.41f, 0.45f, 0.50f);
        target.equator = rain ? new Color(0.21f, 0.25f, 0.29f) : snow ? new Color(0.32f, 0.37f, 0.41f) : new Color(0.27f, 0.30f, 0.33f);
        target.ground = snow ? new Color(0.26f, 0.30f, 0.34f) : new Color(0.15f, 0.19f, 0.21f);
        target.fog = rain ? new Color(0.36f, 0.43f, 0.49f) : snow ? new Color(0.57f, 0.63f, 0.68f) : new Color(0.48f, 0.53f, 0.56f);
        target.density = rain ? 0.0062f : snow ? 0.0055f : 0.0040f;
        target.exposure = educationOriginal.exposure * (rain ? 0.52f : snow ? 0.91f : 0.76f);
        target.tint = rain ? new Color(0.37f, 0.40f, 0.45f, 0.50f) : snow ? new Color(0.51f, 0.53f, 0.55f, 0.50f) : new Color(0.44f, 0.46f, 0.48f, 0.50f);
        target.reflection = educationOriginal.reflection * (rain ? 0.65f : 0.78f);
        return target;
    }

    /// <summary>
    /// Writes an atmosphere to the sun, RenderSettings and camera; the camera background takes the
    /// fog colour so empty sky matches the fog.
    /// </summary>
    private void ApplyEducationAtmosphere(EducationAtmosphere atmosphere)
    {
        if (gameSun)
        {
            gameSun.intensity = atmosphere.sun;
            gameSun.color = atmosphere.sunColor;
            gameSun.shadowStrength = atmosphere.shadow;
        }
        RenderSettings.ambientMode = AmbientMode.Trilight;
        RenderSettings.ambientSkyColor = atmosphere.sky;
        RenderSettings.ambientEquatorColor = atmosphere.equator;
        RenderSettings.ambientGroundColor = atmosphere.ground;
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.ExponentialSquared;
        RenderSettings.fogColor = atmosphere.fog;
        RenderSettings.fogDensity = atmosphere.density;
        RenderSettings.reflectionIntensity = atmosphere.reflection;
        if (sceneCamera) sceneCamera.backgroundColor = atmosphere.fog;
        // Swaps in the private sky only when one exists, so weather changes to exposure and tint
        // never touch the project's skybox material.
        if (educationSky && educationOriginalSky)
        {
            RenderSettings.skybox = educationSky;
            if (educationSky.HasProperty(WeatherExposureId)) educationSky.SetFloat(WeatherExposureId, atmosphere.exposure);
            if (educationSky.HasProperty(WeatherTintId)) educationSky.SetColor(WeatherTintId, atmosphere.tint);
        }
    }

    /// <summary>
    /// Builds the pool once, guarded by the mesh: both materials, particle arrays, a static index
    /// buffer and a renderer parented to the camera, so particle positions are camera-local.
    /// </summary>
    private void EnsureEducationPrecipitation()
    {
        if (educationPrecipitationMesh) return;
        educationRainMaterial = MakeMaterial("Weather / silver rain streaks", new Color(0.47f, 0.57f, 0.65f), 0.0f, 0.15f, 0.30f);
        educationSnowMaterial = MakeMaterial("Weather / soft white snow", new Color(0.84f, 0.89f, 0.92f), 0.0f, 0.12f, 0.35f);

        educationParticlePositions = new Vector3[EducationRainLimit];
        educationParticlePhases = new float[EducationRainLimit];
        educationParticleVertices = new Vector3[EducationRainLimit * 4];
        Vector3[] normals = new Vector3[educationParticleVertices.Length];
        int[] triangles = new int[EducationRainLimit * 6];
        for (int i = 0; i < EducationRainLimit; i++)
        {
            int vertex = i * 4, triangle = i * 6;
            // Each particle owns four vertices facing −Z toward the camera and two triangles
            // (0,1,2) and (0,2,3); only vertex positions change later.
            for (int corner = 0; corner < 4; corner++) normals[vertex + corner] = Vector3.back;
            triangles[triangle] = vertex; triangles[triangle + 1] = vertex + 1; triangles[triangle + 2] = vertex + 2;
            triangles[triangle + 3] = vertex; triangles[triangle + 4] = vertex + 2; triangles[triangle + 5] = vertex + 3;
            educationParticlePhases[i] = EducationWeatherRandom() * Mathf.PI * 2.0f;
        }
        educationPrecipitationMesh = new Mesh { name = "Education precipitation / 320 pooled quads" };
        educationPrecipitationMesh.MarkDynamic();
        educationPrecipitationMesh.vertices = educationParticleVertices;
        educationPrecipitationMesh.normals = normals;
        educationPrecipitationMesh.triangles = triangles;
        // Fixed bounds cover camera-local depth from −37 to 113, enough for the far limit of at
        // most 64, so per-frame updates can skip bound recalculation.
        educationPrecipitationMesh.bounds = new Bounds(new Vector3(0.0f, 0.0f, 38.0f), new Vector3(300.0f, 180.0f, 150.0f));
        ownedMeshes.Add(educationPrecipitationMesh);
        GameObject rain = MeshObject("Local weather particles / no collision", educationPrecipitationMesh, Vector3.zero, Quaternion.identity, educationRainMaterial, sceneCamera.transform);
        educationPrecipitationRenderer = rain.GetComponent<MeshRenderer>();
        educationPrecipitationRenderer.receiveShadows = false;
        educationPrecipitationRenderer.lightProbeUsage = LightProbeUsage.Off;
        educationPrecipitationRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
        educationPrecipitationRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        // Starts hidden; SetEducationWeather and the tick enable it.
        educationPrecipitationRenderer.enabled = false;
    }

    /// <summary>
    /// Linear congruential step that wraps modulo 2^32; the top 24 bits divided by 2^24 give a
    /// value in [0, 1).
    /// </summary>
    private float EducationWeatherRandom()
    {
        educationRandom = unchecked(educationRandom * 1664525u + 1013904223u);
        return (educationRandom >> 8) * (1.0f / 16777216.0f);
    }

    /// <summary>
    /// Places a particle at a random depth of 8–58 scaled by the depth scale, inside the frustum at
    /// that depth; atTop puts it just above the top edge so recycled particles fall into view.
    /// </summary>
    private void ResetEducationParticle(int index, bool atTop)
    {
        float depth = (8.0f + EducationWeatherRandom() * 50.0f) * educationParticleDepthScale;
        // Half-height of the view at that depth, e.g. a 60° field of view at depth 20 gives tan
        // 30° × 20 ≈ 11.5, and half-width is that times the aspect.
        float height = Mathf.Tan(sceneCamera.fieldOfView * Mathf.Deg2Rad * 0.5f) * depth;
        float width = height * sceneCamera.aspect;
        educationParticlePositions[index] = new Vector3((EducationWeatherRandom() * 2.0f - 1.0f) * width,
            atTop ? height * 1.04f : (EducationWeatherRandom() * 2.0f - 1.0f) * height, depth);
    }

    private float EducationPrecipitationScale()
    {
        // Scales the precipitation volume with distance: distance 29 gives 0.5, and the result is
        // held between 0.065 and 1.
        return Mathf.Clamp(distance / 58.0f, 0.065f, 1.0f);
    }

    /// <summary>
    /// Eases the live count, moves each live particle in camera space, recycles any that leave the
    /// view volume, and rewrites quad vertices.
    /// </summary>
    private void UpdateEducationPrecipitation(float dt)
    {
        if (!educationPrecipitationRenderer) return;
        bool active = EducationWeather >= 2;
        int poolLimit = educationParticleKind == 3 ? EducationSnowLimit : EducationRainLimit;
        // The count moves toward the limit at 1.2 times the limit per second, so a full fade in or
        // out takes about 0.83 s.
        educationParticleAmount = Mathf.MoveTowards(educationParticleAmount, active ? poolLimit : 0, dt * poolLimit * 1.2f);
        educationParticleCount = Mathf.Clamp(Mathf.RoundToInt(educationParticleAmount), 0, poolLimit);
        educationPrecipitationRenderer.enabled = educationParticleCount > 0;
        if (educationParticleCount == 0) return;

        bool snow = educationParticleKind == 3;
        float depthScale = EducationPrecipitationScale();
        // When the scale changes, existing positions are multiplied by the ratio so particles keep
        // their place relative to the view instead of being recycled en masse.
        float depthRatio = depthScale / educationParticleDepthScale;
        educationParticleDepthScale = depthScale;
        float near = Mathf.Max(sceneCamera.nearClipPlane * 1.2f, 5.0f * depthScale);
        float far = 64.0f * depthScale;
        // Fall velocity is given in world space (rain steep and fast, snow slow with more drift)
        // and converted to camera space so it follows the camera's orientation.
        Vector3 localDown = sceneCamera.transform.InverseTransformDirection(new Vector3(snow ? 0.65f : 2.0f, snow ? -3.4f : -31.0f, 0.4f)) * depthScale;
        Vector3 screenDown = new Vector3(localDown.x, localDown.y, 0.0f).normalized;
        // If the fall direction points almost along the view axis its on-screen projection is
        // tiny, so screen-space down is used for streak orientation.
        if (screenDown.sqrMagnitude < 0.1f) screenDown = Vector3.down;
        Vector3 screenSide = new Vector3(-screenDown.y, screenDown.x, 0.0f);
        float tanFov = Mathf.Tan(sceneCamera.fieldOfView * Mathf.Deg2Rad * 0.5f), aspect = sceneCamera.aspect;

        for (int i = 0; i < EducationRainLimit; i++)
        {
            educationParticlePositions[i] *= depthRatio;
            int vertex = i * 4;
            // Pool slots beyond the live count collapse to a point, so they draw nothing without
            // changing the index buffer.
            if (i >= educationParticleCount)
            {
                educationParticleVertices[vertex] = educationParticleVertices[vertex + 1] =
                        educationParticleVertices[vertex + 2] = educationParticleVertices[vertex + 3] = Vector3.zero;
                continue;
            }
            Vector3 position = educationParticlePositions[i] + localDown * dt;
            if (snow)
                position.x += Mathf.Sin(educationWeatherClock * 1.7f + educationParticlePhases[i]) * 0.85f * depthScale * dt;
            float height = tanFov * position.z, width = height * aspect;
            // Particles leaving depth range, falling past the bottom, or drifting past the sides
            // respawn at the top; the 1.08 and 1.12 margins let them clear the edge before
            // recycling.
            if (position.z < near || position.z > far || position.y < -height * 1.08f || Mathf.Abs(position.x) > width * 1.12f)
            {
                ResetEducationParticle(i, true);
                position = educationParticlePositions[i];
            }
            educationParticlePositions[i] = position;
            // Per-particle size factor between 0.5 and 1, fixed because the phase never changes
            // after creation.
            float phase = 0.75f + 0.25f * Mathf.Sin(educationParticlePhases[i]);
            if (snow)
            {
                // Snowflake diamonds grow with depth so they keep a roughly constant on-screen
                // size.
                float size = position.z * 0.0023f * phase;
                educationParticleVertices[vertex] = position + Vector3.left * size;
                educationParticleVertices[vertex + 1] = position + Vector3.up * size;
                educationParticleVertices[vertex + 2] = position + Vector3.right * size;
                educationParticleVertices[vertex + 3] = position + Vector3.down * size;
            }
            else
            {
                // Rain streaks run along the projected fall direction, longer with depth, and are
                // full width at the +screenDown end but only 22% of it at the other, giving a
                // tapered streak.
                float half = (0.38f * depthScale + position.z * 0.012f) * phase;
                float centreSoft = position.z * 0.00065f;
                educationParticleVertices[vertex] = position + screenDown * half - screenSide * centreSoft;
                educationParticleVertices[vertex + 1] = position - screenDown * half - screenSide * centreSoft * 0.22f;
                educationParticleVertices[vertex + 2] = position - screenDown * half + screenSide * centreSoft * 0.22f;
                educationParticleVertices[vertex + 3] = position + screenDown * half + screenSide * centreSoft;
            }
        }
        educationPrecipitationMesh.SetVertices(educationParticleVertices, 0, educationParticleVertices.Length, MeshUpdateFlags.DontRecalculateBounds);
    }
}
