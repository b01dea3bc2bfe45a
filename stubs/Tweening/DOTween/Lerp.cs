// Stand-in helper for the DOTween stand-in: the blend and sum of each value type a tween moves.
using UnityEngine;

namespace Stubs.Tweening
{
    internal static class Lerp
    {
        public static float Float(float a, float b, float t) => a + (b - a) * t;
        public static float AddFloat(float a, float b) => a + b;
        public static Vector2 Vector2(Vector2 a, Vector2 b, float t) => a + (b - a) * t;
        public static Vector2 AddVector2(Vector2 a, Vector2 b) => a + b;
        public static Vector3 Vector3(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 AddVector3(Vector3 a, Vector3 b) => a + b;
        public static Color Color(Color a, Color b, float t) => a + (b - a) * t;
        public static Color AddColor(Color a, Color b) => a + b;
        public static Quaternion Rotation(Quaternion a, Quaternion b, float t) => Quaternion.Slerp(a, b, t);
        public static Quaternion AddRotation(Quaternion a, Quaternion b) => a * b;
    }
}
