// Stand-in for the engine's UnityEngine.Material: a named placeholder keeping the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        T GetValue<T>(string key, T fallback) => _properties.TryGetValue(key, out var v) && v is T t ? t : fallback;

        /// <summary>
        /// True only for properties set on this material plus _Color and _MainTex, whereas Unity
        /// answers from the properties the shader declares.
        /// </summary>
        public bool HasProperty(string propertyName) => _properties.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex";

        /// <summary>
        /// Unset colors give white for _Color and clear otherwise, not the shader's default as in
        /// Unity.
        /// </summary>
        public Color GetColor(string propertyName) => GetValue(propertyName, propertyName == "_Color" ? Color.white : Color.clear);
        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public float GetFloat(string propertyName) => GetValue(propertyName, 0f);
        public void SetFloat(string propertyName, float value) => _properties[propertyName] = value;
        public Texture GetTexture(string propertyName) => GetValue<Texture>(propertyName, null);
        public void SetTexture(string propertyName, Texture value) => _properties[propertyName] = value;

        public Vector2 GetTextureOffset(string propertyName) => GetValue(propertyName + "_ST_Offset", Vector2.zero);
        public void SetTextureOffset(string propertyName, Vector2 offset) => _properties[propertyName + "_ST_Offset"] = offset;
        public Vector2 GetTextureScale(string propertyName) => GetValue(propertyName + "_ST_Scale", Vector2.one);
        public void SetTextureScale(string propertyName, Vector2 scale) => _properties[propertyName + "_ST_Scale"] = scale;
    }
}
