/*
 * Controls an animated insertion marker that shows its left or right side graphic depending on
 * where a pointer position lies relative to Main's local origin. IconEnable moves the
 * LayoutUGUIRuntime to that position and starts a looping animation, and IconDisable stops it and
 * hides the children; both need Start to have found the runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using ToolSystem.Gfx;

namespace Project.SentenceGame
{
    public class InsertIcon : MonoBehaviour
    {
        [SerializeField]
        private UguiInfoComponent main;
        [SerializeField]
        private UguiInfoComponent left;
        [SerializeField]
        private UguiInfoComponent right;

        private RectTransform mainRectTransform;

        private Image image;

        /// <summary>
        /// Caches the Image on first use, whether getting or setting, so this works before Start.
        /// </summary>
        public bool RaycastTarget
        {
            get
            {
                if(image == null)
                {
                    image = GetComponent<Image>();
                }
                return image.raycastTarget;
            }
            set
            {
                if(image == null)
                {
                    image = GetComponent<Image>();
                }
                image.raycastTarget = value;
            }
        }

        private LayoutUGUIRuntime runtime;

        void Start()
        {
            runtime = GetComponentInChildren<LayoutUGUIRuntime>();
            mainRectTransform = GameObject.Find("uGuiCanvas/Main").transform as RectTransform;
        }

        public void SetLeftOrRightView(Vector2 pos)
        {
            // A position at or left of Main's origin shows the right graphic; any other position
            // shows the left one.
            if (mainRectTransform.InverseTransformPoint(pos).x <= 0)
            {
                left.View.enabled = false;
                right.View.enabled = true;
            }
            else
            {
                left.View.enabled = true;
                right.View.enabled = false;
            }
        }

        void Update()
        {

        }

        public void IconEnable(Vector2 pos)
        {
            // Skipped while the runtime is already updating, so repeated calls neither move the
            // marker nor restart its loop over frames 0 to 24.
            if (!runtime.IsUpdate)
            {
                runtime.transform.position = pos;
                (main.View as AbsoluteLayout).StartAnimLoopFrame(0, 24);
                runtime.IsUpdate = true;
                runtime.SetActiveChildren(true);
            }
        }

        public void IconDisable()
        {
            runtime.Layout.Root.StopAllAnim();
            runtime.IsUpdate = false;
            runtime.SetActiveChildren(false);
        }
    }
}
