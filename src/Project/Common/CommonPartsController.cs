/*
 * Drives small reusable UI parts whose behavior depends on the serialized m_iconType. In Start, a
 * newIcon part loops its effect frames and a gotoTop part wires up its button. In Update, a
 * gotoTop part shows or hides that button based on the scroll view from SetScrollRect and the
 * count from SetContentCount, and a timeLimit part destroys its own GameObject once its layout
 * animation stops. SetPos and SetLockPos move the part onto another RectTransform through screen
 * coordinates, using the camera named "Main Camera". For timeLimit, SetTimeLimit must start the
 * animation before the first Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine.Networking;

namespace Project.Common
{
    /// <summary>
    /// NEW„Ç¢„Ç§„Ç≥„É≥„É°„Ç§„É≥ 
    /// TOP„Å∏Êàª„Çã
    /// ËêΩ‰∏ãÈ¢®„Ç¢„Ç§„Ç≥„É≥
    /// „É≠„ÉÉ„ÇØ„Ç¢„Ç§„Ç≥„É≥
    /// </summary>
    public class CommonPartsController : PrefabObjectBase
    {
        /// <summary>
        /// Only newIcon, gotoTop and timeLimit are handled in Start or Update; unconfirmedIcon and
        /// locked get no handling here.
        /// </summary>
        [SerializeField]
        public PartsType m_iconType;

        private UguiInfoComponent m_gotoTopButton;
        private ScrollRectEx m_targetRect;
        /// <summary>
        /// Records whether the button was last animated in, so each show or hide animation starts
        /// once per change rather than every frame.
        /// </summary>
        private bool isGotoTop = false;
        private int m_contentCount;

        void Start()
        {
            switch (m_iconType)
            {
                //NEW
                case PartsType.newIcon:
                    // These child paths must exist under this object; otherwise Find returns null
                    // and the GetComponent call throws.
                    UguiInfoComponent m_newEffect = transform.Find("tbl_new (AbsoluteLayout)/oth_new_eff (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    m_newEffect.View.StartAnimGoStop("00");
                    AbsoluteLayout root = m_newEffect.View as AbsoluteLayout;
                    for (int i = 0; i < root.viewCount; i++)
                    {
                        // Each child view of the effect layout loops frames 0 to 59.
                        root[i].StartAnimLoopFrame(0, 59);
                    }
                    break;   
                //TOP„Å∏Êàª„Çã
                case PartsType.gotoTop:
                    m_gotoTopButton = transform.Find("tbl_top (AbsoluteLayout)/oth_top (AbsoluteLayout)/bt_top (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
                    m_gotoTopButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(GotoTopButton_OnClick);
                    // The button starts in st_wait, and Update animates it in or out afterwards.
                    m_gotoTopButton.View.StartAnimGoStop("st_wait");
                    break;
            }
        }

        void Update()
        {
            // TOP„Å∏Êàª„ÇãÁî®
            if (m_iconType == PartsType.gotoTop && m_gotoTopButton != null && m_targetRect != null)
            {
                // The button is wanted only while the scrollbar is active and more than five
                // entries were reported. For example, a count of 5 keeps it hidden even when the
                // view scrolls.
                if (m_targetRect.verticalScrollbar.IsActive() && m_contentCount > 5)
                {
                    // Normalized position 1 is the top. Once the view is scrolled more than 5
                    // percent away from the top, the button animates in; back within that band, it
                    // animates out.
                    if (m_targetRect.verticalNormalizedPosition < 0.95f)
                    {
                        if (!isGotoTop)
                        {
                            isGotoTop = true;
                            GotoTopButtonAnimation(true);
                        }
                    }
                    else
                    {
                        if (isGotoTop)
                        {
                            isGotoTop = false;
                            GotoTopButtonAnimation(false);
                        }
                    }
                }
                else
                {
                    if (isGotoTop)
                    {
                        isGotoTop = false;
                        GotoTopButtonAnimation(false);
                    }
                }
            }

            // ‰∏çË¶Å„Å™„Ç≥„É≥„Éù„Éº„Éç„É≥„ÉàÂâäÈô§
            if (m_iconType == PartsType.timeLimit)
            {
                // Update destroys the object whenever its layout root is not playing, so the part
                // lives only while the animation started by SetTimeLimit plays.
                if (!(gameObject.GetComponent<LayoutUGUIRuntime>().Layout.Root.IsPlayingAll()))
                {
                    Destroy(this.gameObject);
                }
            }
        }    

        // Ë¶™„Ç™„Éñ„Ç∏„Çß„ÇØ„ÉàË®≠ÂÆö
        public void SetPos(GameObject rectObj)
        {
            RectTransform rectTransformParent = rectObj.GetComponent<RectTransform>();

            // Anchors and pivot are copied from the target before the part is positioned.
            GetComponent<RectTransform>().anchorMin = rectTransformParent.anchorMin;
            GetComponent<RectTransform>().anchorMax = rectTransformParent.anchorMax;
            GetComponent<RectTransform>().pivot = rectTransformParent.pivot;

            Camera mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

            // RectTransform„ÅÆ‰ΩçÁΩÆ → „Çπ„ÇØ„É™„Éº„É≥Â∫ßÊ®ô
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, rectTransformParent.position);

            // „Çπ„ÇØ„É™„Éº„É≥Â∫ßÊ®ô ‚Üí „ÉØ„Éº„É´„ÉâÂ∫ßÊ®ô
            Vector3 worldPos = Vector3.zero;
            // The target's world position is converted to a screen point and then back to a world
            // point on the target's rectangle plane, and that point becomes this part's position.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransformParent, screenPos, mainCamera, out worldPos);

            GetComponent<RectTransform>().position = worldPos;
        }

        // Settings_Locked_setÁî®
        public void SetLockPos(GameObject rectObj)
        {
            // Unlike SetPos, this reparents the part under rectObj and moves it to the last
            // sibling so it draws over the target's other children. It keeps its own anchors and
            // pivot.
            this.gameObject.SetParent(rectObj, false);
            this.gameObject.transform.SetAsLastSibling();

            RectTransform rectTransformParent = rectObj.GetComponent<RectTransform>();

            Camera mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

            // RectTransform„ÅÆ‰ΩçÁΩÆ ‚Üí „Çπ„ÇØ„É™„Éº„É≥Â∫ßÊ®ô
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, rectTransformParent.position);

            // „Çπ„ÇØ„É™„Éº„É≥Â∫ßÊ®ô ‚Üí „ÉØ„Éº„É´„ÉâÂ∫ßÊ®ô
            Vector3 worldPos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransformParent, screenPos, mainCamera, out worldPos);

            GetComponent<RectTransform>().position = worldPos;
        }

        // ScrollRect‰ΩøÁî®ÊôÇ
        public void SetScrollRect(GameObject rectObj, ScrollRectEx rectEx)
        {
            m_targetRect = rectEx;
            // Update reads this scrollbar's active state when deciding on the button; registering
            // the scroll view hides the scrollbar here.
            m_targetRect.verticalScrollbar.gameObject.SetActive(false);
            SetPos(rectObj);
        }

        // TOP„Å∏Êàª„Çã„Éú„Çø„É≥„Ç¢„Éã„É°„Éº„Ç∑„Éß„É≥Âá¶ÁêÜ
        private void GotoTopButtonAnimation(bool inIn)
        {
            if (inIn)
            {
                m_gotoTopButton.View.StartAnimGoStop("st_wait", "st_stop");
            }
            else
            {
                m_gotoTopButton.View.StartAnimGoStop("go_out", "st_out");
            }
        }

        public void GotoTopButton_OnClick()
        {
            // Without a registered scroll view the click does nothing, not even the sound.
            if (m_targetRect != null)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
                // Jumps straight to the top. Update then animates the button out, because the
                // position is no longer below 0.95.
                m_targetRect.verticalNormalizedPosition = 1.0f;
            }
        }

        public void SetContentCount(int num)
        {
            // Read only by the more-than-five check in Update.
            m_contentCount = num;
        }
        
        // Âà∂ÈôêÊôÇÈñìË°®Á§∫
        public void SetTimeLimit(GameObject rectObj, int time)
        {
            SetPos(rectObj);

            // The time is written into the num_l child before the entry animation starts.
            transform.Find("num_l (AbsoluteLayout)").GetComponent<LayoutUGUINumber>().SetNumber(time);

            // Plays go_in_k01 to st_stop_k01 on the whole layout; Update destroys the part once
            // this stops playing.
            GetComponent<LayoutUGUIRuntime>().Layout.Root.StartAllAnimGoStop("go_in_k01", "st_stop_k01");
        }

        public enum PartsType
        {
            newIcon,            // New„Ç¢„Ç§„Ç≥„É≥
            unconfirmedIcon,    // Êú™Á¢∫Ë™ç„Ç¢„Ç§„Ç≥„É≥
            gotoTop,            // TOP„Å∏Êàª„Çã
            locked,             // Ê±∫Ê∏à„Å™„Å©„ÅÆÈ†òÂüü„ÅÆ„É≠„ÉÉ„ÇØÁî®
            timeLimit,          // Ë≥™ÂïèÂõûÁ≠î„ÅÆÂà∂ÈôêÊôÇÈñì
        }
    }
}
