/*
 * Shows a help image chosen from the active scene and the current play state, and lets the player
 * close it or mark it as not to be shown again. Initialize wires the close button and the "don't
 * show" toggle, and it must run before any SetUp call so the toggle listener is in place.
 * SetUp(bool) works out m_helpType from the scene name, HomeManager's current page and PlayData,
 * then loads the matching texture through SetHelpTexture. The toggle handler stores a redisplay
 * flag under m_helpType, so it acts on whatever type the last SetUp(bool) picked.
 */
using Project.Common;
using static Project.Common.WebApiManager;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupHowToPlayController: PopupBase
{
    [SerializeField]
    public ImageEx m_helpContent;
    [SerializeField]
    private UguiInfoComponent m_notShowToggle;
    [SerializeField]
    public LayoutUGUIButton m_closeButton;

    /// <summary>
    /// Help type picked by SetUp(bool) and read later by the toggle handler.
    /// SetUp(PlayData.HelpType) never assigns it.
    /// </summary>
    PlayData.HelpType m_helpType;

    //==========================
    // PopupBase abstract func
    //==========================

    public override void Initialize()
    {
        // Both listeners live for the popup's lifetime, so calling Initialize twice would register
        // each handler twice.
        m_closeButton.onClick.AddListener(CloseButton_OnClick);
        m_notShowToggle.GetComponent<Toggle>().onValueChanged.AddListener(NotShowToggle_OnValueChanged);
    }

    /// <summary>
    /// isForced controls the toggle: when true the toggle view is switched to its "non" state, and
    /// otherwise the toggle is turned on. The branches below only assign m_helpType; any path that
    /// assigns nothing leaves the value from an earlier call, or the enum default on first use.
    /// </summary>
    public void SetUp( bool isForced )
    {
        // 今のシーンに応じてだす説明のタイプが変わる
        string sceneName = SceneManager.GetActiveScene().name;

        // Pages not listed in this switch leave m_helpType unchanged rather than falling back to a
        // default.
        if(sceneName.Equals("Home"))
        {
            switch(HomeManager.Instance().GetNowPage())
            {
                case HomeManager.PageType.Home: m_helpType = PlayData.HelpType.Home; break;
                case HomeManager.PageType.Study: m_helpType = PlayData.HelpType.Study; break;
                case HomeManager.PageType.SayItSelect: m_helpType = PlayData.HelpType.SayIt; break;
                case HomeManager.PageType.SpeachTraining: m_helpType = PlayData.HelpType.SpeechTraining; break;
                case HomeManager.PageType.RolePlay: m_helpType = PlayData.HelpType.RolePlay; break;
                case HomeManager.PageType.MiniGameSelect:
                    // A single select page serves two games, so the help image depends on which
                    // mini game type is currently selected in PlayData.
                    if(PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Phonics)
                        m_helpType = PlayData.HelpType.PhonicsGame;
                    else
                        m_helpType = PlayData.HelpType.SentenceGame;
                    break;
                // All three FG pages share one help image.
                case HomeManager.PageType.MiniGameFGSelect:
                case HomeManager.PageType.MiniGameFGPattern:
                case HomeManager.PageType.MiniGameFGPack:
                    m_helpType = PlayData.HelpType.LightningGame;
                    break;
                case HomeManager.PageType.Factory: m_helpType = PlayData.HelpType.Factory; break;
                case HomeManager.PageType.Edit: m_helpType = PlayData.HelpType.Design; break;

                // ミッション機能 ここから==========
                case HomeManager.PageType.Friend: m_helpType = PlayData.HelpType.Friend; break;
                case HomeManager.PageType.Guild: m_helpType = PlayData.HelpType.Guild; break;
                // ミッション機能 ここまで==========
            }
        }
        else if (sceneName.Equals("PhonicsGame"))
        {
            // The isOrganization flag splits teacher-side and student-side help in each game
            // scene.
            if (PlayData.Instance.isOrganization)
            {
                // 先生の場合
                m_helpType = PlayData.HelpType.PhonicsGameORG;

            }
            else
            {
                //生徒側
                m_helpType = PlayData.HelpType.PhonicsGame;
            }



        }
        else if(sceneName.Equals("SentenceGame"))
        {

            if (PlayData.Instance.isOrganization)
            {
                // 先生の場合
                m_helpType = PlayData.HelpType.SentenceGameORG;
            }
            else
            {
                //生徒側
                m_helpType = PlayData.HelpType.Pictogram;
            }


        }
        else if (sceneName.Equals("LightningGame"))
        {
            if (PlayData.Instance.isOrganization)
            {
                // 授業
                m_helpType = PlayData.HelpType.LightningGameORG;

            }
            else
            {
                // 生徒側
                m_helpType = PlayData.HelpType.LightningGame;

            }

        }
        else if(sceneName.Equals("Result"))
        {

            // Both sides get the same help type here; the split only mirrors the other scenes.
            if (PlayData.Instance.isOrganization)
            {
                //講師
                m_helpType = PlayData.HelpType.LightningGameResult;
                
            }
            else
            {
                // 生徒
                m_helpType = PlayData.HelpType.LightningGameResult;
            }

        }
        else
        {
            // Mic is the fallback for every other scene. It stays in place for non-organization
            // play and for any lesson type or mode not matched below.
            m_helpType = PlayData.HelpType.Mic;

            if (PlayData.Instance.isOrganization)
            {
                //講師側
                OrganizationLessonListResponse.ContentCase lessonType = PlayData.Instance.PlayGameInfo.isOrgCase;
                // The lesson content type comes from the current game info. The nested switches
                // narrow by LPT mode or say-it mode, but every listed mode within a case maps to
                // the same help type.
                switch (lessonType)
                {
                    // シミュレーション
                    case OrganizationLessonListResponse.ContentCase.SIMULATION:
                        // Only the Learn, Practice and Try modes are listed, so any other LPT
                        // value keeps Mic.
                        switch (PlayData.Instance.LPTMode)
                        {
                            case PlayData.LPT.Learn:
                                m_helpType = PlayData.HelpType.SimulationORG;
                                break;
                            case PlayData.LPT.Practice:
                                m_helpType = PlayData.HelpType.SimulationORG;
                                break;
                            case PlayData.LPT.Try:
                                m_helpType = PlayData.HelpType.SimulationORG;
                                break;
                        }
                        break;
                    // 説明
                    case OrganizationLessonListResponse.ContentCase.INTRODUCTION:
                        m_helpType = PlayData.HelpType.IntroductionORG;

                        break;
                    // Reading
                    case OrganizationLessonListResponse.ContentCase.READING:
                        // Practice is not listed here. For example, a READING lesson in
                        // LPT.Practice skips both cases and leaves m_helpType as Mic.
                        switch (PlayData.Instance.LPTMode)
                        {
                            case PlayData.LPT.Learn:
                                m_helpType = PlayData.HelpType.ReadingORG;
                                break;
                            case PlayData.LPT.Try:
                                m_helpType = PlayData.HelpType.ReadingORG;
                                break;
                        }
                        break;


                    // 「Picture」 イメージに合う単語を言おう
                    case OrganizationLessonListResponse.ContentCase.PICTURE:
                        // Check, Repeat and Quiz all give PictureORG. Any other say-it mode keeps
                        // Mic, and the same pattern repeats for the NUMBER, PRONUNCIATION,
                        // TRANSLATION and TOEICQUIZ2 cases.
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.PictureORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.PictureORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.PictureORG;
                                break;
                        }
                        break;
                        
                    // 「Number」 イメージに合う単語を言おう
                    case OrganizationLessonListResponse.ContentCase.NUMBER:
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.NumberORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.NumberORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.NumberORG;
                                break;
                        }
                        break;
                        
                    // 「Pronunciation」 発音強勢を表示する
                    case OrganizationLessonListResponse.ContentCase.PRONUNCIATION:
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.PronunciationORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.PronunciationORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.PronunciationORG;
                                break;
                        }
                        break;



                    // 「Translation（Words）」    単語を発声し、その訳語を選択する
                    case OrganizationLessonListResponse.ContentCase.TRANSLATION_Words:
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.TranslationWordORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.TranslationWordORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.TranslationWordORG;
                                break;
                        }
                        break;
                    // 「Translation（Sentence）」    文を発声し、その訳文を選択する
                    case OrganizationLessonListResponse.ContentCase.TRANSLATION_Sentences:
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.TranslationSentenceORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.TranslationSentenceORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.TranslationSentenceORG;
                                break;
                        }
                        break;


                    // ToeicQuiz1
                    case OrganizationLessonListResponse.ContentCase.TOEICQUIZ1:
                        // TOEICQUIZ1 ignores the say-it mode, unlike TOEICQUIZ2 below, which only
                        // assigns for the three listed modes.
                        m_helpType = PlayData.HelpType.ToeicQuizORG;

                        break;
                    // ToeicQuiz2
                    case OrganizationLessonListResponse.ContentCase.TOEICQUIZ2:
                        switch (PlayData.Instance.SelectedSayItMode)
                        {
                            // 「Check」 みんなが単語を言った時に出てくる画面。
                            case PlayData.SayItMode.Check:
                                m_helpType = PlayData.HelpType.ToeicQuizORG;
                                break;
                            // 「Repeat」 この単語を言ってみよう！という画面
                            case PlayData.SayItMode.Repeat:
                                m_helpType = PlayData.HelpType.ToeicQuizORG;
                                break;
                            // 「Quiz」音声を聞いて単語を選択する
                            case PlayData.SayItMode.Quiz:
                                m_helpType = PlayData.HelpType.ToeicQuizORG;
                                break;
                        }
                        break;




                    // ここからロールプレイ
                    case OrganizationLessonListResponse.ContentCase.ROLEPLAYING:
                        switch (PlayData.Instance.LPTMode)
                        {
                            case PlayData.LPT.Learn:
                                m_helpType = PlayData.HelpType.RolePlayingORG;
                                break;
                            case PlayData.LPT.Practice:
                                m_helpType = PlayData.HelpType.RolePlayingORG;
                                break;
                            case PlayData.LPT.Try:
                                m_helpType = PlayData.HelpType.RolePlayingORG;
                                break;
                        }
                        break;


                    // 模擬面接
                    case OrganizationLessonListResponse.ContentCase.INTERVIEW:
                        m_helpType = PlayData.HelpType.InterviewORG;
                        break;
                    // 文スクランブル
                    case OrganizationLessonListResponse.ContentCase.SENTENCESCRAMBLE:
                    // Phonicsフェスティバル　a--z
                    case OrganizationLessonListResponse.ContentCase.PHONICSFESTIVAL:
                    // LightningChallenge
                    case OrganizationLessonListResponse.ContentCase.LIGHTNING:
                        // The mini-game content types only log a message and leave m_helpType as
                        // Mic.
                        Debug.Log("ミニゲーム系はここの処理には来ないはず");
                        break;
                    default:
                        break;
                }
            }
        }

        // The log runs after every branch, so it shows the type that was actually chosen,
        // including a leftover or default value.
        Debug.Log( "HelpType = " + m_helpType.ToString() );

        // Setting isOn to true raises onValueChanged when the toggle was off. The Initialize
        // listener then plays a sound and stores redisplay as false for the type just chosen,
        // which is why m_helpType must be assigned before this line.
        if(isForced) m_notShowToggle.View.StartAnimGoStop("non");
        else m_notShowToggle.GetComponent<Toggle>().isOn = true;

        // Uses the field rather than a local, so the texture and any later toggle change refer to
        // the same help type.
        SetHelpTexture( m_helpType );


    }


    //HOMEでのヘルプ系
    public void SetUp(PlayData.HelpType helpType)
    {
        // Home help always puts the toggle in its "non" state and does not update m_helpType, so
        // later toggle changes still use the type from the last SetUp(bool).
        m_notShowToggle.View.StartAnimGoStop("non");
        SetHelpTexture( helpType);
    }

    public void SetHelpTexture( PlayData.HelpType helpType )
    {
        // The enum value is cast to int as the lookup key. The result is cast to Texture2D, so the
        // lookup must return a Texture2D or null.
        Texture2D tex = (Texture2D)DataManager.Instance.GetHelpTexure((int)helpType);
        // When no texture is found, the image keeps its previous sprite. Otherwise a new sprite
        // covering the whole texture, with a centered pivot, is created on every call.
        if(tex != null) m_helpContent.sprite = Sprite.Create(tex, new Rect(0f, 0f,tex.width,tex.height), new Vector2(0.5f, 0.5f));
    }

    //============================
    // UI events
    //============================


    private void NotShowToggle_OnValueChanged( bool value )
    {
        // Plays the button sound on every value change, including one caused by SetUp(bool)
        // setting isOn in code.
        SoundManager.Instance.PlaySE( SoundManager.AudioData.ButtonSelect, false );
        Debug.Log( value ? "チェックを外した" : "チェックを付けた" );
        // The stored flag is the inverse of the toggle: turning the toggle on records false for
        // m_helpType, and turning it off records true.
        PlayData.Instance.SetHelpRedisplay( (int)m_helpType, !value );
    }

    private void CloseButton_OnClick()
    {
        SoundManager.Instance.PlaySE( SoundManager.AudioData.ButtonSelect, false );
        // The popup is released only in the callback passed to ClosePopup, after the close step
        // has finished.
        ClosePopup(() => { PopupManager.ReleasePopupHowToPlay(); });
    }
}
