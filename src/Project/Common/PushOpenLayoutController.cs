/*
 * Shows a tab panel and a dimming overlay for as long as a button is held, by polling the button
 * every frame. Update compares the held state with the last seen state. Only when they differ does
 * it play the open or closed animation and toggle blackFilter. SetView shows or hides the button
 * itself, and hiding also forces the tab closed. SetRole sets the tab caption.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Common
{
    public class PushOpenLayoutController : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton m_button;
        [SerializeField] private UguiInfoComponent butonData;
        [SerializeField] private Text tabLabel;
        [SerializeField] private UguiInfoComponent tabData;
        [SerializeField] private GameObject blackFilter;

        void Start()
        {
            tabData.View.StartAnimGoStop("non");
            blackFilter.SetActive(false);
        }

        bool isView = true; //表示するか否か
        bool tabView = false; //タブが開いているか否か
        void Update()
        {
            // isView gates polling. SetView(false) resets tabView to false, so a button still held
            // reopens the tab only after SetView(true) lets this comparison run again.
            if (isView == true && tabView != m_button.IsPress)
            {
                tabView = m_button.IsPress;
                if (tabView == true)
                {
                    tabData.View.StartAnimGoStop("00");
                    blackFilter.SetActive(true);
                }
                else
                {
                    tabData.View.StartAnimGoStop("non");
                    blackFilter.SetActive(false);
                }
            }
        }
        public void SetView(bool view)
        {
            Debug.Log("SetView:" + view.ToString());
            isView = view;
            if (view == true)
            {
                butonData.View.StartAnimGoStop("00");
            }
            else
            {
                tabView = false;
                butonData.View.StartAnimGoStop("non");
                tabData.View.StartAnimGoStop("non");
                blackFilter.SetActive(false);
            }
        }
        public void SetRole(string intext)
        {
            tabLabel.text = intext;
        }

    }
}
