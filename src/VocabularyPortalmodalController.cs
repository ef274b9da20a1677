/*
 * Popup shown before the lightning vocabulary game. It shows the question count; OK starts the
 * lesson on the server and then loads the game, while cancel returns to the study home. Both paths
 * share isPush, so only the first action takes effect.
 */
using System.Collections;
using UnityEngine;
using Project.Common;
using static Project.Common.SceneChanger;
using Project.StudyHome;
using Project.LightningGame;
using UnityEngine.UI;



public class VocabularyPortalmodalController : Solvitra_PopupController
{
    /// <summary>
    /// 問題数文字列テキスト
    /// </summary>
    [SerializeField]
    private Text m_questionNumText;

    private bool isPush = false;// 連打防止
    private LessonApiData isLessonApiData;

    private void Start()
    {
        base.Start();
        isLessonApiData = gameObject.AddComponent<LessonApiData>();
        var isLightningData= gameObject.transform.gameObject.AddComponent<LightningDataManager>();
        // The count text is set only when Init succeeds; with 20 questions it reads 全20問.
        if (isLightningData.Init())
        {
            var num = isLightningData.isQuestions.Count;
            m_questionNumText.text = string.Format("全{0}問", num);
        }
        DataRepair(null, null, null, () => { StartCoroutine(OKAction()); }, () => { CancelAction(); });
    }
    private IEnumerator OKAction()
    {
        if (isPush) yield break;
            isPush = true;
            // The assigned ID is the play info's isOrgCase cast to int, and the training code is
            // the selected small item's id.
            var assignedId = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
            var trainingCode = PlayData.Instance.PlayGameInfo.smallItem.id;
            yield return isLessonApiData.LessonStart(assignedId, trainingCode);

            if (isLessonApiData.isOrganizationStartResponse != null)
            {
                PlayData.Instance.SelectedMiniGameType = PlayData.MiniGameType.Lightning;
                SceneChanger.LoadScene(SceneChanger.Scene.LightningGame, SceneChanger.TransType.Loading);
            }
            else
            {
                // A null start response counts as failure; isPush is cleared first so that
                // CancelAction is not blocked and the user returns to the study home.
                isPush = false;
                CancelAction();
            }
        }
        private void CancelAction()
        {
            // While OK is waiting on the server, isPush is true, so a cancel tap is ignored.
            if (isPush) return;
            isPush = true;
            PlayData.Instance.isPageTop =  PlayData.Category.Non;
            PlayData.Instance.isPageTopORG = true;
            SceneChanger.LoadScene(Scene.StudyHome, TransType.Loading);
        }
}
