// Stand-in for LeanTween's alpha and colour tweens (global namespace). On a RectTransform they
// change the UI graphics of it and its children, as LeanTween's canvas tweens do; on a GameObject,
// the colour of its and its children's sprite renderers or materials.
using System;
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

    public static LTDescr alpha(GameObject gameObject, float to, float time) =>
        Push(gameObject, time, V(to), () => V(RendererColor(gameObject).a),
            v => SetRendererColor(gameObject, c => new Color(c.r, c.g, c.b, v.x)));

    public static LTDescr color(GameObject gameObject, Color to, float time) =>
        Push(gameObject, time, V(to), () => V(RendererColor(gameObject)), v => SetRendererColor(gameObject, c => C(v)));

    static Color RendererColor(GameObject gameObject)
    {
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        if (sprite != null) return sprite.color;
        var renderer = gameObject.GetComponent<Renderer>();
        return renderer != null && renderer.material != null ? renderer.material.color : Color.white;
    }

    static void SetRendererColor(GameObject gameObject, Func<Color, Color> change)
    {
        foreach (var sprite in gameObject.GetComponentsInChildren<SpriteRenderer>(true)) sprite.color = change(sprite.color);
        foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            if (!(renderer is SpriteRenderer) && renderer.material != null) renderer.material.color = change(renderer.material.color);
    }
}
