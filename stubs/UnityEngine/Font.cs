// Stand-in for the engine's UnityEngine.Font: a named placeholder.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
    }
}
