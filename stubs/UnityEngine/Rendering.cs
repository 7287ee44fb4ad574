// Stand-in for Unity's rendering objects (CoreModule): shaders, materials, renderers, cameras keep what is set; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps shaders, materials, renderers and cameras as plain in-memory values with nothing
    /// drawn. Property names become ids through one shared dictionary, and Material keeps all of
    /// its properties in a single id-keyed dictionary. Renderer and MeshFilter make their own
    /// copies of a material or mesh on first access.
    /// </summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new();
        private static readonly Dictionary<string, Shader> _shaders = new(StringComparer.Ordinal);

        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// Always true here; Unity reports false when the hardware can't run the shader.
        /// </summary>
        public bool isSupported => true;

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                // Ids here count up from 1 in the order names are first asked for. Unity's id
                // values differ, though they are likewise stable within a session.
                if (!_ids.TryGetValue(name, out int id)) _ids[name] = id = _ids.Count + 1;
                return id;
            }
        }
        /// <summary>The shader of that name; every name names a shader here, as the renderer's shaders can't be had.</summary>
        public static Shader Find(string name)
        {
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name, out Shader? s) || !s) { _shaders[name] = s = new Shader { name = name }; s.MarkAsAsset(); }
                return s;
            }
        }
    }

    public class Material : Object
    {
        private static readonly int _MainTex = Shader.PropertyToID("_MainTex"), _MainTex_ST = Shader.PropertyToID("_MainTex_ST"), _Color = Shader.PropertyToID("_Color");
        private Dictionary<int, object?> _props = new();
        private int _renderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        /// <summary>-1 (the default) means the shader's queue.</summary>
        public int renderQueue { get => _renderQueue >= 0 ? _renderQueue : shader ? shader.renderQueue : 2000; set => _renderQueue = value; }
        public Texture? mainTexture { get => GetTexture(_MainTex); set => SetTexture(_MainTex, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(_MainTex); set => SetTextureScale(_MainTex, value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset(_MainTex); set => SetTextureOffset(_MainTex, value); }
        public Color color { get => GetColor(_Color); set => SetColor(_Color, value); }

        private T Get<T>(int id, T fallback) => _props.TryGetValue(id, out object? v) && v is T t ? t : fallback;

        /// <summary>
        /// True here only for properties that have been set on this material. Unity answers true
        /// for any property the shader declares, even if it was never set.
        /// </summary>
        public bool HasProperty(string name) => _props.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => _props.ContainsKey(nameID);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _props[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(nameID, 0f);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _props[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => _props.TryGetValue(nameID, out object? v) ? v is Vector4 vec ? vec : v is Color c ? c : default : default;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => _props[nameID] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => _props.TryGetValue(nameID, out object? v) ? v is Color c ? c : v is Vector4 vec ? vec : default : default;
        public void SetTexture(string name, Texture? value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture? value) => _props[nameID] = value;
        public Texture? GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture? GetTexture(int nameID) => Get<Texture?>(nameID, null);
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value) { Vector4 st = GetST(nameID); _props[STId(nameID)] = new Vector4(value.x, value.y, st.z, st.w); }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) { Vector4 st = GetST(nameID); return new Vector2(st.x, st.y); }
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) { Vector4 st = GetST(nameID); _props[STId(nameID)] = new Vector4(st.x, st.y, value.x, value.y); }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) { Vector4 st = GetST(nameID); return new Vector2(st.z, st.w); }
        private static int STId(int texId) => texId == _MainTex ? _MainTex_ST : Shader.PropertyToID("#st" + texId);
        private Vector4 GetST(int texId) => Get(STId(texId), new Vector4(1f, 1f, 0f, 0f));

        public void CopyPropertiesFromMaterial(Material mat)
        {
            _props = new Dictionary<int, object?>(mat._props);
            _renderQueue = mat._renderQueue;
        }
    }

    public class Renderer : Component
    {
        private Material?[] _shared = Array.Empty<Material?>();
        private HashSet<Material> _instanced = new(ReferenceEqualityComparer.Instance);

        public bool enabled { get; set; } = true;

        public Material? sharedMaterial { get => _shared.Length > 0 ? _shared[0] : null; set { if (_shared.Length == 0) _shared = new Material?[1]; _shared[0] = value; } }
        public Material?[] sharedMaterials { get => (Material?[])_shared.Clone(); set => _shared = (Material?[])(value ?? Array.Empty<Material?>()).Clone(); }

        /// <summary>The renderer's own copy of its first material, made on first use, as Unity does.</summary>
        public Material? material
        {
            get => _shared.Length > 0 ? Own(0) : null;
            set => sharedMaterial = value;
        }
        /// <summary>A new array of the renderer's own material copies; setting it copies the array in.</summary>
        public Material?[] materials
        {
            get { for (int i = 0; i < _shared.Length; i++) Own(i); return (Material?[])_shared.Clone(); }
            set => sharedMaterials = value;
        }
        private Material? Own(int i)
        {
            Material? m = _shared[i];
            if (m == null || _instanced.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            _instanced.Add(copy);
            return _shared[i] = copy;
        }

        internal override Component CloneComponent(GameObject owner)
        {
            var copy = (Renderer)base.CloneComponent(owner);
            copy._instanced = new(ReferenceEqualityComparer.Instance);
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly List<float> _weights = new();

        public Mesh? sharedMesh { get; set; }
        public Transform[] bones { get; set; } = Array.Empty<Transform>();
        public Transform? rootBone { get; set; }

        public float GetBlendShapeWeight(int index) => index >= 0 && index < _weights.Count ? _weights[index] : 0f;
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) return;
            while (_weights.Count <= index) _weights.Add(0f);
            _weights[index] = value;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh? _mesh;
        private bool _own;

        public Mesh? sharedMesh { get => _mesh; set { _mesh = value; _own = false; } }
        /// <summary>The filter's own copy of its mesh, made on first use, as Unity does.</summary>
        public Mesh? mesh
        {
            get
            {
                if (_mesh != null && !_own) { _mesh = (Mesh)Instantiate(_mesh); _mesh.name = _mesh.name.Replace("(Clone)", " Instance"); _own = true; }
                return _mesh;
            }
            set { _mesh = value; _own = true; }
        }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera? main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.isActiveAndEnabled);
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
    }

    public sealed class AssetBundle : Object
    {
        private static readonly List<AssetBundle> _loaded = new();
        private string _path = "";

        /// <summary>A bundle for a file that exists, null (with an error, as Unity gives) otherwise; a file is loaded once.</summary>
        public static AssetBundle? LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
            string full = Path.GetFullPath(path);
            if (_loaded.Any(b => b && b._path == full)) { Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            var bundle = new AssetBundle { _path = full, name = Path.GetFileName(path) };
            _loaded.Add(bundle);
            return bundle;
        }

        /// <summary>The named asset, as a plain object of the asked type named after the asset.</summary>
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T))!;
        /// <summary>
        /// Any name yields a new object here; Unity returns null for a name that is not in the
        /// bundle.
        /// </summary>
        public Object? LoadAsset(string name, Type type)
        {
            string assetName = Path.GetFileNameWithoutExtension(name);
            if (type == typeof(Shader)) return Shader.Find(assetName);
            var asset = (Object)Activator.CreateInstance(type, nonPublic: true)!;
            asset.name = assetName;
            asset.MarkAsAsset();
            return asset;
        }
        /// <summary>
        /// The flag is ignored. Unity, when it is true, also destroys the assets already loaded
        /// from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { _loaded.Remove(this); Destroy(this); }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => Play(true);
        /// <summary>
        /// withChildren is ignored, and only this system's flag changes. Unity also plays the child
        /// systems when it is true.
        /// </summary>
        public void Play(bool withChildren) => isPlaying = true;
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => isPlaying = false;
    }
}
