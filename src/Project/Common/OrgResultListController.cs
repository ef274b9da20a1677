/*
 * Fills one row of a result list. SetRole stores the content case, the count, the error count and
 * the phonics festival flag, and writes the error count text at once. Start, which must run after
 * SetRole, puts the count into the number display and sets both number type views to their "01"
 * animation. It then shows the error count view and the phonics festival badge from the stored
 * values.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using ToolSystem.Gfx;
using ToolSystem.Gfx.Param;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using static Project.Common.WebApiManager;
using UI = UnityEngine.UI;


namespace Project.Common
{
    public class OrgResultListController : PrefabObjectBase
    {

        [SerializeField] private UguiInfoComponent numberType = null;
        [SerializeField] private UguiInfoComponent numberType1 = null;
        [SerializeField] private UguiInfoComponent numberType2 = null;
        [SerializeField] private LayoutUGUINumber scoreNumber = null;
        [SerializeField] private UguiInfoComponent phonicsOk = null;
        [SerializeField] private UguiInfoComponent errorCountInfo = null;
        [SerializeField] private Text errorCountText = null;

        OrganizationLessonListResponse.ContentCase isCase = OrganizationLessonListResponse.ContentCase.LESSON;
        OrgPlayError isOrgPlayError = null;
        int isCnt = 0;
        int isErrorCont = 0;
        bool isPhonicsFestivalOK = false;

        void Start()
        {
            scoreNumber.SetNumber(isCnt);
            numberType1.View.StartAnimGoStop("01");
            numberType2.View.StartAnimGoStop("01");
            scoreNumber.SetNumber(isCnt);

            // The error count view is shown only for a nonzero count, so a row with no errors
            // hides it.
            if (isErrorCont == 0)
            {
                errorCountInfo.View.enabled = false;
            }
            else
            {
                errorCountInfo.View.enabled = true;
            }
            phonicsOk.View.enabled = isPhonicsFestivalOK;
        }

        public void SetRole(OrganizationLessonListResponse.ContentCase inCase, int inCnt, int errorCont = 0, bool PhonicsFestival = false)
        {
            isCnt = inCnt;
            isCase = inCase;
            isErrorCont = errorCont;
            errorCountText.text = errorCont.ToString();
            // The festival flag is kept only for the phonics festival case. For any other case it
            // stays false, so Start hides the badge even when true is passed.
            if (isCase == OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL)
            {
                isPhonicsFestivalOK = PhonicsFestival;
            }
        }

    }
}
