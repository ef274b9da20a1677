/*
 * Lets a UI element inside a scroll view work as a tap button without blocking scrolling. A
 * pointer down arms a press, a pointer up fires onButtonPress only if the press is still armed,
 * and leaving the element disarms it. Drag events are passed to the nearest ScrollRect among the
 * parents, so dragging across the button still scrolls. A vertical scroll larger than the boundary
 * since the drag began also disarms the press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// タッチコンポーネント
        /// </summary>
        public class ButtonOnScroll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
        {
            /// <summary>タッチ通知</summary>
            public UnityEvent onButtonPress = new UnityEvent();
            /// <summary>
            /// Armed by OnPointerDown. Cleared by pointer up, by pointer exit or by a large enough
            /// vertical scroll.
            /// </summary>
            bool m_isTouch = false;
            /// <summary>
            /// Normalized scroll position captured at drag start; OnDrag measures movement from it.
            /// </summary>
            Vector2 m_OnPointerNormPos = Vector2.zero;

            /// <summary>
            /// Allowed vertical movement in normalized scroll units. A drag from 0.80 to 0.65 moves
            /// 0.15, which is above 0.1, so the tap is cancelled.
            /// </summary>
            float m_boundaryHeight = 0.1f;

            public float boundaryHeight { set { m_boundaryHeight = value; } }

            public void OnPointerDown(PointerEventData eventData)
            {
                m_isTouch = true;
            }
            public void OnPointerUp(PointerEventData eventData)
            {
                if (m_isTouch) onButtonPress.Invoke();
                m_isTouch = false;
            }
            public void OnPointerExit(PointerEventData eventData)
            {
                m_isTouch = false;
            }



            /// <summary>
            /// 親からスクロールを探す
            /// </summary>
            /// <param name="scroll"></param>
            /// <returns></returns>
            bool findScrollRect(out ScrollRect scroll)
            {
                scroll = GetComponentInParent<ScrollRect>();
                if (scroll != null)
                {
                    return true;
                }
                return false;
            }

            public void OnBeginDrag(PointerEventData eventData)
            {
                ScrollRect scroll;
                // Without a ScrollRect parent, drags do nothing and never cancel the press.
                if(findScrollRect(out scroll))
                {
                    scroll.OnBeginDrag(eventData);
                    m_OnPointerNormPos = scroll.normalizedPosition;
                }
            }
            public void OnDrag(PointerEventData eventData)
            {
                ScrollRect scroll;
                if (findScrollRect(out scroll))
                {
                    scroll.OnDrag(eventData);
                    if (m_boundaryHeight < Mathf.Abs(m_OnPointerNormPos.y - scroll.normalizedPosition.y))
                    {
                        m_isTouch = false;
                    }
                }

            }
            public void OnEndDrag(PointerEventData eventData)
            {
                ScrollRect scroll;
                if (findScrollRect(out scroll))
                {
                    scroll.OnEndDrag(eventData);
                }
            }

            /// <summary>
            /// Writes the same field as the boundaryHeight setter.
            /// </summary>
            public void setBoundary(float boundary)
            {
                m_boundaryHeight = boundary;
            }
        }
    }
}
