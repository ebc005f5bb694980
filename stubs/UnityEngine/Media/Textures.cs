// Stand-in for Unity's engine (Texture, Texture2D, Sprite): blank images of a given size. The
// parameterless constructors make the blank placeholders that Resources.Load and WWW.texture give
// (100 x 100 pixels, a 1 x 1 unit sprite at Unity's 100 pixels per unit).
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        const int k_BlankSize = 100;

        public Texture2D() : this(k_BlankSize, k_BlankSize)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// Every pixel of a blank texture is opaque white.
        public Color GetPixel(int x, int y) => Color.white;
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;          // in pixels from the rect's corner
        float m_PixelsPerUnit = 100f;

        /// A blank sprite covering a blank texture, pivot at the centre.
        public Sprite()
        {
            m_Texture = new Texture2D();
            m_Rect = new Rect(0f, 0f, m_Texture.width, m_Texture.height);
            m_Pivot = new Vector2(m_Rect.width * 0.5f, m_Rect.height * 0.5f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// pivot is normalized (0..1) within rect, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_PixelsPerUnit = pixelsPerUnit;
            return s;
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector4 border => Vector4.zero;

        /// Local bounds in world units, centred relative to the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
