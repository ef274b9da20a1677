// Stand-in for Canvas, CanvasRenderer, CanvasGroup, RectTransformUtility (UnityEngine) and CanvasScaler, GraphicRaycaster, Mask, RectMask2D, Shadow, Outline (UnityEngine.UI).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;

        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }

        /// <summary>Nothing is drawn, so updating the canvases means the layout pass: every size fitter is fitted, innermost first.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (var f in FindObjectsOfType<UI.ContentSizeFitter>().Reverse())
                if (f.enabled) f.FitBoth();
        }
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    /// <summary>
    /// Nothing is rendered and the camera changes nothing: as the scene's root stands where a screen-sized canvas
    /// would, centred on the world's origin, a screen point (pixels from the bottom left) is the world x, y plus half the screen.
    /// </summary>
    public static class RectTransformUtility
    {
        static Vector2 Half => new Vector2(Screen.width / 2f, Screen.height / 2f);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y) + Half;

        /// <summary>The point on the rect's plane (its z) under the screen point.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector2 p = screenPoint - Half;
            worldPoint = new Vector3(p.x, p.y, rect.position.z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }

    /// <summary>Hits the graphics below it whose rect holds the point: raycast targets, not under a group that lets rays through.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        internal void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.IsActive() || !g.raycastTarget || !BlocksRaycasts(g.transform)) continue;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(g.rectTransform, eventData.position, null, out Vector2 local);
                if (g.rectTransform.rect.Contains(local))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, depth = i });
            }
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(c => c.enabled && !c.blocksRaycasts)) return false;
            return true;
        }
    }

    public class Mask : UIBehaviour
    {
        [SerializeField] bool m_ShowMaskGraphic = true;
        public bool showMaskGraphic { get => m_ShowMaskGraphic; set => m_ShowMaskGraphic = value; }
    }

    public class RectMask2D : UIBehaviour
    {
        [SerializeField] Vector4 m_Padding;
        public Vector4 padding { get => m_Padding; set => m_Padding = value; }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }
    }

    public class Outline : Shadow { }
}
