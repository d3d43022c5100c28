/*
 * Builds a procedural coastal energy island when the component wakes, and then animates it once
 * per frame. Awake creates a camera and a directional sun, then a set of shared materials, then
 * the scene geometry, and last the sea and the first camera placement. Every material and mesh
 * made here goes into ownedMaterials or ownedMeshes. Primitives go through Shape, which swaps in
 * cached metre-scaled UV meshes for tiled surfaces and keeps colliders only on selectable parts,
 * mapped to a camera view in pickTargets. Update advances simulated time while not paused, spins
 * the registered rotors, drives the water flow parameter, refreshes telemetry about once a second
 * and eases the camera.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Shape stores one of these values against each selectable collider in pickTargets; Overview
    /// is the default when a caller gives no view.
    /// </summary>
    public enum CameraView { Overview, Wind, Solar, Storage }

    /// <summary>
    /// Plain values for the QA captures; JsonUtility writes every public field.
    /// </summary>
    [System.Serializable]
    public sealed class RuntimeSnapshot
    {
        public string view, materialShader;
        public bool paused;
        public int frameCount, frameRateTarget, windTurbines, solarModules, batteryContainers, sceneRenderers, staticBatchCandidates, staticBatchRenderers;
        public float simulationSeconds, rotorDegrees, windMegawatts, solarMegawatts, gridMegawatts, batteryStateOfCharge;
        public Vector3 cameraPosition, cameraFocus;
    }

    /// <summary>
    /// Collects vertices, corner UVs and one index list per submesh; every quad and triangle gets
    /// its own vertices, so faces stay flat shaded.
    /// </summary>
    private sealed class EnvMeshBuilder
    {
        /// <summary>
        /// vertices and uv grow in lockstep: Quad adds four of each and Triangle adds three, so
        /// uv[i] always belongs to vertices[i].
        /// </summary>
        public readonly List<Vector3> vertices = new List<Vector3>();
        public readonly List<Vector2> uv = new List<Vector2>();
        /// <summary>
        /// Index values are absolute positions in the shared vertices list, so every submesh draws
        /// from the same vertex list.
        /// </summary>
        public readonly List<int>[] indices;

        /// <summary>
        /// The count fixes how many submesh lists exist; calling Quad or Triangle with a submesh at
        /// or above it indexes past the array and throws.
        /// </summary>
        public EnvMeshBuilder(int submeshes)
        {
            indices = new List<int>[submeshes];
            for (int s = 0; s < submeshes; s++) indices[s] = new List<int>();
        }

        // Corners go round the perimeter; both triangles share corner a, as in IndustrialQuad.
        public void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, int submesh)
        {
            // The count is read before the corners are added, so the indices point at the corners
            // just appended. For example, a second quad gets offset 4 and indices 4,5,6 and 4,6,7.
            int offset = vertices.Count;
            vertices.Add(a); vertices.Add(b); vertices.Add(c); vertices.Add(d);
            // Corners map to UV (0,0), (0,1), (1,1) and (1,0) in the order a, b, c, d.
            uv.Add(Vector2.zero); uv.Add(Vector2.up); uv.Add(Vector2.one); uv.Add(Vector2.right);
            indices[submesh].AddRange(new[] { offset, offset + 1, offset + 2, offset, offset + 2, offset + 3 });
        }

        public void Triangle(Vector3 a, Vector3 b, Vector3 c, int submesh)
        {
            int offset = vertices.Count;
            vertices.Add(a); vertices.Add(b); vertices.Add(c);
            // A triangle takes the first three quad corner UVs, so its c corner lands at (1,1).
            uv.Add(Vector2.zero); uv.Add(Vector2.up); uv.Add(Vector2.one);
            indices[submesh].AddRange(new[] { offset, offset + 1, offset + 2 });
        }
    }

    /// <summary>
    /// A value type, so a target can start as a copy of the captured original and change only
    /// the fields its weather overrides.
    /// </summary>
    private struct EducationAtmosphere
    {
        public float sun, shadow, density, reflection, exposure;
        public Color sunColor, sky, equator, ground, fog, tint;
    }

    /// <summary>
    /// Holds a rest pose and an open pose for one transform; as a struct, explorationMotions keeps
    /// copies, so changing an entry means writing it back into the list.
    /// </summary>
    private struct ExplorationMotion
    {
        public Transform transform;
        public Vector3 home, open, homeScale, openScale;
        public Quaternion homeRotation, openRotation;
    }

    /// <summary>
    /// Records a renderer's enabled flag before it is hidden, so the earlier state can be put back
    /// rather than forced on.
    /// </summary>
    private struct ExplorationRendererState { public Renderer renderer; public bool enabled; }
    private struct ExplorationColliderState { public Collider collider; public bool enabled; }

    /// <summary>
    /// Gathers the CombineInstance sources that go into one merged mesh, together with one shadow
    /// flag for the result.
    /// </summary>
    private sealed class ExplorationCombine
    {
        public readonly List<CombineInstance> sources = new List<CombineInstance>();
        public bool castsShadow;
    }

    /// <summary>
    /// One cached merged mesh, its material and whether it casts shadows.
    /// </summary>
    private struct ExplorationCachedMesh { public Mesh mesh; public Material material; public bool castsShadow; }

    private sealed class ExplorationCachedGroup
    {
        public string name;
        public int partIndex;
        public ExplorationMotion pose;
        public Vector3 anchor;
        public ExplorationCachedMesh[] geometry;
    }

    // 24 waypoints times 3 interpolated segments; see CreateNaturalIsland.
    private const int EnvCoastSegments = 72;
    private const int EducationRainLimit = 320;
    private const int EducationSnowLimit = 180;
    /// <summary>
    /// Property IDs are hashed once in static fields, so repeated SetFloat or SetColor calls skip
    /// the string lookup.
    /// </summary>
    private static readonly int WeatherExposureId = Shader.PropertyToID("_Exposure");
    private static readonly int WeatherTintId = Shader.PropertyToID("_Tint");
    // The six teaching parts of each station are the learning catalog's parts, in its order.
    private static readonly string[][] explorationNames = { PartNames(0), PartNames(1), PartNames(2) };

    /// <summary>
    /// Set by a host component (the game) that draws its own interface and forwards input.
    /// </summary>
    public bool externalControls;
    /// <summary>
    /// Read by interface code that is not in this part of the class; nothing in this part changes
    /// it.
    /// </summary>
    public bool showInterface = true;
    /// <summary>
    /// Awake passes this to SetFrameRate once; later edits in the Inspector are not applied by the
    /// code here.
    /// </summary>
    public int targetFrameRate = 60;
    /// <summary>
    /// Starts at -1, which lies outside the 0–2 station range that explorationNames and the
    /// three-element exploration arrays use.
    /// </summary>
    public int InspectionStation { get; private set; } = -1;

    private Camera sceneCamera;
    private Light gameSun;
    private Transform sceneRoot;
    /// <summary>
    /// Each of these is made through MakeMaterial or MakeSurfaceMaterial, so each one is also
    /// listed in ownedMaterials.
    /// </summary>
    private Material white, metal, darkMetal, concrete, darkConcrete, gravel, ground, glass, solar, solarRim, green, orange, cyan, grass, bark, water;
    private Material healthSignal, burstSignal, responseSignal, contractSignal;
    private Material envStone, envWetStone, envEarth, envLeaves, envDryLeaves, envTwigs;
    private Material industrialCladding, industrialTrim, industrialRoof, industrialGlass, industrialPorcelain;
    private Material explorationCopper, explorationBoard, explorationRubber, explorationGlass, explorationCell, explorationFire;
    private Mesh solarFrameMesh, industrialBlade, industrialNacelle, industrialSpinner, industrialTower, industrialFan;
    /// <summary>
    /// Every runtime material and mesh the component creates is appended to these lists, so they
    /// can be found and released together.
    /// </summary>
    private readonly List<Material> ownedMaterials = new List<Material>();
    private readonly List<Mesh> ownedMeshes = new List<Mesh>();
    /// <summary>
    /// Only MakeSurfaceMaterial adds entries here. Shape looks a material up in this map to decide
    /// whether a cube or cylinder gets a metre-scaled UV mesh.
    /// </summary>
    private readonly Dictionary<Material, float> surfaceTiles = new Dictionary<Material, float>();
    /// <summary>
    /// Cache of metre-UV meshes keyed by primitive type, scale and tile size, so identical shapes
    /// share one mesh.
    /// </summary>
    private readonly Dictionary<string, Mesh> uvMeshes = new Dictionary<string, Mesh>();
    /// <summary>
    /// Only selectable shapes and cones add their collider here, each mapped to the view it belongs
    /// to; all other colliders are destroyed.
    /// </summary>
    private readonly Dictionary<Collider, CameraView> pickTargets = new Dictionary<Collider, CameraView>();
    /// <summary>
    /// Update turns each of these about its local Z axis at a speed set by windSpeed.
    /// </summary>
    private readonly List<Transform> rotors = new List<Transform>();
    private Vector3[][] envCoast;
    /// <summary>
    /// demoFrames counts Update calls since Awake.
    /// </summary>
    private int envTriangles, industrialTriangles, staticBatchCandidates, staticBatchRenderers, demoFrames;

    private CameraView activeView;
    private string activeViewText;
    private Vector3 orbitFocus, goalFocus;
    /// <summary>
    /// Each camera value has a goal counterpart. PositionCamera is called with true once in Awake
    /// and with false in every Update.
    /// </summary>
    private float yaw, goalYaw, pitch, goalPitch, distance, goalDistance;
    private bool dragging, paused, windOffline;
    /// <summary>
    /// telemetryClock collects unscaled seconds and gates UpdateTelemetry to roughly once per
    /// second.
    /// </summary>
    private float dragDistance, simulatedTime, telemetryClock;
    private float windSpeed, windOutput, solarOutput, storagePower, storageSoc, gridOutput;
    private string windText, solarText, storageText, gridText, windSpeedText, storagePowerText, clockText, fpsText;

    private Texture2D uiPixel;
    private Font uiFont;
    private GUIStyle titleStyle, captionStyle, bodyStyle, smallStyle, numberStyle, chipStyle, buttonStyle;
    private bool stylesReady;
    private float uiScale = 1f;
    private Rect topBar, leftPanel, rightPanel, bottomBar;

    /// <summary>
    /// Six slots for the six teaching parts of one station, and three slots for the three stations,
    /// matching explorationNames.
    /// </summary>
    private readonly Transform[] explorationParts = new Transform[6];
    private readonly Vector3[] explorationAnchors = new Vector3[6];
    private readonly Transform[] explorationDefaults = new Transform[3];
    private readonly ExplorationCachedGroup[][] explorationGeometry = new ExplorationCachedGroup[3][];
    private readonly List<ExplorationMotion> explorationMotions = new List<ExplorationMotion>();
    private readonly List<ExplorationRendererState> explorationHidden = new List<ExplorationRendererState>();
    private readonly List<ExplorationColliderState> explorationHiddenColliders = new List<ExplorationColliderState>();
    private Transform explorationRoot, explorationSelected;
    private Vector3 explorationSavedFocus;
    private float explorationSavedYaw, explorationSavedPitch, explorationSavedDistance, explorationBlend;
    private CameraView explorationSavedView;
    private string explorationSavedViewText;

    private EducationAtmosphere educationOriginal, educationCurrent;
    private Material educationOriginalSky, educationSky, educationRainMaterial, educationSnowMaterial;
    private AmbientMode educationOriginalAmbientMode;
    private FogMode educationOriginalFogMode;
    private bool educationOriginalFog;
    private Color educationOriginalBackground;
    private Mesh educationPrecipitationMesh, educationSnowCoverMesh;
    private MeshRenderer educationPrecipitationRenderer, educationSnowCoverRenderer;
    /// <summary>
    /// educationSnowCoverBase keeps the rest positions of the snow patches, while
    /// educationSnowCoverVertices is the working copy given to the mesh.
    /// </summary>
    private Vector3[] educationParticlePositions, educationParticleVertices, educationSnowCoverVertices, educationSnowCoverBase, educationSnowCoverCentres;
    private float[] educationParticlePhases;
    private int educationParticleKind = -1, educationParticleCount;
    private float educationParticleAmount, educationParticleDepthScale = 1f, educationWeatherClock, educationSnowAmount;
    private uint educationRandom = 2463534242u;

    static string[] PartNames(int station)
    {
        // Maps each part of the catalog device for the station to its Name, keeping catalog order.
        // The static field initializer calls this for stations 0, 1 and 2 once, when the class is
        // first used.
        return System.Array.ConvertAll(EnergyLearningCatalog.GetDevice(station).Parts, part => part.Name);
    }

    /// <summary>
    /// The order matters: materials have to exist before the build calls that use them. The surface
    /// materials also have to be registered in surfaceTiles before any Shape call, or their cubes
    /// and cylinders keep the default UVs.
    /// </summary>
    void Awake()
    {
        sceneCamera = new GameObject("Island camera").AddComponent<Camera>();
        sceneCamera.transform.SetParent(transform, false);
        sceneCamera.nearClipPlane = .3f; sceneCamera.farClipPlane = 600f;
        // The chained assignment gives the camera background and the fog the same colour, so
        // geometry that fades into fog meets a matching backdrop.
        sceneCamera.backgroundColor = RenderSettings.fogColor = new Color(.38f, .46f, .51f);
        gameSun = new GameObject("Sun").AddComponent<Light>();
        gameSun.transform.SetParent(transform, false);
        // Points the directional light 48° down, yawed -32°; for a directional light only the
        // rotation affects the lighting.
        gameSun.transform.rotation = Quaternion.Euler(48f, -32f, 0f);
        gameSun.type = LightType.Directional; gameSun.shadows = LightShadows.Soft;
        gameSun.intensity = 1.5f; gameSun.color = new Color(1f, .95f, .84f); gameSun.shadowStrength = .8f;
        sceneRoot = new GameObject("ENERGY ISLAND / scene").transform;
        sceneRoot.SetParent(transform, false);

        // Metal, concrete and gravel register their tile size, so cubes and cylinders made of
        // them get metre-scaled UVs (see Shape).
        white = MakeMaterial("Turbine white composite", new Color(.86f, .88f, .87f), .05f, .55f, 0f);
        metal = MakeSurfaceMaterial("Galvanised steel", "galvanised_steel", new Color(.58f, .61f, .62f), 1.2f, .8f, .45f, .5f);
        darkMetal = MakeMaterial("Dark painted steel", new Color(.16f, .19f, .21f), .5f, .35f, 0f);
        concrete = MakeSurfaceMaterial("Cast concrete", "concrete_pavement", new Color(.62f, .62f, .59f), 3f, 0f, .25f, .6f);
        darkConcrete = MakeSurfaceMaterial("Weathered dark concrete", "concrete_pavement", new Color(.38f, .39f, .38f), 3f, 0f, .2f, .6f);
        gravel = MakeSurfaceMaterial("Drainage gravel", "gravel_aggregate", new Color(.47f, .46f, .42f), 1.5f, 0f, .12f, 1f);
        ground = MakeSurfaceMaterial("Compacted site ground", "coast_sand_05", new Color(.55f, .53f, .45f), 8f, 0f, .2f, .6f);
        glass = MakeMaterial("Tinted glazing", new Color(.1f, .16f, .2f), .1f, .9f, 0f);
        solar = MakeMaterial("Photovoltaic cell glass", new Color(.05f, .1f, .18f), .3f, .85f, 0f);
        solarRim = MakeMaterial("Anodised PV frame", new Color(.72f, .75f, .77f), .8f, .5f, 0f);
        green = MakeMaterial("Status green", new Color(.2f, .9f, .5f), 0f, .5f, 1.2f);
        orange = MakeMaterial("Safety orange", new Color(1f, .45f, .1f), 0f, .4f, 0f);
        cyan = MakeMaterial("Teal identity", new Color(.15f, .75f, .75f), .1f, .5f, 0f);
        grass = MakeMaterial("Coastal pine needles", new Color(.22f, .32f, .16f), 0f, .1f, 0f);
        bark = MakeMaterial("Pine bark", new Color(.27f, .2f, .14f), 0f, .1f, 0f);
        healthSignal = MakeMaterial("Signal / grid health", new Color(.26f, .85f, .6f), 0f, .6f, .7f);
        burstSignal = MakeMaterial("Signal / battery burst", new Color(.06f, .25f, .29f), 0f, .6f, .08f);
        responseSignal = MakeMaterial("Signal / demand response", new Color(.07f, .24f, .19f), 0f, .6f, .08f);
        contractSignal = MakeMaterial("Signal / support contract", new Color(.27f, .23f, .13f), 0f, .6f, .08f);
        // One frame mesh is shared by all 48 PV modules through MeshObject; it is made once here
        // and listed as owned.
        solarFrameMesh = EnergyIslandVisualGeometry.SolarFrame();
        ownedMeshes.Add(solarFrameMesh);

        CreateNaturalIsland();
        BuildCoastalLandscape();
        BuildRealisticHarbour();
        BuildIndustrialWind();
        BuildSolar();
        BuildIndustrialStorage();
        BuildIndustrialControlCentre();
        ConfigureCoastalSky();
        // Water is created after the builders and starts with _FlowTime at 0; Update then writes
        // simulatedTime into it every frame.
        water = MakeMaterial("Coastal sea water", new Color(.09f, .27f, .33f), 0f, .93f, 0f);
        water.SetFloat("_FlowTime", 0f);
        // Water is not a surface material and is not selectable, so this thin cube keeps default
        // UVs and loses its collider.
        Cube("Open sea surface", new Vector3(0f, -.62f, 0f), new Vector3(420f, .02f, 420f), water, sceneRoot);

        // SetView runs before the first PositionCamera(true), and UpdateTelemetry fills the
        // readouts so they have values before the first one-second tick.
        SetView(CameraView.Overview);
        PositionCamera(true);
        SetFrameRate(targetFrameRate);
        UpdateTelemetry();
    }

    /// <summary>
    /// A copy of the EnergyLit resource; emission above zero lights the base colour by that factor.
    /// </summary>
    Material MakeMaterial(string label, Color color, float metallic, float smoothness, float emission)
    {
        // Every call loads the EnergyLit resource and builds a separate copy from it, so changing
        // one material never changes another.
        Material material = new Material(Resources.Load<Material>("EnergyLit")) { name = label };
        material.SetColor("_BaseColor", color);
        material.SetFloat("_Metallic", metallic);
        material.SetFloat("_Smoothness", smoothness);
        // Emission is the base colour times the factor. For example, Status green (.2,.9,.5) at
        // 1.2 emits (.24,1.08,.6), which can go above 1 for HDR glow; with a factor of zero the
        // keyword stays off.
        if (emission > 0f) { material.EnableKeyword("_EMISSION"); material.SetColor("_EmissionColor", color * emission); }
        ownedMaterials.Add(material);
        return material;
    }

    /// <summary>
    /// The texture is loaded by name when the project ships it; the tile size is registered either
    /// way, so UVs stay in metres.
    /// </summary>
    Material MakeSurfaceMaterial(string label, string texture, Color color, float tileMetres, float metallic, float smoothness, float normalStrength)
    {
        Material material = MakeMaterial(label, color, metallic, smoothness, 0f);
        // With no texture of that name in Resources the material shows only its colour, but it is
        // still registered for metre UVs.
        Texture2D albedo = Resources.Load<Texture2D>(texture);
        if (albedo) material.SetTexture("_BaseMap", albedo);
        material.SetFloat("_BumpScale", normalStrength);
        // For example, concrete registers 3, so its UVs repeat the texture once every 3 metres of
        // surface.
        surfaceTiles[material] = tileMetres;
        return material;
    }

    /// <summary>
    /// Flat snow patches on open ground, each a centre and 12 rim points (13 vertices), so the
    /// weather tick can grow every patch from its own centre.
    /// </summary>
    void EnsureEducationSnowCover()
    {
        // Unity's object test treats a destroyed mesh as missing as well, so the patches are
        // rebuilt if the mesh was destroyed and otherwise made only once.
        if (educationSnowCoverMesh) return;
        educationSnowCoverCentres = new[] {
            new Vector3(-12f, .27f, -8f), new Vector3(4f, .27f, -13f), new Vector3(-14f, .27f, 12f), new Vector3(6f, .27f, 19f),
            new Vector3(31f, .27f, -12f), new Vector3(-31f, .27f, 2f), new Vector3(-6f, .27f, -22f), new Vector3(30f, .27f, 14f),
            new Vector3(-28f, .27f, 22f), new Vector3(12f, .27f, -18f), new Vector3(-36f, .27f, -10f), new Vector3(20f, .27f, 22f)
        };
        // There are 12 patches of 13 vertices each, 156 in total. Each patch has 12 triangles, or
        // 36 indices, so 432 indices in all.
        educationSnowCoverBase = new Vector3[educationSnowCoverCentres.Length * 13];
        int[] triangles = new int[educationSnowCoverCentres.Length * 36];
        for (int patch = 0; patch < educationSnowCoverCentres.Length; patch++)
        {
            int first = patch * 13;
            educationSnowCoverBase[first] = educationSnowCoverCentres[patch];
            for (int rim = 0; rim < 12; rim++)
            {
                // Rim points are 30° apart. The radius wobbles between 1.65 and 2.55, and Z is
                // squeezed to 80%, which gives irregular ovals. For example, rim 0 of patch 0 gets
                // sin(0)=0, a radius of 2.1, and sits at the centre plus (2.1,0,0).
                float angle = rim * Mathf.PI / 6f;
                float radius = 2.1f + Mathf.Sin(rim * 1.9f + patch) * .45f;
                educationSnowCoverBase[first + rim + 1] = educationSnowCoverCentres[patch] + new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius * .8f);
                // Wound (centre, next, current) like the island pad, so the patch faces up.
                int t = (patch * 12 + rim) * 3;
                // The next index wraps: at rim 11, (11+1)%12+1 gives 1, so the last triangle
                // closes back onto the first rim vertex.
                triangles[t] = first; triangles[t + 1] = first + (rim + 1) % 12 + 1; triangles[t + 2] = first + rim + 1;
            }
        }
        // A clone is needed so the base array stays an untouched rest pose while the working copy
        // is changed and reassigned.
        educationSnowCoverVertices = (Vector3[])educationSnowCoverBase.Clone();
        educationSnowCoverMesh = new Mesh { name = "Education snow cover / 13-vertex patches" };
        // Marks the mesh for frequent vertex updates, since the patch vertices are rewritten as
        // the snow grows.
        educationSnowCoverMesh.MarkDynamic();
        educationSnowCoverMesh.vertices = educationSnowCoverVertices;
        educationSnowCoverMesh.triangles = triangles;
        educationSnowCoverMesh.RecalculateNormals(); educationSnowCoverMesh.RecalculateBounds();
        ownedMeshes.Add(educationSnowCoverMesh);
        Material snow = MakeMaterial("Weather / settled snow", new Color(.9f, .93f, .96f), 0f, .35f, 0f);
        educationSnowCoverRenderer = MeshObject("Education snow cover", educationSnowCoverMesh, Vector3.zero, Quaternion.identity, snow, sceneRoot).GetComponent<MeshRenderer>();
        // The patches start hidden and stay invisible until weather code turns this renderer on.
        educationSnowCoverRenderer.enabled = false;
    }

    void CreateBlade(Transform parent)
    {
        // Eight outline points trace the blade face from the root at y .5 to the tip near y 9.9,
        // all in the plane z = -.03.
        var silhouette = new[] {
            new Vector3(-.25f,.5f,-.03f), new Vector3(-.62f,2.5f,-.03f), new Vector3(-.38f,5.9f,-.03f),
            new Vector3(.09f,9.9f,-.03f), new Vector3(.31f,9.8f,-.03f), new Vector3(.61f,5.4f,-.03f),
            new Vector3(.58f,2.5f,-.03f), new Vector3(.24f,.5f,-.03f)
        };
        var vertices = new Vector3[16];
        // Vertices 8–15 are the back face, copied 0.14 along +Z from the front outline.
        for (int i = 0; i < 8; i++) { vertices[i] = silhouette[i]; vertices[i + 8] = silhouette[i] + Vector3.forward * .14f; }
        var triangles = new List<int>(84);
        // Cap the single continuous silhouette into a leading triangle fan.
        for (int i = 1; i < 7; i++) { triangles.Add(0); triangles.Add(i); triangles.Add(i + 1); triangles.Add(8); triangles.Add(i + 9); triangles.Add(i + 8); }
        // Each outline edge i→n becomes a two-triangle side wall, and n wraps from 7 to 0. That
        // gives 16 side triangles, which with the 12 cap triangles makes 84 indices, the list's
        // initial capacity.
        for (int i = 0; i < 8; i++) { int n = (i + 1) % 8; triangles.Add(i); triangles.Add(i + 8); triangles.Add(n); triangles.Add(n); triangles.Add(i + 8); triangles.Add(n + 8); }
        Mesh m = new() { name = "Swept tapered wind turbine blade" };
        m.vertices = vertices;
        m.SetTriangles(triangles, 0);
        // Caps and sides share vertices, so the computed normals average across the edges and the
        // blade shades smoothly instead of with hard creases.
        m.RecalculateNormals(); m.RecalculateBounds();
        ownedMeshes.Add(m);

        GameObject blade = new("Tapered composite blade");
        blade.transform.SetParent(parent, false);
        blade.AddComponent<MeshFilter>().sharedMesh = m;
        blade.AddComponent<MeshRenderer>().sharedMaterial = white;
        // The connector goes under the parent rather than the blade, so it keeps the parent's
        // transform and not the blade's.
        Cube("Blade root connector", new Vector3(0, .9f, .04f), new Vector3(.43f, .7f, .22f), metal, parent);
    }

    void BuildSolar()
    {
        var field = Empty("PV FIELD / 48 MODULES", new Vector3(20, 0, 4), sceneRoot);
        Cube("Solar gravel bed", new Vector3(0, .33f, 0), new Vector3(24.2f, .18f, 28.5f), gravel, field, true, CameraView.Solar);
        for (int row = 0; row < 6; row++)
        for (int col = 0; col < 8; col++)
        {
            // The grid is centred on the field. Column 0, row 0 sits at (-9.3,0,-10.65) and column
            // 7, row 5 at (9.25,0,10.6), 2.65 m apart across and 4.25 m along.
            var pos = new Vector3(col * 2.65f - 9.3f, 0, row * 4.25f - 10.65f);
            var rack = Empty("PV module", pos, field);
            Cube("Galvanised support", new Vector3(0, 1, .1f), new Vector3(.18f, 1.3f, .18f), metal, rack);
            Cube("Rack foot", new Vector3(0, .49f, .1f), new Vector3(.8f, .15f, .8f), concrete, rack);
            // Only the module keeps a collider and casts a shadow, picked as the Solar view. The
            // frame from MeshObject has no collider and no shadow, but uses the same 22° tilt and
            // height.
            Cube("Photovoltaic module", new Vector3(0, 1.65f, 0), new Vector3(2.4f, .12f, 3.6f), solar, rack, true, CameraView.Solar)
                .transform.localRotation = Quaternion.Euler(22, 0, 0);
            MeshObject("PV aluminium edging and cell grid", solarFrameMesh, new Vector3(0, 1.65f, 0), Quaternion.Euler(22, 0, 0), solarRim, rack);
        }
        for (int i = 0; i < 3; i++)
        {
            // Three inverters along the west edge at z = -8, 0 and 8; each status strip sits .34 m
            // toward -X from its inverter.
            var pos = new Vector3(-11.2f, .8f, i * 8 - 8);
            Cube("String inverter", pos, new Vector3(.65f, 1, 1.45f), white, field, true, CameraView.Solar);
            Cube("Inverter status strip", pos + new Vector3(-.34f, .25f, 0), new Vector3(.025f, .1f, .9f), green, field);
        }
        Fence(field, new Vector3(0, 0, 0), 25.5f, 29.8f);
    }

    void BuildStorage()
    {
        var yard = Empty("BESS / STORAGE YARD", new Vector3(-23, 0, -18), sceneRoot);
        Cube("Storage concrete apron", new Vector3(0, .34f, 0), new Vector3(23, .2f, 16), concrete, yard, true, CameraView.Storage);
        // Five joints at x = -8.6, -4.3, 0, 4.3 and 8.6.
        for (int j = -2; j <= 2; j++)
            Cube("Apron expansion joint", new Vector3(j * 4.3f, .447f, 0), new Vector3(.035f, .006f, 15.8f), darkConcrete, yard);
        for (int s = 0; s < 7; s++)
            Cube("Battery safety hatch", new Vector3(s * .55f - 1.65f, .452f, 0), new Vector3(.12f, .01f, 2.7f), orange, yard)
                .transform.localRotation = Quaternion.Euler(0, -35f, 0);
        for (int i = 0; i < 4; i++)
        {
            // i%2 picks x = -4.7 or 4.6, and i/2 picks z = -3.5 or 3.5, which makes a 2×2 block.
            // For example, i = 3 gives (4.6,0,3.5).
            var pos = new Vector3(i % 2 * 9.3f - 4.7f, 0, i / 2 * 7f - 3.5f);
            var c = Empty("Battery container 0" + (i + 1), pos, yard);
            Cube("Container body", new Vector3(0, 2.1f, 0), new Vector3(7.5f, 3.3f, 3.2f), white, c, true, CameraView.Storage);
            Cube("Container roof seam", new Vector3(0, 3.79f, 0), new Vector3(7.55f, .08f, 3.27f), metal, c);
            Cube("Battery caution plate", new Vector3(2.7f, 1.35f, -1.655f), new Vector3(.45f, .42f, .025f), orange, c);
            Cube("Container plinth", new Vector3(0, .6f, 0), new Vector3(7.8f, .32f, 3.45f), darkMetal, c);
            Cube("Teal identity band", new Vector3(0, 2.7f, -1.62f), new Vector3(7.35f, .37f, .055f), cyan, c);
            // The 12 ribs run from x = -3.08 to 3.08 in .56 m steps.
            for (int r = 0; r < 12; r++) Cube("Container rib", new Vector3(r * .56f - 3.08f, 1.75f, -1.64f), new Vector3(.055f, 2.2f, .08f), metal, c);
            Cube("Control cabinet", new Vector3(-2.75f, 1.65f, -1.76f), new Vector3(.8f, 1.55f, .16f), darkMetal, c);
            Cube("Control cabinet display", new Vector3(-2.75f, 2.02f, -1.85f), new Vector3(.48f, .34f, .025f), green, c);
            Cube("Cooling unit", new Vector3(3.89f, 1.9f, 0), new Vector3(.25f, 2.45f, 2.4f), darkMetal, c);
            for (int f = 0; f < 2; f++)
            {
                // The 90° turn about Z makes the cylinder axis lie along X, so each fan faces
                // outward from the cooling unit on the +X end.
                Cylinder("Cooling fan housing", new Vector3(4.04f, 1.93f, f * 1.03f - .515f), new Vector3(.88f, .06f, .88f), metal, c)
                    .transform.localRotation = Quaternion.Euler(0, 0, 90);
                Sphere("Fan centre", new Vector3(4.12f, 1.93f, f * 1.03f - .515f), Vector3.one * .18f, darkMetal, c);
            }
        }
        Cube("Power conversion station", new Vector3(0, 1.3f, 7.15f), new Vector3(5.3f, 1.6f, 1), darkMetal, yard, true, CameraView.Storage);
        // Five strips from x = -1.88 to 1.88, just in front of the power conversion station.
        for (int s = 0; s < 5; s++) Cube("PCS status", new Vector3(s * .94f - 1.88f, 1.5f, 6.63f), new Vector3(.55f, .06f, .02f), green, yard);
        Fence(yard, Vector3.zero, 24.5f, 17);
    }

    void BuildControlCentre()
    {
        var ctrl = Empty("GRID DISPATCH CENTRE", new Vector3(-1.5f, 0, 5), sceneRoot);
        Cube("Dispatch plaza", new Vector3(0, .37f, 0), new Vector3(12, .22f, 13), concrete, ctrl);
        Cube("Dispatch building lower", new Vector3(0, 2.9f, 0), new Vector3(8.2f, 4.7f, 7.5f), darkMetal, ctrl);
        Cube("Upper cantilever office", new Vector3(-.25f, 5.8f, -.55f), new Vector3(9.3f, 1.55f, 7.5f), white, ctrl);
        Cube("Flat roof", new Vector3(-.25f, 6.7f, -.55f), new Vector3(9.9f, .26f, 8.1f), metal, ctrl);
        Cube("Front glazing", new Vector3(0, 3.1f, -3.78f), new Vector3(7.4f, 2.8f, .04f), glass, ctrl);
        for (int s = 0; s < 6; s++)
            Cube("Window mullion", new Vector3(s * 1.3f - 3.25f, 3.1f, -3.84f), new Vector3(.07f, 2.9f, .07f), metal, ctrl);
        Cube("Entry canopy", new Vector3(0, 2.6f, -5), new Vector3(4, .16f, 2.7f), white, ctrl);
        Cube("Entrance door", new Vector3(0, 1.5f, -3.84f), new Vector3(1.4f, 1.9f, .05f), glass, ctrl);
        Cube("Facade identification", new Vector3(0, 5.85f, -4.34f), new Vector3(3.4f, .21f, .035f), cyan, ctrl);
        // Plant/roof equipment and entrance detail make the dispatch centre readable at hero scale.
        Cube("Roof HVAC", new Vector3(1.4f, 7.15f, 1.2f), new Vector3(2.6f, .7f, 2.4f), darkMetal, ctrl);
        for (int i = 0; i < 5; i++) Cube("HVAC louvre", new Vector3(.48f + i * .46f, 7.17f, -.025f), new Vector3(.25f, .38f, .028f), metal, ctrl);
        Cube("Dispatch entrance step", new Vector3(0, .62f, -4.7f), new Vector3(3.4f, .23f, 1.15f), concrete, ctrl);
        // The four signal materials get one lens each, 1.1 m apart from x = -1.65, each on a dark
        // mount.
        var indicators = new[] { healthSignal, burstSignal, responseSignal, contractSignal };
        for (int i = 0; i < indicators.Length; i++)
        {
            Cube("Dispatch indicator mount", new Vector3(-1.65f + i * 1.1f, 4.65f, -3.86f), new Vector3(.48f, .3f, .05f), darkMetal, ctrl);
            Sphere("Dispatch status lens", new Vector3(-1.65f + i * 1.1f, 4.65f, -3.92f), new Vector3(.19f, .19f, .07f), indicators[i], ctrl);
        }
        Cylinder("Roof antenna", new Vector3(-3.4f, 8.1f, 1.5f), new Vector3(.09f, 1.4f, .09f), metal, ctrl);
        Sphere("Antenna signal", new Vector3(-3.4f, 9.57f, 1.5f), Vector3.one * .18f, green, ctrl);

        var tr = Empty("Transformer bay", new Vector3(0, 0, 16), sceneRoot);
        Cube("Transformer base", new Vector3(0, .5f, 0), new Vector3(6.3f, .55f, 5.8f), concrete, tr);
        Cube("Transformer tank", new Vector3(0, 2, 0), new Vector3(3.4f, 2.4f, 2.5f), darkMetal, tr);
        for (int f = 0; f < 8; f++)
            Cube("Radiator cooling fin", new Vector3(f * .36f - 1.26f, 1.85f, -1.6f), new Vector3(.11f, 1.9f, .5f), metal, tr);
        for (int b = 0; b < 3; b++)
        {
            Cylinder("Transformer bushing", new Vector3(b * 1.05f - 1.05f, 3.65f, 0), new Vector3(.28f, .65f, .28f), concrete, tr);
            // Four rings per bushing stacked from y 3.25 to 3.97.
            for (int ring = 0; ring < 4; ring++)
                Cylinder("Insulator ring", new Vector3(b * 1.05f - 1.05f, 3.25f + ring * .24f, 0), new Vector3(.44f, .045f, .44f), white, tr);
        }
        Fence(tr, Vector3.zero, 7.5f, 7);
    }

    void BuildLandscape()
    {
        // Fifteen pine positions on the ground plane; each pine is built under its own empty.
        var trees = new[] { new Vector3(-34,0,3), new Vector3(-35,0,-4), new Vector3(-34,0,-11), new Vector3(-29,0,27), new Vector3(-17,0,29), new Vector3(4,0,26), new Vector3(12,0,24), new Vector3(21,0,24), new Vector3(30,0,20), new Vector3(35,0,8), new Vector3(35,0,-1), new Vector3(34,0,-16), new Vector3(-9,0,-26), new Vector3(0,0,-28), new Vector3(9,0,-27) };
        for (int i = 0; i < trees.Length; i++)
        {
            var t = Empty("Coastal pine", trees[i], sceneRoot);
            Cylinder("Trunk", new Vector3(0, 1.25f, 0), new Vector3(.32f, .9f, .32f), bark, t);
            MakeCone("Lower canopy", 1.45f, 0.06f, 3.4f, grass, t, new Vector3(0, 1.25f, 0));
            MakeCone("Upper canopy", 1.08f, 0.02f, 2.8f, grass, t, new Vector3(0, 2.45f, 0));
            // Every third pine (i = 0, 3, 6, ...) gets a rock, each yawed differently by i times
            // 37°.
            if (i % 3 == 0) Cube("Coastal landscape rock", new Vector3(1.7f, .58f, -.7f), new Vector3(1.5f, .64f, 1.15f), darkConcrete, t)
                .transform.localRotation = Quaternion.Euler(0,i*37,13);
        }
        for (int i = 0; i < 7; i++)
        {
            // Seven lamps along z = -4, from x = -27 to 27 in 9 m steps.
            var pos = new Vector3(i * 9 - 27, 0, -4);
            Cylinder("Service road lamp", pos + Vector3.up * 2.4f, new Vector3(.1f, 2, .1f), darkMetal, sceneRoot);
            Cube("Lamp arm", pos + new Vector3(0, 4.45f, -.4f), new Vector3(.15f, .12f, 1), metal, sceneRoot);
            Cube("LED lamp", pos + new Vector3(0, 4.37f, -.85f), new Vector3(.4f, .09f, .55f), white, sceneRoot);
            Cube("Roadside lamp foundation", pos + Vector3.up * .43f, new Vector3(.46f, .28f, .46f), concrete, sceneRoot);
        }
    }

    void BuildHarbour()
    {
        var jetty = Empty("Service jetty", new Vector3(12, 0, -31), sceneRoot);
        Cube("Jetty deck", new Vector3(0, .15f, -5.4f), new Vector3(5, .45f, 14), concrete, jetty);
        Cube("Dock edge safety stripe", new Vector3(2.2f, .385f, -5.4f), new Vector3(.14f, .015f, 13.8f), orange, jetty);
        // Slab joints at z = 0 down to -11.2 in 2.8 m steps, on the deck surface.
        for (int k = 0; k < 5; k++)
            Cube("Dock slab joint", new Vector3(0, .385f, -k * 2.8f), new Vector3(4.8f, .012f, .035f), darkConcrete, jetty);
        for (int i = 0; i < 4; i++)
        {
            // Piers come in pairs either side of the deck, 3.3 m apart down its length.
            Cube("Jetty pier", new Vector3(-1.7f, -1, -i * 3.3f), new Vector3(.45f, 2.1f, .45f), darkConcrete, jetty);
            Cube("Jetty pier", new Vector3(1.7f, -1, -i * 3.3f), new Vector3(.45f, 2.1f, .45f), darkConcrete, jetty);
            Cylinder("Dock bollard", new Vector3(2.1f, .65f, -i * 3.3f), new Vector3(.28f, .28f, .28f), orange, jetty);
        }
        // The vessel is a child of the jetty, so its offset is local and it moves with the jetty;
        // the hull is a sphere scaled into a long ellipsoid.
        var boat = Empty("Electric service vessel", new Vector3(5.8f, -.38f, -6.3f), jetty);
        Sphere("Boat hull", Vector3.zero, new Vector3(3, 1.3f, 7.2f), white, boat);
        Cube("Deck", new Vector3(0, .52f, 0), new Vector3(2.5f, .12f, 5.6f), darkMetal, boat);
        Cube("Cabin", new Vector3(0, 1.3f, .5f), new Vector3(2, 1.45f, 2.1f), white, boat);
        Cube("Cabin glazing", new Vector3(0, 1.53f, -.57f), new Vector3(1.7f, .7f, .025f), glass, boat);
        Cube("Cabin roof PV", new Vector3(0, 2.1f, .5f), new Vector3(2.15f, .1f, 2.25f), solar, boat);
        Cube("Hull teal band", new Vector3(-1.34f, .05f, 0), new Vector3(.03f, .2f, 4.5f), cyan, boat);
    }

    /// <summary>
    /// Builds a rectangular fence around centre from four corners at height .55. Along each side it
    /// adds rails at 1.65 and .9 and posts, and everything is parented directly to parent.
    /// </summary>
    void Fence(Transform parent, Vector3 centre, float width, float depth)
    {
        float hw = width * .5f, hd = depth * .5f;
        Vector3[] c = { centre + new Vector3(-hw,.55f,-hd), centre + new Vector3(hw,.55f,-hd), centre + new Vector3(hw,.55f,hd), centre + new Vector3(-hw,.55f,hd) };
        for (int i = 0; i < 4; i++)
        {
            var a = c[i]; var b = c[(i+1)%4];
            Beam("Fence upper rail", a + Vector3.up * 1.1f, b + Vector3.up * 1.1f, .055f, metal, parent);
            Beam("Fence lower rail", a + Vector3.up * .35f, b + Vector3.up * .35f, .035f, metal, parent);
            // Each side gets ceil(length/4.5) posts, for p from 0 up to posts-1, so a side never
            // places its end corner and the next side's first post covers it. For example, a 25.5
            // m side gets 6 posts, 4.25 m apart.
            int posts = Mathf.CeilToInt(Vector3.Distance(a,b) / 4.5f);
            for (int p = 0; p < posts; p++)
                Cube("Fence post", Vector3.Lerp(a,b,p/(float)posts) + Vector3.up * .55f, new Vector3(.07f,1.3f,.07f), metal, parent);
        }
    }
    Transform Empty(string name, Vector3 pos, Transform parent)
    {
        var t = new GameObject(name).transform; t.SetParent(parent, false); t.localPosition = pos; return t;
    }

    /// <summary>
    /// Shapes are not selectable by default, so they lose their collider and cast no shadow.
    /// </summary>
    GameObject Cube(string name, Vector3 pos, Vector3 scale, Material material, Transform parent, bool selectable = false, CameraView visibility = CameraView.Overview)
    { return Shape(PrimitiveType.Cube, name, pos, scale, material, parent, selectable, visibility); }

    GameObject Cylinder(string name, Vector3 pos, Vector3 scale, Material material, Transform parent, bool selectable = false, CameraView visibility = CameraView.Overview)
    { return Shape(PrimitiveType.Cylinder, name, pos, scale, material, parent, selectable, visibility); }

    /// <summary>
    /// Spheres are never selectable, so their collider is always destroyed.
    /// </summary>
    GameObject Sphere(string name, Vector3 pos, Vector3 scale, Material material, Transform parent)
    { return Shape(PrimitiveType.Sphere, name, pos, scale, material, parent, false, CameraView.Overview); }

    /// <summary>
    /// Places a mesh with no collider and with shadows off; the mesh is shared, not copied.
    /// </summary>
    GameObject MeshObject(string name, Mesh mesh, Vector3 pos, Quaternion rotation, Material material, Transform parent)
    {
        GameObject go = new(name);
        go.transform.SetParent(parent, false); go.transform.localPosition = pos; go.transform.localRotation = rotation;
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        var r = go.AddComponent<MeshRenderer>(); r.sharedMaterial = material; r.shadowCastingMode = ShadowCastingMode.Off;
        return go;
    }

    /// <summary>
    /// Creates a primitive, names it and sets its transform and material. A tiled material on a
    /// cube or cylinder gets a cached metre-UV mesh. Shadows and the collider are then set by
    /// whether the shape is selectable.
    /// </summary>
    GameObject Shape(PrimitiveType type, string name, Vector3 pos, Vector3 scale, Material material, Transform parent, bool selectable, CameraView view)
    {
        var go = GameObject.CreatePrimitive(type);
        go.name = name;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        go.transform.localScale = scale;
        var r = go.GetComponent<Renderer>(); r.sharedMaterial = material;
        float tile;
        // Only cubes and cylinders are remapped; a sphere with a tiled material keeps its built-in
        // UVs.
        if (surfaceTiles.TryGetValue(material, out tile) && (type == PrimitiveType.Cube || type == PrimitiveType.Cylinder))
        {
            // Scale and tile are rounded to three decimals, so shapes that match to the millimetre
            // share a mesh. For example, a cube (type 3) of scale (23,.2,16) with 3 m concrete
            // gets the key 3:(23.000, 0.200, 16.000):3.000.
            string key = ((int)type).ToString() + ":" + scale.ToString("F3") + ":" + tile.ToString("F3");
            if (!uvMeshes.TryGetValue(key, out Mesh custom))
            {
                // The remapped mesh starts from the primitive's own shared mesh, is cached under
                // the key and is listed as owned.
                custom = EnergyIslandVisualGeometry.WorldUV(go.GetComponent<MeshFilter>().sharedMesh, type, scale, tile);
                uvMeshes.Add(key, custom); ownedMeshes.Add(custom);
            }
            go.GetComponent<MeshFilter>().sharedMesh = custom;
        }
        r.shadowCastingMode = selectable ? ShadowCastingMode.On : ShadowCastingMode.Off;
        var col = go.GetComponent<Collider>();
        // Non-selectable colliders are destroyed, which Unity carries out at the end of the frame.
        // Selectable ones are recorded with their view, so clicks can map back to a CameraView.
        if (selectable) pickTargets[col] = view; else Destroy(col);
        return go;
    }

    void Beam(string name, Vector3 a, Vector3 b, float thickness, Material material, Transform parent)
    {
        // The cube's Z size is the span length and it is centred at the midpoint; LookRotation
        // turns local Z to point from a to b.
        var bar = Cube(name, (a + b) * .5f, new Vector3(thickness, thickness, Vector3.Distance(a,b)), material, parent);
        bar.transform.localRotation = Quaternion.LookRotation((b - a).normalized, Vector3.up);
    }

    /// <summary>
    /// Builds a 24-sided truncated cone with 50 vertices: bottom ring 0–23, top ring 24–47, bottom
    /// centre 48 and top centre 49. Each side adds 12 indices, six for the wall quad and three for
    /// each cap.
    /// </summary>
    void MakeCone(string name, float lowerRadius, float upperRadius, float height, Material material, Transform parent, Vector3 position, bool selectable = false, CameraView view = CameraView.Overview)
    {
        const int sides = 24;
        var vertices = new Vector3[sides * 2 + 2];
        var triangles = new int[sides * 12];
        for (int i = 0; i < sides; i++)
        {
            float angle = i * Mathf.PI * 2f / sides;
            vertices[i] = new Vector3(Mathf.Cos(angle) * lowerRadius, 0, Mathf.Sin(angle) * lowerRadius);
            vertices[i + sides] = new Vector3(Mathf.Cos(angle) * upperRadius, height, Mathf.Sin(angle) * upperRadius);
            int n = (i + 1) % sides;
            int t = i * 12;
            triangles[t]=i; triangles[t+1]=i+sides; triangles[t+2]=n; triangles[t+3]=n; triangles[t+4]=i+sides; triangles[t+5]=n+sides;
            // The bottom cap fans from vertex 48 at the origin and the top cap from 49 at full
            // height, with opposite winding so both face outward.
            triangles[t+6]=sides * 2; triangles[t+7]=i; triangles[t+8]=n; triangles[t+9]=sides * 2 + 1; triangles[t+10]=n+sides; triangles[t+11]=i+sides;
        }
        vertices[sides * 2] = Vector3.zero; vertices[sides * 2 + 1] = Vector3.up * height;
        var mesh = new Mesh { name = name + " mesh" };
        // Ring vertices are shared by the wall and the caps, so the normals are averaged across
        // the rim edges.
        mesh.vertices = vertices; mesh.triangles = triangles; mesh.RecalculateNormals(); mesh.RecalculateBounds();
        ownedMeshes.Add(mesh);

        GameObject cone = new(name);
        cone.transform.SetParent(parent, false); cone.transform.localPosition = position;
        cone.AddComponent<MeshFilter>().sharedMesh = mesh;
        var renderer = cone.AddComponent<MeshRenderer>(); renderer.sharedMaterial = material;
        renderer.shadowCastingMode = selectable ? ShadowCastingMode.On : ShadowCastingMode.Off;
        if (selectable)
        {
            var box = cone.AddComponent<BoxCollider>();
            // The box spans the lower diameter and the full height, centred at half height, so its
            // pick area covers the wider base.
            box.center = Vector3.up * (height * .5f); box.size = new Vector3(lowerRadius * 2, height, lowerRadius * 2);
            pickTargets[box] = view;
        }
    }

    void Update()
    {
        demoFrames++;
        // Inspection gets an unscaled delta capped at .25 s, so one stalled frame cannot jump it
        // far; it runs even while the simulation is paused.
        TickEquipmentInspection(Mathf.Min(Time.unscaledDeltaTime, .25f));
        if (!paused)
        {
            // Unscaled time keeps the simulation independent of Time.timeScale; pausing freezes
            // simulatedTime and the rotors.
            simulatedTime += Time.unscaledDeltaTime;
            // Rotor speed in degrees per second. For example, a windSpeed of 10 gives 21 + 20 = 41
            // °/s, and an offline wind farm gives 0.
            float rate = windOffline ? 0 : 21f + windSpeed * 2f;
            for (int i = 0; i < rotors.Count; i++) rotors[i].Rotate(0, 0, rate * Time.unscaledDeltaTime, Space.Self);
        }
        // The shader property is checked before writing, so a water material without _FlowTime is
        // left alone.
        if (water && water.HasProperty("_FlowTime")) water.SetFloat("_FlowTime", simulatedTime);
        telemetryClock += Time.unscaledDeltaTime;
        if (telemetryClock >= 1f)
        {
            // The clock is reset to zero rather than reduced by one second, so the gap between
            // updates is never shorter than a second.
            telemetryClock = 0;
            // Telemetry freezes while paused. With externalControls set, this loop never refreshes
            // it.
            if (!paused && !externalControls) UpdateTelemetry();
        }
        // Runs every frame, including while paused, so the camera can still be moved.
        PositionCamera(false);
    }
}
