/*
 * A content-list cell button. SetRole stores the content record, callback, index and arrow flag,
 * and fills the title and the clear count. Start needs those values already set, and picks the
 * arrow, mode tag and result animations from the record. A press plays the select sound and passes
 * the record and index to the callback.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Common
{
    public class StudyHome_S_CellButtonController : PrefabObjectBase
    {
        [SerializeField] private LayoutUGUIButton m_button;
        [SerializeField] private Text buttonLabel;
        [SerializeField] private UguiInfoComponent isArrow;
        bool isViewArrow;
        [SerializeField] private UguiInfoComponent isArrowAnim;
        [SerializeField] private UguiInfoComponent isTblMode;
        [SerializeField] private LayoutUGUINumber contentNo;
        [SerializeField] private Text tblItem;
        [SerializeField] private UguiInfoComponent tblJudge;
        [SerializeField] private UguiInfoComponent tblJudgeImage;
        WebApiManager.OrganizationLessonListResponse.ContentList data;
        UnityAction<WebApiManager.OrganizationLessonListResponse.ContentList, int> buttonEvent;
        int isCount = 0;

        void Start()
        {
            m_button.onClick.AddListener(Button_OnClick);
            // contentNo may be left unassigned, in which case no number is set.
            if (contentNo != null)
            {
                contentNo.SetNumber(data.contentNo);
            }

            if (isViewArrow == true)
            {
                isArrow.View.StartAnimGoStop("00");
                // The arrow view is taken as an AbsoluteLayout so that each of its child views can
                // loop frames 0 to 20.
                AbsoluteLayout arrowLayout = isArrow.View as AbsoluteLayout;
                for (int i = 0; i < arrowLayout.viewCount; i++)
                {
                    arrowLayout[i].StartAnimLoopFrame(0, 20);
                }
            }
            else
            {
                isArrow.View.StartAnimGoStop("non");
            }

            string strTblMode = "non";
            // The tag is chosen by lpt first: 1, 2 and 3 give 00, 01 and 02. For lpt 0 with
            // contentCase 403, mode 1 gives 04 and mode 3 gives 05. For lpt 0 with any other case,
            // modes 1, 2 and 3 give 03, 04 and 05. Any unlisted value keeps non; for example, lpt
            // 0, contentCase 403 and mode 2 gives non.
            switch (data.lpt)
            {
                case 0:
                    {
                        if (data.contentCase == 403)
                        {
                            switch(data.mode)
                            {
                                case 0: break;
                                case 1: strTblMode = "04"; break;
                                case 3: strTblMode = "05"; break;
                            }
                            // This break leaves the outer case, so the general mode mapping below
                            // is skipped for contentCase 403.
                            break;
                        }

                        //単語学習
                        switch (data.mode)
                        {
                            case 0: break;
                            case 1: strTblMode = "03"; break;
                            case 2: strTblMode = "04"; break;
                            case 3: strTblMode = "05"; break;
                        }
                        break;
                    }
                //インプット
                case 1: strTblMode = "00"; break;
                //アウトプット
                case 2: strTblMode = "01"; break;
                //特化
                case 3: strTblMode = "02"; break;
            }


            isTblMode.View.StartAnimGoStop(strTblMode);

            // For contentCase 619, the title is also written into shared PlayData state.
            if (data.contentCase == 619)
            {
                PlayData.Instance.StudyEnd.middleItemName = data.title;
            }

            Debug.Log("区分:" + data.contentCase +
                ", タイトル: " + data.title +
                ", LPT: " + data.lpt +
                ", クリア: " + data.status);

            // Status 1, 2 and 3 map to 03, 02 and 01, in reverse order. Status 0 and any other
            // value keep 00.
            string inStr = "00";
            switch (data.status) {

                case 1:
                    inStr = "03";
                    break;

                case 2:
                    inStr = "02";
                    break;
                
                case 3:
                    inStr = "01";
                    break;

                case 0:
                    break;

            }


            tblJudgeImage.View.StartAnimGoStop(inStr);
        }

        public void SetRole(WebApiManager.OrganizationLessonListResponse.ContentList inData, UnityAction<WebApiManager.OrganizationLessonListResponse.ContentList, int> inButtonEvent, bool inArrow, int inCnt)
        {
            isCount = inCnt;
            data = inData;
            buttonEvent = inButtonEvent;
            buttonLabel.text = data.title;
            tblItem.text = "";
            tblItem.text = data.clearCnt.ToString() + "/" + data.maxCnt.ToString();
            isViewArrow = inArrow;
        }

        public void Button_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            buttonEvent(data, isCount);
        }
    }
}
