// Stand-in for UnityEngine.Sprite and UnityEngine.U2D.SpriteAtlas: a region of a texture, stored, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Vector2 normalizedPivot = new Vector2(0.5f, 0.5f);

        Sprite() { texture = new Texture2D(16, 16); rect = new Rect(0, 0, 16, 16); pixelsPerUnit = 100f; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, normalizedPivot = pivot, pixelsPerUnit = pixelsPerUnit };

        internal Sprite Copy(string name) => new Sprite { name = name, texture = texture, rect = rect, normalizedPivot = normalizedPivot, pixelsPerUnit = pixelsPerUnit };

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner, as Unity gives it (Create takes it normalized).</summary>
        public Vector2 pivot => new Vector2(normalizedPivot.x * rect.width, normalizedPivot.y * rect.height);
        public float pixelsPerUnit { get; private set; }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal readonly List<Sprite> sprites = new List<Sprite>();

        /// <summary>A copy of the first sprite of that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            return sprites.Find(x => x.name == name)?.Copy(name + "(Clone)");
        }
    }
}
