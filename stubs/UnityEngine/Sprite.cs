// Stand-in for the engine's UnityEngine.Sprite: a named placeholder keeping its texture, rect and pivot.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>
        /// pixelsPerUnit is ignored here, while Unity keeps it as the sprite's pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };

        internal static Sprite Placeholder(string name) =>
            new Sprite { name = name, texture = new Texture2D(100, 100) { name = name }, rect = new Rect(0f, 0f, 100f, 100f), pivot = new Vector2(50f, 50f) };
    }
}
