// Stand-in for LeanTween's alpha and colour tweens on a RectTransform (global namespace): they
// change the UI graphics of it and its children, as LeanTween's canvas tweens do.
using UnityEngine;
using UnityEngine.UI;

public static partial class LeanTween
{
    public static LTDescr alpha(RectTransform rectTrans, float to, float time) => GraphicAlpha<Graphic>(rectTrans, to, time);

    public static LTDescr textAlpha(RectTransform rectTrans, float to, float time) => GraphicAlpha<Text>(rectTrans, to, time);

    static LTDescr GraphicAlpha<T>(RectTransform rectTrans, float to, float time) where T : Graphic
    {
        var own = rectTrans.GetComponent<T>();
        return Push(rectTrans.gameObject, time, V(to), () => V(own != null ? own.color.a : 1f),
            v =>
            {
                foreach (var g in rectTrans.GetComponentsInChildren<T>(true))
                {
                    var c = g.color;
                    c.a = v.x;
                    g.color = c;
                }
            });
    }

    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        var own = rectTrans.GetComponent<Graphic>();
        return Push(rectTrans.gameObject, time, V(to), () => V(own != null ? own.color : Color.white),
            v => { foreach (var g in rectTrans.GetComponentsInChildren<Graphic>(true)) g.color = C(v); });
    }
}
