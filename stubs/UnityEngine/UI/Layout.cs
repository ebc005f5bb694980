// Stand-in for Unity's engine (UnityEngine.UI): ScrollRect, Mask, layout groups, LayoutElement and
// CanvasScaler as holders of their settings (no layout pass runs).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        /// The scrolled child (null until set, as the scene would).
        public RectTransform content { get; set; }
    }

    public class Mask : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset m_Padding = new RectOffset();

        public RectOffset padding => m_Padding ??= new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
        public int constraintCount { get; set; } = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float referencePixelsPerUnit { get; set; } = 100f;
    }
}
