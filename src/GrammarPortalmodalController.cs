/*
 * Adds a popup that shows how many questions are in the current item's mini-game level. On OK it
 * starts the lesson through LessonApiData and loads the sentence game with fixed timing settings.
 * Cancel, or a failed start, returns to StudyHome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.StudyHome;
using static Project.Common.PlayData;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

public class GrammarPortalmodalController : Solvitra_PopupController
{
    [SerializeField]
    private Text m_questionNumText;

    LessonApiData isLessonApiData;
    void Start()
    {
        // Runs the base popup's Start first, before this class passes its callbacks to DataRepair.
        base.Start();

        isLessonApiData = gameObject.AddComponent<LessonApiData>();

        // Only the fourth and fifth arguments are given: OK runs the lesson-start coroutine, and
        // cancel returns home.
        DataRepair(
            null, 
            null, 
            null, 
            () => StartCoroutine(OKAction()), 
            CancelAction,
            null,
            null );

        
        int miniGameLevel = DataManager.Instance.GetMiniGameLevelOrg(PlayData.Instance.PlayGameInfo.smallItem.id);
        // The level is written back into smallItem so that the count lookup below and the game
        // scene use the same level.
        PlayData.Instance.PlayGameInfo.smallItem.level = miniGameLevel;

        var dataManager = this.transform.gameObject.AddComponent<SentenceDataManager>();
        // The count depends on the level set just above, so that line must stay before this one.
        int count = dataManager.GetQuestionInfoByLevel(PlayData.Instance.PlayGameInfo.smallItem.level).Count;

        m_questionNumText.text = $"全 {count} 問";
    }

    IEnumerator OKAction()
    {
        int contentCase = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        int id = PlayData.Instance.PlayGameInfo.smallItem.id;
        yield return isLessonApiData.LessonStart(contentCase, id);
        if (isLessonApiData.isOrganizationStartResponse != null)
        {
            PlayData.Instance.SelectedMiniGameType = MiniGameType.Sentence;
            // A new MiniGameStart is made for each start, so no values remain from an earlier run.
            PlayData.Instance.MiniGameStart = new MiniGameStart();

            PlayData.Instance.MiniGameStart.levelMagnification = 10;
            PlayData.Instance.MiniGameStart.penaltySec = 5;
            PlayData.Instance.MiniGameStart.limitTime = 180;
             
            SceneChanger.LoadScene(SceneChanger.Scene.SentenceGame, SceneChanger.TransType.Loading);
        }
        else
        {
            // A failed lesson start is handled the same way as the cancel button.
            CancelAction();
        }

    }

    private void CancelAction()
    {
        PlayData.Instance.isPageTop = Category.Non;
        PlayData.Instance.isPageTopORG = true;
        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }
}
