// Stand-in for UnityEngine.Material and UnityEngine.Shader (named property bags, no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        internal Shader() { }

        // Shaders are project assets; any name resolves to one shared placeholder per name.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name it cannot find; this stub never returns
            // null and makes a placeholder for any name.
            Shader s;
            if (!sShaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                sShaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        internal Renderer mOwner;
        readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, float> kv in source.mFloats) mFloats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Color> kv in source.mColors) mColors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Texture> kv in source.mTextures) mTextures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// Here a property exists only once a value has been set on this material or copied from
        /// another one, whereas Unity checks the properties declared by the material's shader.
        /// </summary>
        public bool HasProperty(string name) { return mFloats.ContainsKey(name) || mColors.ContainsKey(name) || mTextures.ContainsKey(name); }
        public void SetFloat(string name, float value) { mFloats[name] = value; }
        public float GetFloat(string name) { float v; return mFloats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInt(string name, int value) { mFloats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { mColors[name] = value; }
        public Color GetColor(string name) { Color c; return mColors.TryGetValue(name, out c) ? c : (name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
        public void SetTexture(string name, Texture value) { mTextures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return mTextures.TryGetValue(name, out t) ? t : null; }
    }
}
