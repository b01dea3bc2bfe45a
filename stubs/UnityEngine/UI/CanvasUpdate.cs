// Stand-in for the engine's UnityEngine.UI.CanvasUpdate: the canvas rebuild stages, named only as a
// parameter type by the project's TextMeshPro interfaces.
namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }
}
