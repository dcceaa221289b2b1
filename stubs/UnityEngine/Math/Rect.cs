// Stand-in for Unity's UnityEngine.Rect: a position and a size (Sprite.rect, Texture2D.ReadPixels, Sprite.Create).
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;
        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size => new Vector2(width, height);
    }
}
