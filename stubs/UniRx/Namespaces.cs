// Stand-in for UniRx namespaces the game imports but takes nothing from.
namespace UniRx.Operators { }
namespace UniRx.Async { }
