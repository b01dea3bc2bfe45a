// Stand-in for the engine's UnityEngine.Shader: a named placeholder found by name.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }
}
