// Stand-in for UnityEngine.Camera, CameraClearFlags, Material, Font and LineRenderer: their settings are stored, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's CameraClearFlags also has Depth and Nothing, and Color with the same value as
    /// SolidColor; this stub has only these two.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
    }

    public class Material : Object
    {
        Material() { }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Font : Object
    {
        Font() { }
    }

    public class LineRenderer : Behaviour
    {
        [SerializeField] Material m_Material;
        readonly List<Vector3> positions = new List<Vector3>();

        public Material material { get => m_Material; set => m_Material = value; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public int sortingOrder { get; set; }

        public int positionCount
        {
            get => positions.Count;
            set { while (positions.Count < value) positions.Add(default); if (positions.Count > value) positions.RemoveRange(value, positions.Count - value); }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }
}
