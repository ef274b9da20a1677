/*
 * A unit-list cell button. SetRole stores the unit record, callback, child flag and index, and
 * sets the title and bookmark. Start, which needs those values already stored, wires the click and
 * picks the icon animation. A press plays the select sound and passes the record and its index to
 * the callback.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Common
{
    public class StudyHome_L_CellButtonController : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton m_button;
        [SerializeField] private Text buttonLabel;
        [SerializeField] private UguiInfoComponent iconData;

        [SerializeField] private UguiInfoComponent complete;
        [SerializeField] private UguiInfoComponent bookMark;


        bool isChildFlg;
        int isCount;
        WebApiManager.OrganizationUnitListResponse.UnitList data;
        UnityAction<WebApiManager.OrganizationUnitListResponse.UnitList, int> buttonEvent;


        void Start()
        {
            m_button.onClick.AddListener(Button_OnClick);
            complete.View.enabled = false;
            string inStr = "non";
            if (isChildFlg == true)
            {
                // Child cells cycle through 20 icon animation names by position: the index modulo
                // 20 as two digits. For example, inCnt 23 gives "03". Non-child cells use "non".
                inStr = (isCount % 20).ToString("00");
            }
            iconData.View.StartAnimGoStop(inStr);
        }

        //単元用
        public void SetRole(WebApiManager.OrganizationUnitListResponse.UnitList inData, UnityAction<WebApiManager.OrganizationUnitListResponse.UnitList, int> inButtonEvent, bool inChildFlg, int inCnt,bool inBookMarkFlg = false)
        {
            data = inData;
            buttonEvent = inButtonEvent;
            buttonLabel.text = data.unitTitle;
            isChildFlg = inChildFlg;
            isCount = inCnt;
            if (inBookMarkFlg == true)
            {
                // The bookmark view is enabled and looped over frames 0 to 24 only when flagged;
                // otherwise it is disabled so no bookmark shows.
                bookMark.View.enabled = true;
                bookMark.View.StartAnimLoopFrame(0, 24);
            }
			else
			{
                bookMark.View.enabled = false;
            }
        }


        public void Button_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            buttonEvent(data, isCount);
        }


    }
}
