/*
 * Prepares and runs the pre-lesson modal for a role-play lesson. Start clears the character
 * selection held in the PlayData singleton and shows the content title. It also wires the buttons
 * and mode toggles, loads the scenario to fill the character icon, and decides which learning-mode
 * toggles and start buttons are visible. A start button runs a coroutine that awaits LessonStart
 * on an added LessonApiData component, then loads the role-play scene or falls back to StudyHome.
 * The mic and character pages open and close behind FadeManager fades, and closing either one
 * redraws the selected character icon and name.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Project.StudyHome;
using Project.Home;
using System;

public class RolePlayModalController : MonoBehaviour
{
    [SerializeField] private Button m_cancel = null;

    [SerializeField] private GameObject m_startCharPlayerParent = null;
    [SerializeField] private Button m_startChar = null;
    [SerializeField] private Button m_startPlayer = null;
    [SerializeField] private Button m_startConversation = null;

    [SerializeField] private Button m_charaBtn = null;
    [SerializeField] private Button m_micBtn = null;
    [SerializeField] private Button m_charaBackBtn = null;
    [SerializeField] private CharacterChangeController m_characterChange = null;
    [SerializeField] private StudyHomeMicSetting m_micSetting = null;

    /// <summary>
    /// One text per mode toggle, indexed like m_modeToggle; SetLPTMode switches each between
    /// m_activeColor and m_invalidColor.
    /// </summary>
    [SerializeField] private Text[] m_explanationText = new Text[3];
    /// <summary>
    /// Toggle at index i stands for LPT value i + 1, so index 0 is Learn, 1 is Practice and the
    /// rest is Try, as used in Start and SetLPTMode.
    /// </summary>
    [SerializeField] private Toggle[] m_modeToggle = null;
    [SerializeField] private Image[] m_toggleHit = null;
    [SerializeField] private Image[] m_toggleHighLight = null;
    [SerializeField] private Image m_characterImage = null;
    [SerializeField] private Image m_characterImage2 = null;
    [SerializeField] private Text m_characterName = null;
    [SerializeField] private Text m_characterName2 = null;
    [SerializeField] private GameObject m_characterIconObj2 = null;
    [SerializeField] private Text m_characterSelectText = null;
    /// <summary>
    /// Indexed by character id minus one in SetCharacterIcon, so ids 1 to 14 need at least 14
    /// sprites here.
    /// </summary>
    [SerializeField] private Sprite[] m_CharacterList = null;

    [SerializeField] private Image m_iconImage = null;
    [SerializeField] private Text m_contentTitleText = null;
    /// <summary>
    /// Index 1 is the icon shown for variation content; index 0 is not assigned in the shown code.
    /// </summary>
    [SerializeField] private Sprite[] m_contentIconList = new Sprite[2];
    [SerializeField] private Text m_contentText = null;

    private Color m_activeColor = new(0.1058824f, 0.1058824f, 0.1058824f);
    private Color m_invalidColor = new(0.4313726f, 0.4313726f, 0.4313726f);

    /// <summary>
    /// Created as a component in Start; OnClickStartCharButton yields on its LessonStart and then
    /// reads isOrganizationStartResponse.
    /// </summary>
    private LessonApiData isLessonApiData;
    private SettingApiData m_settingApiData;
    /// <summary>
    /// Replaced in SetCharacterInfoModal by the list on the matching content entry and may become
    /// null there; SetCharacterInfo guards with ?. for that reason.
    /// </summary>
    private List<WebApiManager.OrganizationLessonListResponse.ContentCharacterList> characterList = new();

    private SolvitraScenarioManager _scenarioManager;

    /// <summary>
    /// The lpt values of every content entry matching the current content id, in list order; the
    /// first one becomes the default mode at the end of Start.
    /// </summary>
    private List<int> activeLptModes = new();

    // Start is called before the first frame update
    void Start()
    {
        //初期化処理
        //API周り
        isLessonApiData = this.gameObject.AddComponent<LessonApiData>();
        // The field is not serialized and is not set before this point in the shown code, so Start
        // adds the component that ChangeMicPage later hands to the mic page.
        if (m_settingApiData == null)
        {
            m_settingApiData = this.gameObject.AddComponent<SettingApiData>();
        }

        //次回再生時に初期化
        PlayData.Instance.m_playCharacterID = 0;
        // The selection lists are emptied before SetCharacterInfoModal appends to them, so the
        // count it compares with NumberOfCharacters covers only this opening of the modal.
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();
        PlayData.Instance.IsNoChangeScenarioChara = false;

        //コンテンツ名表示
        if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
        {
            m_iconImage.sprite = m_contentIconList[1];
            m_contentTitleText.text = "Variation";
        }


        if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
        {
            // Searches the variation lists of all contents for the current id; with no match the
            // ?. leaves the text null instead of throwing.
            string contentName = PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.variationContentLists != null).SelectMany(x => x.variationContentLists).FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id)?.title;
            m_contentText.text = contentName;

            // The variation default of Learn is overwritten later in Start by the first entry of
            // activeLptModes.
            PlayData.Instance.PlayGameInfo.bkLptMode = (int)PlayData.LPT.Learn;
            PlayData.Instance.LPTMode = PlayData.LPT.Learn;
        }
        else
        {
            // Pairs each content with its position and takes the first whose id matches; First
            // throws InvalidOperationException when no content has the id.
            var index = PlayData.Instance.isOrganizationLessonLists.contens.Select((p, i) => new { id = p.contentID, index = i }).Where(p => p.id == PlayData.Instance.PlayGameInfo.smallItem.id).First().index;
            m_contentText.text = PlayData.Instance.isOrganizationLessonLists.contens[index].title;
        }
        

        //開始ボタン
        m_startChar.onClick.AddListener(() => { StartCoroutine(OnClickStartCharButton()); });
        // Only the player button passes isPlayer, which makes the coroutine start the extension
        // content instead of the current one.
        m_startPlayer.onClick.AddListener(() => { StartCoroutine(OnClickStartCharButton(isPlayer: true)); });
        // The conversation button takes the same path as the character button and starts the
        // current content id.
        m_startConversation.onClick.AddListener(() => { StartCoroutine(OnClickStartCharButton()); });

        //キャンセルボタン
        m_cancel.onClick.AddListener(() => { OnClickCancelButton(); });

        //設定ボタン
        m_micBtn.onClick.AddListener(() => { StartCoroutine(ChangeMicPage()); });
        m_charaBtn.onClick.AddListener(() => { StartCoroutine(ChangeCharPage()); });

        //戻るボタン
        m_charaBackBtn.onClick.AddListener(() => { StartCoroutine(BackModal(m_characterChange.gameObject)); });


        foreach(Toggle toggle in m_modeToggle)
        {
            // Every toggle shares one handler, which reads all toggle states itself rather than
            // relying on which toggle raised the event.
            toggle.onValueChanged.AddListener(SetLPTMode);
        }

        //枠が押しにくかったので対策
        foreach(Image toggle in m_toggleHit)
        {
            // Unity's raycastPadding runs left, bottom, right, top, and negative values enlarge
            // the clickable area, here by 16, 48, 574 and 20 pixels beyond the image.
            toggle.raycastPadding = new Vector4(-16, -48, -574, -20);
        }

        _scenarioManager = new SolvitraScenarioManager();
        // The scenario is loaded by the game id before SetCharacterInfoModal, which reads its
        // version and character config.
        _scenarioManager.LoadScenario(PlayData.Instance.PlayGameId.ToString());

        SetCharacterInfoModal();

        //表示トグルの処理
        var id = PlayData.Instance.PlayGameInfo.smallItem.id;
        // Starts with all three modes and removes each lpt found. For example, entries with lpt 1
        // and 3 leave {2}, so the toggle at index 1 is hidden.
        int[] disableArray = { 1, 2, 3 };
        activeLptModes.Clear();
        if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
        {
            // Collects every variation entry with this content id; each one contributes one mode.
            var model = PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION).SelectMany(x => x.variationContentLists).Where(x => x.contentID == id).ToArray();
            foreach (var item in model)
            {
                disableArray = disableArray.Where(x => x != item.lpt).ToArray();
                activeLptModes.Add(item.lpt);
            }

            //発展タスクがあるか
            if (model.Any(x => x.exContents == 0))
            {
                // An exContents of 0 on any matching entry means there is no extension content, so
                // the single conversation button replaces the character and player pair.
                m_startCharPlayerParent.gameObject.SetActive(false);
                m_startConversation.gameObject.SetActive(true);
            }
            else
            {
                m_startCharPlayerParent.gameObject.SetActive(true);
                m_startConversation.gameObject.SetActive(false);
            }
        }
        else
        {
            // Non-variation entries are matched on contentID directly in the top-level list.
            var model = PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.contentID == id).ToArray();
            foreach (var item in model)
            {
                disableArray = disableArray.Where(x => x != item.lpt).ToArray();
                activeLptModes.Add(item.lpt);
            }

            //発展タスクがあるか
            if (model.Any(x => x.exContents == 0))
            {
                m_startCharPlayerParent.gameObject.SetActive(false);
                m_startConversation.gameObject.SetActive(true);
            }
            else
            {
                m_startCharPlayerParent.gameObject.SetActive(true);
                m_startConversation.gameObject.SetActive(false);
            }
        }

        //アクティブのトグルの数が1だったらtoggleを非表示
        if (activeLptModes.Count() == 1)
        {
            // With a single mode there is nothing to choose, so the whole toggle group, the
            // grandparent of the first toggle, is hidden.
            m_modeToggle[0].transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
            foreach (var item in disableArray)
            {
                // Hides only the toggle's own parent, using the lpt-to-index mapping of value
                // minus one.
                m_modeToggle[item - 1].transform.parent.gameObject.SetActive(false);
            }
        }
        
        // The first matching entry's mode becomes the default for both fields. With no matching
        // entries the list is empty and this indexing throws.
        PlayData.Instance.PlayGameInfo.bkLptMode = activeLptModes[0];
        PlayData.Instance.LPTMode = (PlayData.LPT)activeLptModes[0];
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// For the player start, it first swaps the current id to the entry's exContents and stores
    /// that id back into PlayGameInfo, so later scenes see the extension content. It then awaits
    /// the lesson start call before choosing a scene.
    /// </summary>
    private IEnumerator OnClickStartCharButton(bool isPlayer = false)
    {
        var type = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        var id = PlayData.Instance.PlayGameInfo.smallItem.id;

        if (isPlayer)
        {
            if (PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION)
            {
                var content = PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION).SelectMany(x => x.variationContentLists).FirstOrDefault(x => x.contentID == id);
                // FirstOrDefault gives null when no variation entry has the id, and reading
                // exContents then throws.
                id = content.exContents;
            }
            else
            {      
                var content = PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.contentID == id);
                id = content.exContents;
            }
            PlayData.Instance.PlayGameInfo.smallItem.id = id;
        }

        // Yielding on the nested coroutine pauses this one until LessonStart finishes.
        yield return isLessonApiData.LessonStart(type, id);

        // A non-null start response is the only success signal checked; role-play type and
        // interview mode are set and the counter reset before leaving.
        if(isLessonApiData.isOrganizationStartResponse != null)
        {
            PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
            PlayData.Instance.SelectedRolePlayType = PlayData.RolePlayType.Interview;
            PlayData.Instance.isOrganizationCount = 0;

            SceneChanger.LoadScene(SceneChanger.Scene.SolvitraRolePlay, SceneChanger.TransType.SolvitraTalkStart);
        }
        else
        {
            Debug.LogWarning("シーン遷移に失敗しました");
            // On failure the player is sent back to StudyHome through the loading transition.
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }
    }

    /// <summary>
    /// Checks the toggles in order: index 0 wins if it is on and mode 1 is active, then index 1
    /// with mode 2, and anything else falls to Try. For example, with index 1 on and mode 2 active,
    /// Practice is stored, highlight 1 is shown and texts 0 and 2 turn grey.
    /// </summary>
    private void SetLPTMode(bool isActive)
    {
        // Calls with false are ignored, so only a toggle being switched on changes the mode.
        if (isActive == true)
        {
            if(m_modeToggle[0].isOn == true && activeLptModes.Contains(1) == true)
            {
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)PlayData.LPT.Learn;
                PlayData.Instance.LPTMode = PlayData.LPT.Learn;

                // The activeInHierarchy checks only skip redundant SetActive and color changes;
                // each branch leaves exactly one highlight shown.
                if (m_toggleHighLight[0].gameObject.activeInHierarchy == false)
                {
                    m_toggleHighLight[0].gameObject.SetActive(true);
                    m_explanationText[0].color = m_activeColor;
                }

                if (m_toggleHighLight[1].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[1].gameObject.SetActive(false);
                    m_explanationText[1].color = m_invalidColor;
                }

                if (m_toggleHighLight[2].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[2].gameObject.SetActive(false);
                    m_explanationText[2].color = m_invalidColor;
                }
            }
            else if (m_modeToggle[1].isOn == true && activeLptModes.Contains(2) == true)
            {
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)PlayData.LPT.Practice;
                PlayData.Instance.LPTMode = PlayData.LPT.Practice;

                if (m_toggleHighLight[0].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[0].gameObject.SetActive(false);
                    m_explanationText[0].color = m_invalidColor;
                }

                if (m_toggleHighLight[1].gameObject.activeInHierarchy == false)
                {
                    m_toggleHighLight[1].gameObject.SetActive(true);
                    m_explanationText[1].color = m_activeColor;
                }

                if (m_toggleHighLight[2].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[2].gameObject.SetActive(false);
                    m_explanationText[2].color = m_invalidColor;
                }
            }
            else
            {
                // Try is chosen without checking activeLptModes, whenever neither earlier
                // condition held.
                PlayData.Instance.PlayGameInfo.bkLptMode = (int)PlayData.LPT.Try;
                PlayData.Instance.LPTMode = PlayData.LPT.Try;

                if (m_toggleHighLight[0].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[0].gameObject.SetActive(false);
                    m_explanationText[0].color = m_invalidColor;
                }

                if (m_toggleHighLight[1].gameObject.activeInHierarchy == true)
                {
                    m_toggleHighLight[1].gameObject.SetActive(false);
                    m_explanationText[1].color = m_invalidColor;
                }

                if (m_toggleHighLight[2].gameObject.activeInHierarchy == false)
                {
                    m_toggleHighLight[2].gameObject.SetActive(true);
                    m_explanationText[2].color = m_activeColor;
                }
            }
        }
    }

    /// <summary>
    /// Sets the page-top flags that StudyHome reads and clears the selection lists so the next
    /// opening starts empty.
    /// </summary>
    private void OnClickCancelButton()
    {
        //英学トップに戻る
        PlayData.Instance.isPageTop = PlayData.Category.Non;
        PlayData.Instance.isPageTopORG = true;
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();

        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }

    private IEnumerator ChangeMicPage()
    {
        // Waits for the fade-out to finish before swapping pages, so the change happens off
        // screen.
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        m_micSetting.gameObject.SetActive(true);
        m_micSetting.SetAPI(m_settingApiData);
        // Passing BackModal as the back action makes closing the mic page hide it and refresh the
        // character display.
        m_micSetting.SetBackEvent(() => { StartCoroutine(BackModal(m_micSetting.gameObject)); }, true);
        // The fade-in waits until the mic settings have loaded.
        yield return m_micSetting.SettingLoad();

        FadeManager.FadeIn();
    }

    private IEnumerator ChangeCharPage()
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // The panel is built before the page is shown, so it appears filled when the fade lifts.
        yield return m_characterChange.CreatePanel();

        m_characterChange.gameObject.SetActive(true);

        FadeManager.FadeIn();
    }

    /// <summary>
    /// Fades out, hides the given page if one is passed, redraws the character from PlayData, then
    /// fades back in.
    /// </summary>
    private IEnumerator BackModal(GameObject page)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }
        //戻る先の画面があれば戻る
        if(page != null)
        {
            page.gameObject.SetActive(false);
        }

        //キャラクター画像の反映
        SetCharacterInfo();

        FadeManager.FadeIn();
    }

    /// <summary>
    /// モーダル表示中の選択キャラクター画像の変更
    /// </summary>
    private void SetCharacterInfo()
    {
        // FirstOrDefault returns null when the current id is not in characterList (for example the
        // fallback id 9); the current names are then kept.
        SetCharacterIcon(PlayData.Instance.m_playCharacterID, characterList?.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID)?.characterNameJp ?? m_characterName.text);

        //選択中のキャラではなくてもキャラ名は取得しておく
        m_characterName.text = PlayData.GetCharName(m_characterName.text);
        // When the current id is not in characterList, the previous English name is kept.
        PlayData.Instance.m_playCharacterNameEn = characterList?.FirstOrDefault(x => x.characterId == PlayData.Instance.m_playCharacterID)?.characterNameEn ?? PlayData.Instance.m_playCharacterNameEn;
    }

    /// <summary>
    /// Sets the icon and fills the selection lists from the content's character list, but only for
    /// scenarios of version 2 or later. Older scenarios leave the lists empty and the icon
    /// unchanged.
    /// </summary>
    private void SetCharacterInfoModal()
    {
        //ダミーの数だけ下のアイコンを表示する
        var scenarioData = _scenarioManager.GetScenarioData();
        // For scenarios older than version 2, nothing in this method runs.
        if (scenarioData.Version >= 2)
        {
            if (scenarioData.Config.NumberOfCharacters >= 2)
            {
                m_characterIconObj2.SetActive(true);
                m_characterSelectText.alignment = TextAnchor.MiddleRight; 
                // With three characters this reads the number 3, a comma, then the rest of the
                // text.
                m_characterSelectText.text = string.Format("{0},人と練習します", scenarioData.Config.NumberOfCharacters);
            }

            //アセットバンドルからキャラIDと名前対応表を取得
            DataManager.Instance.GetLive2DDatas();
            // Variation content takes the list from the matching variation entry; the ?. yields
            // null when none matches, which the else branch below handles. Other content reads the
            // list from the matching top-level entry.
            characterList = PlayData.Instance.PlayGameInfo.isOrgCase == WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION ? 
                PlayData.Instance.isOrganizationLessonLists.contens.Where(x => x.contentCase == (int)WebApiManager.OrganizationLessonListResponse.ContentCase.VARIATION).SelectMany(x => x.variationContentLists).FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id)?.characterList :
                PlayData.Instance.isOrganizationLessonLists.contens.FirstOrDefault(x => x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;

            // A null list sends the method to the else branch, which shows character 9 as the
            // fallback.
            if (characterList != null)
            {
                //ルール設定に応じて該当キャラクターの画像を差し替え
                if (PlayData.Instance.MyCharacterId > 0)
                {
                    // When MyCharacterId is set, every listed character is appended to both
                    // selection lists in list order, and the matching one is also shown as the
                    // icon.
                    foreach (var item in characterList)
                    {
                        if (item.characterId == PlayData.Instance.MyCharacterId)
                        {
                            SetCharacterIcon(item.characterId, item.characterNameJp);
                            PlayData.Instance.m_selectCharacterName.Add(item.characterNameEn);
                            PlayData.Instance.m_selectCharacterID.Add(item.characterId);
                        }
                        else
                        {
                            PlayData.Instance.m_selectCharacterName.Add(item.characterNameEn);
                            PlayData.Instance.m_selectCharacterID.Add(item.characterId);
                        }
                    }

                    //画像データがWebAPIから取得したデータのみだと消えた時の考慮でモーダルのシナリオから画像を表示するように
                    if (PlayData.Instance.m_playCharacterID == 0)
                    {
                        // Runs when no listed character matched MyCharacterId, since
                        // SetCharacterIcon would have set the id. It shows the scenario's first
                        // default character, and basic[0] needs a list entry with that English
                        // name.
                        var basic = characterList.Where(x => x.characterNameEn == scenarioData.Config.DefaultCharacters[0]).ToArray();
                        SetCharacterIcon(basic[0].characterId, basic[0].characterNameJp);
                    }
                }

                //選択キャラの足りない分を表示用キャラから追加していく
                if (PlayData.Instance.m_selectCharacterName.Count < scenarioData.Config.NumberOfCharacters)
                {
                    foreach (var item in characterList)
                    {
                        for (var i = 0; i < scenarioData.Config.DefaultCharacters.Count; i++)
                        {
                            //シナリオ内の代弁者用キャラを表示
                            if (item.characterNameEn == scenarioData.Config.DefaultCharacters[i])
                            {
                                SetCharacterIcon(item.characterId, item.characterNameJp);
                            }
                        }
                        PlayData.Instance.m_selectCharacterName.Add(item.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(item.characterId);
                    }
                }
            }
            else
            {
                //WebAPIからデータ取得に失敗した時の処理
                //とりあえずアリシアを入れておく
                SetCharacterIcon(9, "Alicia");
                // Records the name and id just set by the fallback call above, so the lists hold
                // id 9.
                PlayData.Instance.m_selectCharacterName.Add(m_characterName.text);
                PlayData.Instance.m_selectCharacterID.Add(PlayData.Instance.m_playCharacterID);
            }
        }
    }

    //キャラクターIDから画像を差し替え
    private void SetCharacterIcon(int charID, string name)
    {
        // Ids 1 to 14 pick sprite id minus one. Any other id, including 0, shows the first sprite.
        switch (charID)
        {
            case 1:
                m_characterImage.sprite = m_CharacterList[0];
                break;
            case 2:
                m_characterImage.sprite = m_CharacterList[1];
                break;
            case 3:
                m_characterImage.sprite = m_CharacterList[2];
                break;
            case 4:
                m_characterImage.sprite = m_CharacterList[3];
                break;
            case 5:
                m_characterImage.sprite = m_CharacterList[4];
                break;
            case 6:
                m_characterImage.sprite = m_CharacterList[5];
                break;
            case 7:
                m_characterImage.sprite = m_CharacterList[6];
                break;
            case 8:
                m_characterImage.sprite = m_CharacterList[7];
                break;
            case 9:
                m_characterImage.sprite = m_CharacterList[8];
                break;
            case 10:
                m_characterImage.sprite = m_CharacterList[9];
                break;
            case 11:
                m_characterImage.sprite = m_CharacterList[10];
                break;
            case 12:
                m_characterImage.sprite = m_CharacterList[11];
                break;
            case 13:
                m_characterImage.sprite = m_CharacterList[12];
                break;
            case 14:
                m_characterImage.sprite = m_CharacterList[13];
                break;
            default:
                m_characterImage.sprite = m_CharacterList[0];
                break;
        }
        // The given id is stored even when the default sprite was used, and SetCharacterInfo later
        // looks this id up in characterList.
        PlayData.Instance.m_playCharacterID = charID;
        m_characterName.text = name;
    }
}
