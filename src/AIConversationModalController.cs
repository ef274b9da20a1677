/*
 * Drives a confirmation modal shown before a lesson starts. On Start it resets the character
 * selection held in PlayData and reads a default character name from the lesson's asset-bundled
 * prompt text. It then fills the selectable character lists, picks the shown icon and displays
 * ticket counts. OK waits for a lesson-start request and picks the next scene from whether a
 * response came back, while Cancel clears the selection and returns to the study home scene. The
 * mic and character buttons fade out, open a sub-page and fade back in; their back actions hide
 * the page and refresh the icon from PlayData.Instance.m_playCharacterID, which only
 * SetCharacterIcon writes here.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Project.Common;
using static Project.Common.WebApiManager;
using Project.Home;
using Project.StudyHome;
using UnityEngine;
using UnityEngine.UI;

public class AIConversationModalController : MonoBehaviour
{
    [SerializeField] private Button m_cancel;
    [SerializeField] private Button m_ok;
    [SerializeField] private Button m_charaBtn;
    [SerializeField] private Button m_micBtn;
    [SerializeField] private Button m_charaBackBtn;
    [SerializeField] private Button m_micBackBtn;
    [SerializeField] private CharacterChangeController m_characterChange;
    [SerializeField] private StudyHomeMicSetting m_micSetting;
    [SerializeField] private GameObject m_useRegularTicket;
    [SerializeField] private GameObject m_useExTicket;
    [SerializeField] private Text m_haveTicket;
    [SerializeField] private GameObject m_haveRegularTicket;
    [SerializeField] private GameObject m_haveExTicket;
    [SerializeField] private Image m_characterImage;
    [SerializeField] private Text m_characterName;
    [SerializeField] private GameObject m_characterIconObj2;
    [SerializeField] private Text m_characterSelectText;
    
    /// <summary>
    /// SetCharacterIcon indexes this array with charID minus 1 for IDs 1 to 14, so it must hold a
    /// sprite at each index that is actually reached.
    /// </summary>
    [SerializeField] private Sprite[] m_CharacterList;
    
    /// <summary>
    /// Created in Start when not assigned in the Inspector, and handed to the mic setting page
    /// before that page loads its settings.
    /// </summary>
    private SettingApiData m_settingApiData;
    private int _exTicket;
    private int _regularTicket;
    /// <summary>
    /// Added as a component in Start; OnClickOKButton reads isOrganizationStartResponse from it
    /// after LessonStart finishes.
    /// </summary>
    private LessonApiData isLessonApiData;
    private SolvitraScenarioManager _scenarioManager;
    /// <summary>
    /// Set by SetDefaultCharacterName, which Start must call before SetCharacterInfoModal, because
    /// that method compares English names in the list against this value.
    /// </summary>
    private string defaultCharacterName;

    void Start()
    {
        // Resetting the ID to 0 lets SetCharacterInfoModal detect afterwards that no list entry
        // matched MyCharacterId.
        PlayData.Instance.m_playCharacterID = 0;
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();
        isLessonApiData = gameObject.AddComponent<LessonApiData>();
        // モーダル内のボタンのイベント登録
        m_cancel.onClick.AddListener(() => OnClickCancelButton());
        // The OK handler runs as a coroutine so it can wait for the lesson-start request before
        // changing scene.
        m_ok.onClick.AddListener(() => StartCoroutine(OnClickOKButton()));
        
        if (m_settingApiData == null)
        {
            m_settingApiData = gameObject.AddComponent<SettingApiData>();
        }

        m_micBtn.onClick.AddListener(() => StartCoroutine(ChangeMicPage()));
        m_charaBtn.onClick.AddListener(() => StartCoroutine(ChangeCharPage()));
        // Only the character page's back button is wired here; the mic page gets its back action
        // in ChangeMicPage through SetBackEvent.
        m_charaBackBtn.onClick.AddListener(()=>StartCoroutine(BackModal(m_characterChange.gameObject)));
        
        //assetバンドルからデフォルトキャラを取得
        SetDefaultCharacterName();
        
        //モーダル内のキャラ情報の設定
        SetCharacterInfoModal();
        
        //チケット情報の表示
        _regularTicket = PlayData.Instance.remainingTicket;
        // The counts are copied into fields first because ShowTicketInfo reads the fields, not
        // PlayData.
        _exTicket = PlayData.Instance.exTicket;
        ShowTicketInfo();
    }

    /// <summary>
    /// デフォルトキャラをセット
    /// </summary>
    private void SetDefaultCharacterName()
    {
        // The bundle name is built from the teaching material ID and the content ID, so IDs 3 and
        // 12 give "org_3_12".
        var atbName = "org_" + PlayData.Instance.isTeachingMaterialsID.ToString() + "_" +
                      PlayData.Instance.isContentID.ToString();
        
        //↑で取得した名前のスクリプトを読込
        Debug.Log("start scenario : " + atbName);
        TextAsset _solvitraAITalkData =
            AssetBundleManager.Instance.GetAssetBundle(atbName).
                LoadAsset<TextAsset>("prompt");
        string text = "";
        Dictionary<int, int> logit_bias = new Dictionary<int, int>();  //辞書を使用

        // When the asset is missing, text stays empty, the read loop below never runs, and an
        // empty string is passed to FromJson.
        if (_solvitraAITalkData != null)
        {
            text = _solvitraAITalkData.text;
            Debug.Log(text);
        }
        else
        {
            Debug.LogWarning("データの読み込みに失敗しました。");
        }

        string trans_text = "";
        StringReader sr = new StringReader(text);
        bool addLogitFlg = false;

        // Lines are copied into trans_text, except the logit_bias block, which is parsed by hand
        // into the dictionary because JsonUtility cannot deserialize a Dictionary.
        while (sr.Peek() != -1) {
          string line = sr.ReadLine();
          if (line.Contains("\"max_count\""))   //int_maxのパースエラー回避
          {
            // Every comma on the line is removed, including a trailing one, so a value written as
            // 1,000 becomes 1000.
            line = line.Replace(",","");
          }
          // The logit_bias key line itself is never copied; if it also holds "}" the block is
          // treated as closed, otherwise the following lines are read as entries until a line
          // containing "}".
          if (line.Contains("\"logit_bias\""))
          {
            if (line.Contains("}"))
            {
              addLogitFlg = false;
            }
            else
            {
              addLogitFlg = true;
            }
          }
          else if (addLogitFlg)
          {
            if (line.Contains("}"))
            {
              addLogitFlg = false;
            }
            else
            {
              //※数値のみ取得した例：tokenID等
              MatchCollection mc = Regex.Matches(line, @"-?[0-9]{1,6}"); 
              logit_bias.Add(int.Parse(mc[0].Value), int.Parse(mc[1].Value));
            }
          }
          else
          {
            // Kept lines are rejoined with CRLF so the text handed to JsonUtility keeps its line
            // structure, minus the removed block.
            trans_text = trans_text + line + "\r\n";
          }
        } 
        //JSON⇒CLS型変換
        var loadPrompt = JsonUtility.FromJson<SolvitraAITalkMainController.LoadData>(trans_text);          
        // The hand-parsed dictionary is attached after deserialization; in this class the loaded
        // data is used only for the default name and the log output.
        loadPrompt.logit_bias = logit_bias;
        if (loadPrompt.defaultCharacter == null)
        {
            // The fallback name is the same one SetCharacterInfoModal shows with icon ID 13 when
            // the content has no character list.
            defaultCharacterName = "John";
        }
        else
        {
            defaultCharacterName = loadPrompt.defaultCharacter;
        }

        Debug.Log("defaultCharacter : " + loadPrompt.defaultCharacter);
        Debug.Log("first.prompt : " + loadPrompt.first.prompt);
        Debug.Log("second.prompt : " + loadPrompt.second.prompt);
        Debug.Log("last_question : " + loadPrompt.first.last_question);
        Debug.Log("max_count : " + loadPrompt.second.max_count);
        Debug.Log("temperature : " + loadPrompt.temperature.ToString());
    }
    
    void Update()
    {
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
    void OnClickCancelButton()
    {
        // Clearing the selection lists keeps names chosen in this modal from carrying over into
        // StudyHome.
        PlayData.Instance.isPageTop = PlayData.Category.Non;
        PlayData.Instance.isPageTopORG = true; //教材ページに戻る
        PlayData.Instance.m_selectCharacterName.Clear();
        PlayData.Instance.m_selectCharacterID.Clear();
        SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
    }

    /// <summary>
    /// OKボタン
    /// </summary>
    IEnumerator OnClickOKButton()
    {
        // The case and ID sent to LessonStart both come from the current PlayGameInfo, the same
        // smallItem id the character lookups use.
        var contentCase = (int)PlayData.Instance.PlayGameInfo.isOrgCase;
        var contentID = PlayData.Instance.PlayGameInfo.smallItem.id;
        
        yield return isLessonApiData.LessonStart(contentCase, contentID);

        // A non-null response opens the talk scene; any other outcome, including a failed request,
        // returns to StudyHome.
        if (isLessonApiData.isOrganizationStartResponse != null)
        {
            SceneChanger.LoadScene(SceneChanger.Scene.SolvitraAITalk,
                SceneChanger.TransType.SolvitraTalkStart);
        }
        else
        {
            SceneChanger.LoadScene(SceneChanger.Scene.StudyHome, SceneChanger.TransType.Loading);
        }
    }

    /// <summary>
    /// マイク設定の表示
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeMicPage()
    {
        FadeManager.FadeOut();
        // The page is swapped only after the fade-out finishes, polled once per frame, so the
        // change is hidden behind the fade.
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        m_micSetting.gameObject.SetActive(true);

        m_micSetting.SetAPI(m_settingApiData);
        // The back event passes the mic page object so that BackModal hides that page before
        // refreshing the character icon.
        m_micSetting.SetBackEvent(() => StartCoroutine(BackModal(m_micSetting.gameObject)), true);

        yield return m_micSetting.SettingLoad();

        FadeManager.FadeIn();
    }

    /// <summary>
    /// キャラクター変更
    /// </summary>
    /// <returns></returns>
    IEnumerator ChangeCharPage()
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // The panel is built before it is activated, so it is already filled when the fade-in
        // starts.
        yield return m_characterChange.CreatePanel();
        m_characterChange.gameObject.SetActive(true);
        FadeManager.FadeIn();
    }

    /// <summary>
    /// モーダルから離れる
    /// </summary>
    /// <param name="page"></param>
    /// <returns></returns>
    IEnumerator BackModal(GameObject page)
    {
        FadeManager.FadeOut();
        while (FadeManager.IsFade())
        {
            yield return null;
        }

        // A null page only skips the hiding step; the icon is still refreshed and the fade-in
        // still runs.
        if (page != null)
        {
            page.gameObject.SetActive(false);
        }

        SetCharacterInfo();
        FadeManager.FadeIn();
    }

    /// <summary>
    /// モーダル⇒チャットスキップ時のキャラ情報の設定
    /// </summary>
    private void SetCharacterInfo()
    {
        // The current smallItem id must match a content entry. If its characterList is missing or
        // does not hold m_playCharacterID, the current icon is kept.
        var characterLists = PlayData.Instance.isOrganizationLessonLists.contens
            .FirstOrDefault(x=>x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;

        var chara = characterLists?.FirstOrDefault(x=>x.characterId == PlayData.Instance.m_playCharacterID);
        if (chara == null)
        {
            return;
        }

        SetCharacterIcon(
            PlayData.Instance.m_playCharacterID,
            chara.characterNameJp);
            
        // This is the only place in this class that writes the English name to
        // m_playCharacterNameEn.
        PlayData.Instance.m_playCharacterNameEn = chara.characterNameEn;
        
    }

    /// <summary>
    /// モーダル内のキャラ情報の設定
    /// </summary>
    private void SetCharacterInfoModal()
    {
        //キャラ名Dictionary
        Dictionary<string, string> live2DDatas = DataManager.Instance.GetLive2DDatas();
        // As in SetCharacterInfo, a content entry must match the current smallItem id, or reading
        // characterList throws.
        var characterLists = PlayData.Instance.isOrganizationLessonLists.contens
            .FirstOrDefault(x=>x.contentID == PlayData.Instance.PlayGameInfo.smallItem.id).characterList;

        //キャラクターリストがnullの場合、先生キャラを表示
        if (characterLists != null)
        {
            // With a saved character, every list entry is appended in list order, and the entry
            // matching MyCharacterId also sets the icon.
            if (PlayData.Instance.MyCharacterId > 0)
            { 
                foreach (var charaList in characterLists)
                {
                    if (charaList.characterId == PlayData.Instance.MyCharacterId)
                    {
                        SetCharacterIcon(charaList.characterId, charaList.characterNameJp);
                            
                        PlayData.Instance.m_selectCharacterName.Add(charaList.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(charaList.characterId);
                    }
                    else
                    {
                        PlayData.Instance.m_selectCharacterName.Add(charaList.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(charaList.characterId);
                    }
                }

                // m_playCharacterID is still 0 only when no list entry matched MyCharacterId. The
                // default name must then be present in the list, or defaultCharacters[0] throws.
                if (PlayData.Instance.m_playCharacterID == 0)
                {
                    var defaultCharacters = characterLists.Where(x=>x.characterNameEn == defaultCharacterName).ToArray();
                    SetCharacterIcon(defaultCharacters[0].characterId, defaultCharacters[0].characterNameJp);
                }
            }
            else
            {
                // Without a saved character, the icon comes from the entry whose English name
                // equals defaultCharacterName. Its ID is parsed from live2DDatas under that name,
                // not taken from the entry's characterId. If no entry matches, no icon is set and
                // m_playCharacterID stays 0.
                foreach (var charaList in characterLists)
                {
                    if (charaList.characterNameEn == defaultCharacterName)
                    {
                        SetCharacterIcon(int.Parse(live2DDatas[charaList.characterNameEn]), charaList.characterNameJp);
                            
                        PlayData.Instance.m_selectCharacterName.Add(charaList.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(charaList.characterId);
                    }
                    else
                    {
                        PlayData.Instance.m_selectCharacterName.Add(charaList.characterNameEn);
                        PlayData.Instance.m_selectCharacterID.Add(charaList.characterId);
                    }
                }
            }
        }
        else
        {
            // SetCharacterIcon runs first, so the name and ID added next are the label text and ID
            // 13 it has just assigned.
            SetCharacterIcon(13, "John");
            PlayData.Instance.m_selectCharacterName.Add(m_characterName.text);
            PlayData.Instance.m_selectCharacterID.Add(PlayData.Instance.m_playCharacterID);
        }
    }

    /// <summary>
    /// チケット情報の表示
    /// </summary>
    private void ShowTicketInfo()
    {
        // The EX ticket marker is shown only when regular tickets are at or below zero and EX
        // tickets are above zero, so 0 and 2 show EX while 1 and 2 show regular.
        if (_regularTicket <= 0 && _exTicket > 0)
        {
            m_useExTicket.SetActive(true);
            m_useRegularTicket.SetActive(false);
        }
        else
        {
            m_useExTicket.SetActive(false);
            m_useRegularTicket.SetActive(true);
        }
        
        if (_exTicket > 0)
        {
            //内容確認モーダルでの配置調整
            var exTicketPos = m_haveTicket.transform.localPosition;
            // Start calls this method once, so the 34-unit shift to the left is applied once for
            // each time the modal is opened.
            m_haveTicket.transform.localPosition = new Vector3(exTicketPos.x-34, exTicketPos.y, exTicketPos.z);
            var exRegularTicketPos = m_haveRegularTicket.transform.localPosition;
            m_haveRegularTicket.transform.localPosition = new Vector3(exRegularTicketPos.x-34, exRegularTicketPos.y, exRegularTicketPos.z);
            
            m_haveExTicket.SetActive(true);
            m_haveRegularTicket.GetComponentInChildren<Text>().text = _regularTicket.ToString();
            m_haveExTicket.GetComponentInChildren<Text>().text = _exTicket.ToString();
        }
        else
        {
            m_haveRegularTicket.GetComponentInChildren<Text>().text = _regularTicket.ToString();
        }
    }

    /// <summary>
    /// モーダル内のキャラ情報の設定
    /// </summary>
    /// <param name="charID"></param>
    private void SetCharacterIcon(int charID, string characterName)
    {
        // IDs 1 to 14 select the sprite at index ID minus 1, so 13 shows m_CharacterList[12]. Any
        // other ID keeps the current sprite, yet the name and m_playCharacterID are still updated.
        switch (charID)
        {
            case 1 :
                m_characterImage.sprite = m_CharacterList[0];
                break;
            case 2 :
                m_characterImage.sprite = m_CharacterList[1];
                break;
            case 3 :
                m_characterImage.sprite = m_CharacterList[2];
                break;
            case 4 :
                m_characterImage.sprite = m_CharacterList[3];
                break;
            case 5 :
                m_characterImage.sprite = m_CharacterList[4];
                break;
            case 6 :
                m_characterImage.sprite = m_CharacterList[5];
                break;
            case 7 :
                m_characterImage.sprite = m_CharacterList[6];
                break;
            case 8 :
                m_characterImage.sprite = m_CharacterList[7];
                break;
            case 9 :
                m_characterImage.sprite = m_CharacterList[8];
                break;
            case 10 :
                m_characterImage.sprite = m_CharacterList[9];
                break;
            case 11 :
                m_characterImage.sprite = m_CharacterList[10];
                break;
            case 12 :
                m_characterImage.sprite = m_CharacterList[11];
                break;
            case 13 :
                m_characterImage.sprite = m_CharacterList[12];
                break;
            case 14 :
                m_characterImage.sprite = m_CharacterList[13];
                break;
            default:
                break;
        }

        m_characterName.text = characterName;
        PlayData.Instance.m_playCharacterID = charID;
    }
}
