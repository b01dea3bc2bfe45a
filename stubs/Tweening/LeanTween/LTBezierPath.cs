// Stand-in for LeanTween's paths (global namespace): LTBezierPath, cubic Bezier segments given as
// LeanTween orders them (start, end control, start control, end), and the Catmull-Rom spline that
// moveSpline follows (the first and last points only steer; the path runs through the rest).
using System;
using UnityEngine;

public class LTBezierPath
{
    readonly Vector3[] pts;

    public LTBezierPath(Vector3[] pts) { this.pts = pts; }

    // The point at a fraction of the whole path, each segment taking an equal share.
    public Vector3 point(float ratio)
    {
        int segments = Math.Max(1, pts.Length / 4);
        float p = Mathf.Clamp01(ratio) * segments;
        int i = Math.Min((int)p, segments - 1);
        float t = p - i, u = 1f - t;
        Vector3 a = pts[i * 4], endControl = pts[i * 4 + 1], startControl = pts[i * 4 + 2], d = pts[i * 4 + 3];
        return a * (u * u * u) + startControl * (3f * u * u * t) + endControl * (3f * u * t * t) + d * (t * t * t);
    }
}

internal static class LTSpline
{
    public static Vector3 Point(Vector3[] pts, float ratio)
    {
        if (pts.Length < 4)
        {
            int last = pts.Length - 1;
            if (last <= 0) return pts[0];
            float q = Mathf.Clamp01(ratio) * last;
            int k = Math.Min((int)q, last - 1);
            return pts[k] + (pts[k + 1] - pts[k]) * (q - k);
        }
        int segments = pts.Length - 3;
        float p = Mathf.Clamp01(ratio) * segments;
        int i = Math.Min((int)p, segments - 1);
        float t = p - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t));
    }
}
