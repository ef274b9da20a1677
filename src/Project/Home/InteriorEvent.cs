/*
 * Forwards the pointer click, drag and end-drag events this UI object receives to three callbacks
 * supplied through SetEvent. Each handler invokes its callback directly, so SetEvent must run
 * before any event arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace Project.Home
{
    public class InteriorEvent : UnityEngine.MonoBehaviour,IPointerClickHandler, IDragHandler, IEndDragHandler
    {
        private UnityAction<PointerEventData> onPointerClick;
        private UnityAction<PointerEventData> onDrag;
        private UnityAction<PointerEventData> onEndDrag;

        /// <summary>
        /// Each call replaces all three callbacks together.
        /// </summary>
        public void SetEvent(UnityAction<PointerEventData> inPointerClick, UnityAction<PointerEventData> inDrag, UnityAction<PointerEventData> inEndDrag)
        {
            onPointerClick = inPointerClick;
            onDrag = inDrag;
            onEndDrag = inEndDrag;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onPointerClick(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            onDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag(eventData);
        }
    }
}
