using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ToolSystem.Gfx
{
    /// <summary>
    /// A touchable layout view. onClick fires on a tap only while valid; SetValid turns touches on
    /// or off and, when asked, shows it by tinting the view m_invalidColor until valid again.
    /// </summary>
    public class LayoutUGUIButtonBase : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        bool m_isValid = true;

        [SerializeField]
        Color m_invalidColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        Color? m_validColor;

        public UnityEvent onClick = new UnityEvent();
        public UnityEvent onExit = new UnityEvent();

        public bool IsValidTouch { get { return m_isValid; } }

        /// <summary>True while a touch that began on the button is held on it.</summary>
        public bool IsPress { get; private set; }

        public virtual void SetValid(bool isValid, bool isChangeView = true)
        {
            m_isValid = isValid;
            if (!isValid) IsPress = false;
            var info = GetComponent<UguiInfoComponent>();
            if (!isChangeView || info == null) return;
            if (!isValid && m_validColor == null) m_validColor = info.View.Col;
            if (isValid && m_validColor != null) info.View.Col = m_validColor.Value;
            if (isValid) m_validColor = null;
            else info.View.Col = m_invalidColor;
        }

        /// <summary>Drops a touch in progress.</summary>
        public void Reset()
        {
            IsPress = false;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (m_isValid) onClick.Invoke();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            IsPress = m_isValid;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            IsPress = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            IsPress = false;
            onExit.Invoke();
        }
    }

    public class LayoutUGUIButton : LayoutUGUIButtonBase
    {
    }

    /// <summary>A layout button that switches the Toggle on its object; onValueChanged is that Toggle's.</summary>
    public class LayoutUGUIToggle : LayoutUGUIButtonBase
    {
        public Toggle Toggle
        {
            get { return GetComponent<Toggle>(); }
        }

        public Toggle.ToggleEvent onValueChanged
        {
            get { return Toggle.onValueChanged; }
        }

        public override void SetValid(bool isValid, bool isChangeView = true)
        {
            base.SetValid(isValid, isChangeView);
            Toggle.interactable = isValid;
        }
    }

    /// <summary>A graphic that draws nothing and only takes touches.</summary>
    public class LayoutUGUIHitOnly : Graphic
    {
    }
}
