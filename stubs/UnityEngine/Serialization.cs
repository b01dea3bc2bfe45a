// Stand-in for the engine's UnityEngine.Serialization namespace, which the game imports but takes
// nothing from (a namespace reaches other assemblies only through a type in it).
namespace UnityEngine.Serialization
{
    internal static class SerializationNamespace { }
}
