// Stand-in for UnityEngine.BoxCollider2D: no physics; its world-space box, from the transform, the size and the offset.
namespace UnityEngine
{
    public class BoxCollider2D : Behaviour
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);
        [SerializeField] Vector2 m_Offset;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.TransformPoint(new Vector3(m_Offset.x, m_Offset.y, 0f));
                return new Bounds(center, new Vector3(Mathf.Abs(m_Size.x * scale.x), Mathf.Abs(m_Size.y * scale.y), 0f));
            }
        }
    }
}
