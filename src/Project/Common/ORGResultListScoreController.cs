/*
 * Shows a score number in a result row: SetRole stores the count and Start writes it into the
 * number display, so SetRole must run before Start for the count to appear.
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
    public class ORGResultListScoreController : PrefabObjectBase
    {

        [SerializeField] private LayoutUGUINumber scoreNumber = null;
        public int isNumber = 0;





        void Start()
        {
            scoreNumber.SetNumber(isNumber);

        }


        public void SetRole(int inCnt)
        {
            isNumber = inCnt;
        }

    }
}
