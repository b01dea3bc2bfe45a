// Stand-in for UniRx namespaces the game imports but takes nothing from (a namespace reaches
// other assemblies only through a type in it).
namespace UniRx.Operators
{
    internal static class OperatorsNamespace { }
}

namespace UniRx.Async
{
    internal static class AsyncNamespace { }
}
