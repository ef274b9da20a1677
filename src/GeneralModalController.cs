/*
 * Runs a modal that starts an organization role-play lesson. Start clears the character selection
 * in PlayData, shows the chosen content's title, defaults the mode to Learn and wires the buttons
 * and mode toggles. The start button waits on LessonApiData.LessonStart and then loads either the
 * role-play scene or StudyHome. The mic button fades to a settings page whose back event fades
 * back to this modal. Mode choices are written straight into the shared PlayData singleton, which
 * the next scene reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Project;
using Project.StudyHome;
using Project.Home;
using Project.Common;
using static Project.Common.PlayData;
using static Project.Common.WebApiManager;
using static Project.Common.WebApiManager.OrganizationLessonListResponse;

public class GeneralModalController : MonoBehaviour
{
    /// <summary>
    /// Each button gets its listener in Start, so clicks before Start do nothing.
    /// </summary>
    [SerializeField] private Button m_cancel;
    [SerializeField] private Button m_start;
    [SerializeField] private Button m_micBtn;
    [SerializeField] private StudyHomeMicSetting m_micSetting;
    /// <summary>
    /// Index 0, 1 and 2 match Learn, Practice and Try in SetLPTMode. m_toggleHighLight must hold
    /// the same three entries.
    /// </summary>
    [SerializeField] private Text[] m_explanationText = new Text[3];
    [SerializeField] private Toggle[] m_modeToggle;
    [SerializeField] private Image[] m_toggleHit;
    [SerializeField] private Image[] m_toggleHighLight;

    [SerializeField] private Image m_iconImage;
    [SerializeField] private Text m_contentTitleText;
    [SerializeField] private Text m_contentText;
    [SerializeField] private Sprite[] m_contentIconList = new Sprite[2];

    /// <summary>
    /// Dark gray (about 0.106 per channel) for the selected mode's explanation text.
    /// </summary>
    private Color m_activeColor = new Color(27f / 255f, 27f / 255f, 27f / 255f, 1f);
    /// <summary>
    /// Mid gray (about 0.431 per channel) for the explanation text of modes that are not selected.
    /// </summary>
    private Color m_invalidColor = new Color(110f / 255f, 110f / 255f, 110f / 255f, 1f);

    private LessonApiData isLessonApiData;
    List<Project.Common.WebApiManager.OrganizationLessonListResponse.ContentCharacterList> characterList = new List<ContentCharacterList>();
    private SettingApiData m_settingApiData;
    private SolvitraScenarioManager _scenarioManager;

    private void Start()
    {
        // Created here so the start coroutine always has a component to call LessonStart on.
        isLessonApiData = gameObject.AddComponent<LessonApiData>();
        
        // Reused if already set, so repeated mic-page visits share one SettingApiData.
        if (m_settingApiData == null) { m_settingApiData = gameObject.AddComponent<SettingApiData>(); }

        var _playData = PlayData.Instance;
        // 会話文再生の話者IDを初期化する
        _playData.m_playCharacterID = 0;
        // 会話の選択キャラクター名を格納したリストを初期化する
        _playData.m_selectCharacterName.Clear();
        // 会話の選択キャラクターIDを格納したリストを初期化する
        _playData.m_selectCharacterID.Clear();

        // Finds the position of the current small item within the organization's content list. For
        // example, content IDs [5, 9, 12] with smallItem.id 9 give index 1. First() throws if no
        // content has that ID, so the small item must be in the list.
        var selectIndex = PlayData.Instance.isOrganizationLessonLists.contens.Select((p, i) => new { contentID = p.contentID, index = i }).Where(p => p.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).First().index;

        m_contentText.text = PlayData.Instance.isOrganizationLessonLists.contens[selectIndex].title;
        // Learn is written here as the default, so PlayData holds a mode even if no toggle is
        // changed. Both bkLptMode and LPTMode are kept in step here and in SetLPTMode.
        PlayData.Instance.PlayGameInfo.bkLptMode = (int)LPT.Learn;
        PlayData.Instance.LPTMode = LPT.Learn;
        m_start.onClick.AddListener(() =>
        {
            StartCoroutine(OnClickStartCharButton(false));
        });

        m_cancel.onClick.AddListener(() =>
        {
            OnClickCancelButton();
        });
        m_micBtn.onClick.AddListener(() =>
        {
            StartCoroutine(ChangeMicPage());
        });

        foreach (var toggle in m_modeToggle)
        {
            // Every toggle shares one handler, which reads all toggles' states rather than which
            // toggle fired.
            toggle.onValueChanged.AddListener(SetLPTMode);
        }

        foreach (var img in m_toggleHit)
        {
            // Negative raycast padding grows the clickable area past each image's edges: left 16,
            // bottom 48, right 574 and top 20 units.
            img.raycastPadding = new Vector4(-16f, -48f, -574, -20);
        }

        PlayData.Instance.IsSolvitraFlag = true;
        PlayData.Instance.IsNoChangeScenarioChara = true;
    }

    private void Update()
    {

    }

    IEnumerator OnClickStartCharButton(bool isPlayer)
    {
        // The case and ID are read before the first yield, so later changes to PlayData do not
        // affect this request.
        var contentCase = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        var id = PlayData.Instance.PlayGameInfo.smallItem.id;
        yield return null;
        PlayData.Instance.SetPlayGameInfo(PlayData.Instance.PlayGameInfo.smallItem);
        // Waits for the API round trip. A non-null start response is the only sign of success
        // checked here.
        yield return isLessonApiData.LessonStart(contentCase, id);
        if (isLessonApiData.isOrganizationStartResponse != null)
        {

            PlayData.Instance.SelectedCategory = Category.Special;
            PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
            PlayData.Instance.SelectedRolePlayType = RolePlayType.Interview;
            //該当キャラの選択肢をセットする
            PlayData.Instance.isOrganizationCount = 0;
            SceneChanger.LoadScene(SceneChanger.Scene.SolvitraRolePlay, SceneChanger.TransType.SolvitraTalkStart);
        }
        else
        {
            // On failure the user is sent back to StudyHome instead of staying on the modal.
            Debug.LogWarning("シーン遷移に失敗しました");
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }
    }

    void SetLPTMode(bool isActive)
    {
        // Toggles also raise the event with false when they switch off. Only the true call does
        // any work, which stops a double update per change.
        if (isActive)
        {
            // Toggle 0 is checked first, then toggle 1, and any other case is treated as toggle 2
            // (Try).
            if (m_modeToggle[0].isOn)
            {
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)LPT.Learn;
                PlayData.Instance.LPTMode = LPT.Learn;

                // Highlights are changed only when their state differs, so the text colour changes
                // only when a highlight turns on or off.
                if (!m_toggleHighLight[0].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[0].gameObject.SetActive(true);
                    m_explanationText[0].color = m_activeColor;
                }
                if (m_toggleHighLight[1].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[1].gameObject.SetActive(false);
                    m_explanationText[1].color = m_invalidColor;
                }
                if (m_toggleHighLight[2].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[2].gameObject.SetActive(false);
                    m_explanationText[2].color = m_invalidColor;
                }
            }
            else if (m_modeToggle[1].isOn)
            {
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)LPT.Practice;
                PlayData.Instance.LPTMode = LPT.Practice;

                if (m_toggleHighLight[0].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[0].gameObject.SetActive(false);
                    m_explanationText[0].color = m_invalidColor;
                }
                if (!m_toggleHighLight[1].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[1].gameObject.SetActive(true);
                    m_explanationText[1].color = m_activeColor;
                }
                if (m_toggleHighLight[2].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[2].gameObject.SetActive(false);
                    m_explanationText[2].color = m_invalidColor;
                }
            }
            else
            {
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)LPT.Try;
                PlayData.Instance.LPTMode = LPT.Try;

                if (m_toggleHighLight[0].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[0].gameObject.SetActive(false);
                    m_explanationText[0].color = m_invalidColor;
                }
                if (m_toggleHighLight[1].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[1].gameObject.SetActive(false);
                    m_explanationText[1].color = m_invalidColor;
                }
                if (!m_toggleHighLight[2].gameObject.activeInHierarchy)
                {
                    m_toggleHighLight[2].gameObject.SetActive(true);
                    m_explanationText[2].color = m_activeColor;
                }
            }
        }
    }

    private void OnClickCancelButton()
    {
        // Sets flags for StudyHome and drops any character selection before leaving.
        PlayData.Instance.isPageTop = Category.Non;
        PlayData.Instance.isPageTopORG = true;
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();

        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }

    IEnumerator ChangeMicPage()
    {
        FadeManager.FadeOut();
        // Waits for the fade-out to finish so the settings page is switched on while the screen is
        // covered.
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        m_micSetting.gameObject.SetActive(true);
        m_micSetting.SetAPI(m_settingApiData);
        // The back event hides the settings page through BackModal, with the same fade pattern.
        m_micSetting.SetBackEvent(() => StartCoroutine(BackModal(m_micSetting.gameObject)), true);
        // The fade-in runs only after the settings have loaded.
        yield return m_micSetting.SettingLoad();

        FadeManager.FadeIn();
    }

    IEnumerator BackModal(GameObject page)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // A null page is skipped, but the fade-in still runs so the screen does not stay faded
        // out.
        if (page != null)
        {
            page.gameObject.SetActive(false);
        }
        FadeManager.FadeIn();
    }
}
