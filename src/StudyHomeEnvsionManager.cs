/*
 * Runs the study home screen, which has two tabs: lessons and my page. Start launches InitLoad,
 * which waits until SetStudyHomeApiController has supplied the API controller. InitLoad then
 * fetches user info and the lesson list, passes the result to the lesson controller, and shows any
 * pending news once. The tab buttons call ChangePage, which fades out, swaps the active controller
 * and button sprites, flips _isLesson and fades back in. ChageMayPage switches straight to my
 * page. LessonTop is the back action: it opens the organization list when the account has several
 * affiliations, and otherwise asks for confirmation before returning to the title scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.StudyHome;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Project.Common.WebApiManager;

public class StudyHomeEnvsionManager : MonoBehaviour
{
    [SerializeField] private SutdyHomeLessonController _sutdyHomeLessonController;
    [SerializeField] private SutdyHomeMyPageController _sutdyHomeMyPageController;
    [SerializeField] private Button _lessonButton;
    [SerializeField] private Button _myPageButton;

    /// <summary>
    /// In both arrays, index 0 is shown while that tab's page is active and index 1 while it is
    /// not.
    /// </summary>
    [SerializeField] private Sprite[] _lessonSprites;
    [SerializeField] private Sprite[] _myPageSprites;

    /// <summary>
    /// This records which tab is showing, so that a click on the tab already shown is ignored.
    /// </summary>
    private bool _isLesson = true;

    private StudyHomeApiController _studyHomeApiController;
    
    /// <summary>
    /// InitLoad waits for this call, so the screen never loads unless something calls it.
    /// </summary>
    public void SetStudyHomeApiController(StudyHomeApiController apiController)
    {
        _studyHomeApiController = apiController;
    }
    
    /// <summary>
    /// This becomes true only at the end of InitLoad. Update returns early until then and does
    /// nothing after it either.
    /// </summary>
    private bool _isInitLoad = false;

    // Start is called before the first frame update
    void Start()
    {
        PlayData.Instance.IsSolvitraFlag = true;

        _isInitLoad = false;
        StartCoroutine(InitLoad());
        _lessonButton.onClick.AddListener(() =>
        {
            if (_isLesson)
            {
                return;
            }

            StartCoroutine(ChangePage());
        });
        _myPageButton.onClick.AddListener(() =>
        {
            if (!_isLesson)
            {
                return;
            }

            StartCoroutine(ChangePage());
        });
        // The my page controller can hide or show both tab buttons through this callback.
        _sutdyHomeMyPageController.SetChangeTabAction((isActive) =>
        {
            _lessonButton.gameObject.SetActive(isActive);
            _myPageButton.gameObject.SetActive(isActive);
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isInitLoad)
        {
            return;
        }
    }

    private IEnumerator InitLoad()
    {
        // The first await is on user info, so it finishes before the lesson list is requested.
        yield return new WaitUntil(() => _studyHomeApiController != null);
        yield return _sutdyHomeMyPageController.GetUserInfo();
        // A positive continuation unit takes priority over the current unitID.
        int unitId = PlayData.Instance.continuationUnitId > 0 ? PlayData.Instance.continuationUnitId : PlayData.Instance.unitID;
        yield return _studyHomeApiController.LessonList(unitId);
        bool isHomePos = PlayData.Instance.isPageTopORG || PlayData.Instance.continuationUnitId > 0;
        // Both the back action and the tab-button visibility callback are passed into the lesson
        // controller.
        _sutdyHomeLessonController.SetContent(_studyHomeApiController.isOrganizationLessonListResponse,
             () => { LessonTop(); },
             (isActive) =>
            {
                _lessonButton.gameObject.SetActive(isActive);
                _myPageButton.gameObject.SetActive(isActive);
            },isHomePos
        );
        
        // The list is cleared after processing, so the news popup appears at most once per login
        // data.
        if (PlayData.Instance.accountLoginResponseData.notificationDataList != null)
        {
            List<News> newsList = ChangeNewsData();
            if (newsList.Count > 0)
            {
                // The popup is created only when at least one notice survives the filter.
                GameObject newsObj  = PopupManager.GetSolvitra_NewsPopup(transform.parent);
                Solvitra_NewsController newsController = newsObj.GetComponent<Solvitra_NewsController>();
                newsController.SetInfo(newsList);
            }
            PlayData.Instance.accountLoginResponseData.notificationDataList = null;
        }

        _isInitLoad = true;
    }

    /// <summary>
    /// Returns true only when the affiliation list exists and has more than one entry. Missing
    /// login data or a missing list gives false.
    /// </summary>
    private bool IsMultipleTeachingMaterial()
    {
         bool isMultipleTeachingMaterial = false;
         if (PlayData.Instance.accountLoginResponseData != null)
         {
             if (PlayData.Instance.accountLoginResponseData.affiliationList != null)
             {
                 isMultipleTeachingMaterial = PlayData.Instance.accountLoginResponseData.affiliationList.Count > 1;
             }
         }
         return isMultipleTeachingMaterial;
    }
    private void LessonTop()
    {
        if(IsMultipleTeachingMaterial())
        {
            SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
        }
        else
        {
            Solvitra_PopupController pop = PopupManager.GetSolvitra_OkCancelSmallBluePopup(transform.parent).GetComponent<Solvitra_PopupController>();
            // Confirming resets the organization data and loads the title scene. Cancelling
            // releases the popup.
            pop.DataRepair("タイトル画面に戻る"
                ,null
                ,"タイトル画面に戻ります。" + Environment.NewLine + "よろしいですか？"
                , () => {
                    PlayData.Instance.InitOrganization();
                    SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Loading);
                }, () => { pop.Release(); },"OK","キャンセル");
        }
        
    }

    /// <summary>
    /// The object is activated first, and my page is then shown whatever tab was active. Because
    /// _isLesson is set to false rather than toggled, it stays in step with the controllers.
    /// </summary>
    public IEnumerator ChageMayPage()
    {
        gameObject.SetActive(true);

        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        
        _lessonButton.GetComponent<Image>().sprite = _lessonSprites[1];
        _myPageButton.GetComponent<Image>().sprite = _myPageSprites[0];
        
        _sutdyHomeLessonController.gameObject.SetActive(false);
        _sutdyHomeMyPageController.gameObject.SetActive(true);
        _sutdyHomeMyPageController.ActiveTop();

        _isLesson = false;
        
        FadeManager.FadeIn();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// The target state comes from the controllers: each one is flipped. So isMyPage is true when
    /// my page is currently hidden, and user info is refreshed before my page appears.
    /// </summary>
    private IEnumerator ChangePage()
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        bool isLesson = !_sutdyHomeLessonController.gameObject.activeSelf;
        bool isMyPage = !_sutdyHomeMyPageController.gameObject.activeSelf;

        if (isMyPage)
        {
            yield return _sutdyHomeMyPageController.GetUserInfo();
        }
        
        _lessonButton.GetComponent<Image>().sprite = isLesson ? _lessonSprites[0] : _lessonSprites[1];
        _myPageButton.GetComponent<Image>().sprite = isMyPage ? _myPageSprites[0] : _myPageSprites[1];
        
        _sutdyHomeLessonController.gameObject.SetActive(isLesson);
        _sutdyHomeMyPageController.gameObject.SetActive(isMyPage);
        _sutdyHomeMyPageController.ActiveTop();
        
        // _isLesson is toggled rather than assigned, so it stays correct only while it matches the
        // controllers' active states.
        _isLesson = !_isLesson;
        
        FadeManager.FadeIn();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// When the account type string equals None, only notices whose flag is not 1 are kept; for any
    /// other account type, only notices with flag 1 are kept. Notices past their end time are
    /// dropped.
    /// </summary>
    private List<News> ChangeNewsData()
    {
        List<News> newsList = new List<News>();
        bool isObserver = PlayData.Instance.IsLoginAccountType.Equals(PlayData.LoginAccountType.None.ToString());
        foreach (var info in PlayData.Instance.accountLoginResponseData.notificationDataList)
        {
            if (isObserver)
            {
                if (info.GroupStudentNoticeFlg == 1) { continue; }
            }
            else
            {
                if (info.GroupStudentNoticeFlg != 1) { continue; }
            }

            if (info.EndDataTime != null)
            { if (DateTime.Now > (DateTime)info.EndDataTime) { continue; } }

            News news = new News();
            news.newsType = info.Type;
            news.newsTitle = info.Title;
            news.newsText = info.Body;
            news.isNew = false;
            // DataTime is cast without a null check, so each kept notice needs a value.
            DateTime dateTime = (DateTime)info.DataTime;
            // Produces a zero-padded year/month/day hour:minute:second string in local DateTime
            // fields.
            string nowTime = $"{dateTime.Year:0000}/{dateTime.Month:00}/{dateTime.Day:00} {dateTime.Hour:00}:{dateTime.Minute:00}:{dateTime.Second:00}";
            news.updateDate = nowTime;
            newsList.Add(news);
        }
        return newsList;
    }
}
