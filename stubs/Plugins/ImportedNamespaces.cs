// Stand-in for outside namespaces the game only imports (a `using` line; no type from them is
// used): LitJson, SimpleJSON, MiniJSON, DotNetZip's Ionic.Zip/Ionic.Zlib, CodeStage anti-cheat,
// TouchScript, Tacticsoft, MasterMemory, UniLinq, SmartLocalization, and engine add-on
// namespaces. A namespace reaches another assembly only through a type in it, hence one empty
// internal marker each.
namespace LitJson { internal static class ImportMarker { } }
namespace SimpleJSON { internal static class ImportMarker { } }
namespace MiniJSON { internal static class ImportMarker { } }
namespace Ionic.Zip { internal static class ImportMarker { } }
namespace Ionic.Zlib { internal static class ImportMarker { } }
namespace CodeStage { internal static class ImportMarker { } }
namespace TouchScript.Gestures { internal static class ImportMarker { } }
namespace Tacticsoft { internal static class ImportMarker { } }
namespace MasterMemory { internal static class ImportMarker { } }
namespace UniLinq { internal static class ImportMarker { } }
namespace SmartLocalization { internal static class ImportMarker { } }
namespace UnityEngine.Rpc { internal static class ImportMarker { } }
namespace UnityEngine.Assertions { internal static class ImportMarker { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class ImportMarker { } }
namespace UnityEngine.UI.ProceduralImage { internal static class ImportMarker { } }
namespace UnityEngine.UI.Extensions { internal static class ImportMarker { } }
