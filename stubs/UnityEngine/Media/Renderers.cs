// Stand-in for Unity's engine (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, Material,
// Shader, TextMesh, ParticleSystem): nothing is drawn; they hold what the code sets.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// The renderer's own material (made on first use, as Unity instantiates it).
        public Material material
        {
            get => m_Material ??= new Material { name = "Default-Material (Instance)" };
            set => m_Material = value;
        }

        /// <summary>
        /// The bounds here are zero-sized and sit at the transform's position. Unity's bounds come
        /// from the mesh that the renderer draws.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// The sprite's bounds placed at the transform and scaled by it.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                // Rotation moves the centre but never widens the box. In Unity, the bounds enclose
                // the rotated sprite.
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z))));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        Color m_StartColor = Color.white, m_EndColor = Color.white;

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }

        public void SetVertexCount(int count) => Array.Resize(ref m_Positions, Math.Max(0, count));

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < m_Positions.Length && i < positions.Length; i++) m_Positions[i] = positions[i];
        }
    }

    public class TextMesh : Component
    {
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;

        /// <summary>
        /// Here isPlaying stays true until Stop is called, and no particles are emitted. In Unity,
        /// a non-looping system stops playing on its own once its duration and its particles have
        /// run out.
        /// </summary>
        public bool isPlaying => m_Playing;
        public float startLifetime { get; set; } = 5f;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.m_Playing = true;
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            m_Playing = false;
            if (withChildren) foreach (ParticleSystem child in ChildSystems()) child.m_Playing = false;
        }

        ParticleSystem[] ChildSystems() => gameObject.GetComponentsInChildren<ParticleSystem>(true);
    }
}
