// Plain stand-in for the Unity engine (not Unity's code): renderers, materials, shaders, lights and render settings as plain holders.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum AmbientMode { Skybox, Trilight, Flat, Custom }
    public enum DefaultReflectionMode { Skybox, Custom }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }
    public enum FogMode { Linear, Exponential, ExponentialSquared }
    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Fixed to true here; Unity reports whether the shader can run on the current graphics
        /// hardware.
        /// </summary>
        public bool isSupported => true;
        Shader(string name) { this.name = name; }

        /// <summary>The stand-in knows every shader name; each name gives one shared Shader.</summary>
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name it has no shader for; here any name,
            // even a misspelt one, creates and caches a Shader.
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader(name);
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public sealed class Material : Object
    {
        readonly Dictionary<int, object> properties = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        Shader shaderValue;
        static Material defaultMaterial;
        internal static Material Default => defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };

        Material() { }
        public Material(Shader shader) { shaderValue = shader; }
        public Material(Material source)
        {
            if (ReferenceEquals(source, null)) throw new ArgumentNullException(nameof(source));
            name = source.name; shaderValue = source.shaderValue;
            CopyPropertiesFromMaterial(source);
        }

        /// <summary>A material whose shader was never set uses the "Standard" shader.</summary>
        public Shader shader { get => shaderValue ?? Shader.Find("Standard"); set => shaderValue = value; }
        public Color color { get => GetColor("_BaseColor"); set => SetColor("_BaseColor", value); }

        public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => properties[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => properties.TryGetValue(id, out object v) && v is Color c ? c : Color.white;
        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => properties[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => properties.TryGetValue(id, out object v) && v is float f ? f : 0f;
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => properties[id] = value;
        /// <summary>True only for properties set on (or copied to) this material.</summary>
        public bool HasProperty(string name) => properties.ContainsKey(Shader.PropertyToID(name));
        /// <summary>
        /// Unity answers both HasProperty overloads from the properties the shader declares, so a
        /// declared property counts even before it is set.
        /// </summary>
        public bool HasProperty(int id) => properties.ContainsKey(id);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public void CopyPropertiesFromMaterial(Material source)
        {
            foreach (KeyValuePair<int, object> p in source.properties) properties[p.Key] = p.Value;
            foreach (string k in source.keywords) keywords.Add(k);
        }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; }
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static Material skybox { get; set; }
        public static float reflectionIntensity { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static Texture customReflection { get; set; }

        static RenderSettings() { ResetState(); }
        internal static void ResetState()
        {
            ambientMode = AmbientMode.Skybox;
            ambientSkyColor = new Color(.212f, .227f, .259f); ambientEquatorColor = new Color(.114f, .125f, .133f); ambientGroundColor = new Color(.047f, .043f, .035f);
            fog = false; fogMode = FogMode.ExponentialSquared; fogColor = new Color(.5f, .5f, .5f); fogDensity = .01f;
            skybox = null; reflectionIntensity = 1f; defaultReflectionMode = DefaultReflectionMode.Skybox; customReflection = null;
        }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        /// <summary>
        /// Apply does nothing here; Unity uploads the changed pixels to the graphics card, and
        /// without it the GPU copy keeps the old pixels.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Cubemap : Texture { Cubemap() { } }

    public sealed class Font : Object
    {
        public string[] fontNames { get; set; } = new string[0];
        Font() { }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            // The size argument is ignored here; Unity uses it as the size of the dynamic font.
            return new Font { fontNames = (string[])fontnames.Clone(), name = fontnames.Length > 0 ? fontnames[0] : "" };
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();
        internal static void ResetState() => loaded.Clear();

        /// <summary>A blank asset of type T named <paramref name="path"/> when Resources/&lt;path&gt;.* lies beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue((typeof(T), path), out Object found) && found) return (T)found;
            string full = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = System.IO.Path.GetDirectoryName(full);
            if (!System.IO.Directory.Exists(folder) || System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(full) + ".*").Length == 0) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = System.IO.Path.GetFileName(path);
            loaded[(typeof(T), path)] = asset;
            return asset;
        }
    }
}
