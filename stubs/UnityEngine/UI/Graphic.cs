// Stand-in for Unity's engine (UnityEngine.UI): Graphic, MaskableGraphic, Text and Image as state
// holders (nothing is drawn; sizes come from the sprite or an estimate of the text).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        // Unity's default font size; preferredWidth estimates half of it per character.
        const int k_FontSize = 14;

        string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        /// Width of the longest line, at half the font size per character (no font is loaded).
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * k_FontSize * 0.5f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        Sprite m_Sprite;
        Type m_Type = Type.Simple;
        float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Type type
        {
            get => m_Type;
            set => m_Type = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Math.Clamp(value, 0f, 1f);
        }

        public float preferredWidth => m_Sprite == null ? 0f : m_Sprite.rect.width;

        /// Sizes the rect to the sprite's pixel size.
        public void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }
}
