/*
 * Drives the shared header layer that sits over the home pages: the title banner, the back button,
 * and a pop-out navigation table that offers a guild menu, a say-it menu or a help menu depending
 * on the page. Start fills the title label table, wires every button and toggle, and attaches the
 * interior components. ChangeTitle and ChangeMenuButtonView are then called with each new page to
 * pick the title animation, show or hide the back button, and choose which menu the table offers.
 * Opening a menu moves the table under the main UI root and adds a dimming filter; closing plays
 * out animations whose end callback, CloseMenu, removes the filter and moves the table back under
 * this object. BackButton_OnClick runs any one-shot action given to SetEvent, then maps the page
 * HomeManager reports as current to its parent page and jumps there.
 */
using System;
using System.Collections.Generic;
using Project.Common;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;

namespace Project.Home
{
    /// <summary>
    /// Start dereferences the back button, the three toggles and the menu buttons without null
    /// checks, so each must be assigned in the prefab; only m_title is null-checked, and only in
    /// ChangeTitle.
    /// </summary>
    public class CommonBgController : PrefabObjectBase
    {
        /// <summary>
        /// Title banner. ChangeTitle starts each of its ImageView children on the page label it
        /// picks, and OpenTitle and CloseTitle play its in and out animations.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_title;

        /// <summary>
        /// Start takes this object's LayoutUGUIButton component for the click handler; its View is
        /// animated in and out by ChangeTitle and BackButton_OnClick.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_backButton;
        [SerializeField]
        public UguiInfoComponent m_restoreButton;
        /// <summary>
        /// One table shared by the guild, say-it and help menus. ChangeMenyuType picks what its
        /// AbsoluteLayout children show, and it is reparented between this object and the main UI
        /// root as menus open and close.
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_navMenuTable;

        //テーブル
        //ギルドメニュー
        [SerializeField]
        public UguiInfoComponent m_guildMenuBase;
        /// <summary>
        /// Start sets this toggle on before adding its listener, so the initial value does not run
        /// the handler.
        /// </summary>
        [SerializeField]
        public Toggle m_guildMenuToggle;
        [SerializeField]
        public LayoutUGUIButton m_guildMissionButton;
        [SerializeField]
        public LayoutUGUIButton m_guildMemberButton;
        [SerializeField]
        public LayoutUGUIButton m_guildWithdrawalButton;
        [SerializeField]
        public LayoutUGUIButton m_unconfirmedQuestButton;
        [SerializeField]
        public LayoutUGUIButton m_guildInfoButton;
        /// <summary>
        /// Whether the guild table is open. The toggle handler flips it, so it has to stay in step
        /// with what the table shows on screen.
        /// </summary>
        bool isGuildMenuOpen = false;

        //言えるかかるテスト
        [SerializeField]
        public UguiInfoComponent m_sayItMenuBase;
        /// <summary>
        /// Start sets this on when m_isInquiryNew is false and off when it is true, in both cases
        /// before the listener is added.
        /// </summary>
        [SerializeField]
        public Toggle m_sayItMenuToggle;
        [SerializeField]
        public LayoutUGUIButton m_sayItHelpButton;
        [SerializeField]
        public LayoutUGUIButton m_sayItOriginalPackButton;
        /// <summary>
        /// Open state of the say-it table, flipped by its toggle handler in the same way as the
        /// guild flag.
        /// </summary>
        bool isSayItMenuOpen = false;

        //オリパ言える言えないテスト
        [SerializeField]
        public UguiInfoComponent m_helpMenuBase;
        /// <summary>
        /// Set by Start from m_isInquiryNew, like the say-it toggle. ChangeMenuButtonView also
        /// drives it for the two book pages.
        /// </summary>
        [SerializeField]
        public Toggle m_helpMenuToggle;
        [SerializeField]
        public LayoutUGUIButton m_helpButton;
        /// <summary>
        /// Open state of the table driven by the help toggle, used by the book pages.
        /// </summary>
        bool isHelpMenuOpen = false;

        [SerializeField]
        public LayoutUGUIButton m_howToPlayButton;

        [SerializeField]
        public GameObject m_newIconPos;
        /// <summary>
        /// When true, Start sets the say-it and help toggles off and shows the Contact title
        /// instead of the Home one.
        /// </summary>
        [SerializeField]
        public bool m_isInquiryNew;

        /// <summary>
        /// Cached in Start from HomeManager.Instance(). BackButton_OnClick checks the live instance
        /// for null before it reaches the code that uses this cache.
        /// </summary>
        private HomeManager m_homeManager;

        /// <summary>
        /// Maps each title to the animation label its title images play. It is filled in Start, so
        /// ChangeTitle works only after Start has run.
        /// </summary>
        private Dictionary<TitleName, string> m_animLabel;

        /// <summary>
        /// True while ChangeTitle has the back button shown, so the out animation is played once
        /// when moving to a page without one, not on every later page change.
        /// </summary>
        private bool isPreviewBackButton = false;

        /// <summary>
        /// Shared by all three toggle handlers. When it is false, the next handler call plays no
        /// sound and sets it back to true. This is how ChangeMenuButtonView keeps the toggle change
        /// it forces silent.
        /// </summary>
        private bool isPlaySE = false;

        /// <summary>
        /// Each label in m_animLabel is the title's position here as two digits. For example,
        /// Training is the twentieth member and gets "19", and Non gets "non". The labels are
        /// written out by hand in Start, so inserting a member here does not renumber them.
        /// </summary>
        public enum TitleName
        {
            News,
            PresentBox,
            Mission,
            Friend,
            Guild,
            GuildMember,
            OfficialGuild,
            GuildMission,
            Record,
            Factory,
            Inventory,
            Study,
            Menu,
            Inheritance,
            Contact,
            VocabularyBook,
            SentenceBook,
            Quest,
            Story,
            Training,
            MiniGame,
            MiniLesson,
            Special,
            Profile,
            Setting,
            MichrophoneSetting,
            TermsPolicy,
            License,
            Credit,
            Collections,
            PremiumPlan,
            Policy,
            Help,
            StudyMap,
            Non
        }

        /// <summary>
        /// Identifies the guild table entry that was pressed. The lambdas added in Start pass it to
        /// GuildMenuButton_OnClick.
        /// </summary>
        public enum GuildMenu
        {
            mission,
            member,
            withdrawal,
            unconfirm,
            info
        }

        /// <summary>
        /// ChangeMenyuType turns the integer value into the table label as two digits: Guild gives
        /// "00" and Help gives "03", while Non gives "non". Reordering the members changes which
        /// table content is shown.
        /// </summary>
        private enum MenuType
        {
            Guild,
            SayIt,
            OriginalPack,
            Help,
            Non
        }

        /// <summary>
        /// Entries of the say-it table, passed from the button lambdas in Start to
        /// SayItMenuButton_OnClick.
        /// </summary>
        private enum SayItMenu
        {
            Help,
            OriginalPack
        }
        
        /// <summary>
        /// Set in Start to a component added to this object and handed on to ShopEditManager. It is
        /// not serialized.
        /// </summary>
        [NonSerialized]
        public InteriorController isInteriorController = null;

        /// <summary>
        /// Dimming overlay that exists only while a menu table is open. CreateFilter builds it and
        /// RemoveFilter destroys it.
        /// </summary>
        private GameObject m_blackFilter;

        /// <summary>
        /// One-shot action from SetEvent. Both paths of BackButton_OnClick invoke it and then clear
        /// it.
        /// </summary>
        private UnityEvent m_backButtonEvent;

        // Use this for initialization
        void Start()
        {
            // Must stay before the ChangeTitle call below, which reads the current page through
            // this cache.
            m_homeManager = HomeManager.Instance();
            m_animLabel = new Dictionary<TitleName, string>();

            // Each value is the title's enum position as two digits. Dictionary.Add throws on a
            // duplicate key, so each title may be added only once.
            m_animLabel.Add(TitleName.News, "00");
            m_animLabel.Add(TitleName.PresentBox, "01");
            m_animLabel.Add(TitleName.Mission, "02");
            m_animLabel.Add(TitleName.Friend, "03");
            m_animLabel.Add(TitleName.Guild, "04");
            m_animLabel.Add(TitleName.GuildMember, "05");
            m_animLabel.Add(TitleName.OfficialGuild, "06");
            m_animLabel.Add(TitleName.GuildMission, "07");
            m_animLabel.Add(TitleName.Record, "08");
            m_animLabel.Add(TitleName.Factory, "09");
            m_animLabel.Add(TitleName.Inventory, "10");
            m_animLabel.Add(TitleName.Study, "11");
            m_animLabel.Add(TitleName.Menu, "12");
            m_animLabel.Add(TitleName.Inheritance, "13");
            m_animLabel.Add(TitleName.Contact, "14");
            m_animLabel.Add(TitleName.VocabularyBook, "15");
            m_animLabel.Add(TitleName.SentenceBook, "16");
            m_animLabel.Add(TitleName.Quest, "17");
            m_animLabel.Add(TitleName.Story, "18");
            m_animLabel.Add(TitleName.Training, "19");
            m_animLabel.Add(TitleName.MiniGame, "20");
            m_animLabel.Add(TitleName.MiniLesson, "21");
            m_animLabel.Add(TitleName.Special, "22");
            m_animLabel.Add(TitleName.Profile, "23");
            m_animLabel.Add(TitleName.Setting, "24");
            m_animLabel.Add(TitleName.MichrophoneSetting, "25");
            m_animLabel.Add(TitleName.TermsPolicy, "26");
            m_animLabel.Add(TitleName.License, "27");
            m_animLabel.Add(TitleName.Credit, "28");
            m_animLabel.Add(TitleName.Collections, "29");
            m_animLabel.Add(TitleName.PremiumPlan, "30");
            m_animLabel.Add(TitleName.Policy, "31");
            m_animLabel.Add(TitleName.Help, "32");
            m_animLabel.Add(TitleName.StudyMap, "33");
            m_animLabel.Add(TitleName.Non, "non");

            // The handler is read from the LayoutUGUIButton on the back button's object, not from
            // the UguiInfoComponent field itself.
            m_backButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(() =>
            {
                BackButton_OnClick();
            });

            // The initial value is set before the listener is added, so no handler or sound runs
            // at start-up.
            m_guildMenuToggle.isOn = true;
            m_guildMenuToggle.onValueChanged.AddListener((value) =>
            {
                GuildMenuToggle_OnValueChanged(value);
            });

            m_guildMissionButton.onClick.AddListener(() =>
            {
                GuildMenuButton_OnClick(GuildMenu.mission);
            });

            m_guildMemberButton.onClick.AddListener(() =>
            {
                GuildMenuButton_OnClick(GuildMenu.member);
            });

            m_guildWithdrawalButton.onClick.AddListener(() =>
            {
                GuildMenuButton_OnClick(GuildMenu.withdrawal);
            });

            m_unconfirmedQuestButton.onClick.AddListener(() =>
            {
                GuildMenuButton_OnClick(GuildMenu.unconfirm);
            });

            m_guildInfoButton.onClick.AddListener(() =>
            {
                GuildMenuButton_OnClick(GuildMenu.info);
            });


            // An inquiry start leaves the say-it toggle off instead of on. Either way the listener
            // is added afterwards, so setting the value here runs nothing.
            if(m_isInquiryNew == false)
            {
                m_sayItMenuToggle.isOn = true;
            }
            else
            {
                m_sayItMenuToggle.isOn = false;
            }
            m_sayItMenuToggle.onValueChanged.AddListener((value) =>
            {
                SayItMenuToggle_OnValueChanged(value);
            });

            m_sayItHelpButton.onClick.AddListener(() =>
            {
                SayItMenuButton_OnClick(SayItMenu.Help);
            });

            m_sayItOriginalPackButton.onClick.AddListener(() =>
            {
                SayItMenuButton_OnClick(SayItMenu.OriginalPack);
            });

            // Same start-up rule as the say-it toggle: the value comes from m_isInquiryNew and is
            // set before the listener is attached.
            if (m_isInquiryNew == false)
            {
                m_helpMenuToggle.isOn = true;
            }
            else
            {
                m_helpMenuToggle.isOn = false;
            }
            m_helpMenuToggle.onValueChanged.AddListener((value) =>
            {
                HelpMenuToggle_OnValueChanged(value);
            });

            m_helpButton.onClick.AddListener(() =>
            {
                HelpMenuButton_OnClick();
            });

            m_howToPlayButton.onClick.AddListener(() =>
            {
                HowToPlayButton_OnClick();
            });

            // Uses m_animLabel and m_homeManager, both set earlier in this method. The Contact
            // title is used when m_isInquiryNew is true.
            if(m_isInquiryNew == false)
            {
                ChangeTitle(HomeManager.PageType.Home);
            }
            else
            {
                ChangeTitle(HomeManager.PageType.Contact);
            }

            //インテリア用コンポーネント
            isInteriorController = gameObject.AddComponent<InteriorController>();
            // The same component is shared with ShopEditManager, and a view component for it is
            // also added to this object.
            ShopEditManager.Instance.isInteriorController = isInteriorController;
            ShopEditManager.Instance.isInteriorViewController = gameObject.AddComponent<InteriorViewController>();
            
            // Starts the table on the "non" label until ChangeMenuButtonView picks a menu for a
            // page.
            ChangeMenyuType(MenuType.Non);
        }

        /// <summary>
        /// Plays the title's in animation through PlayAnimation.
        /// </summary>
        public void OpenTitle()
        {
            PlayAnimation(m_title, true);
        }

        /// <summary>
        /// Plays the title's out animation through PlayAnimation.
        /// </summary>
        public void CloseTitle()
        {
            PlayAnimation(m_title, false);
        }

        /// <summary>
        /// Runs an animation pair on the target's layout: the open case starts "st_wait_k01" then
        /// "st_stop", and the close case starts "go_out" then "st_out". The target's View must be
        /// an AbsoluteLayout; otherwise the cast gives null and the call throws.
        /// </summary>
        private void PlayAnimation(UguiInfoComponent target, bool isOpen)
        {

            AbsoluteLayout al = target.View as AbsoluteLayout;

            if (isOpen)
            {
                al.StartAnimGoStop("st_wait_k01", "st_stop");
            }
            else
            {
                al.StartAnimGoStop("go_out", "st_out");
            }
        }

        /// <summary>
        /// Replaces any earlier action rather than adding to it. The action runs on the next back
        /// press only, because BackButton_OnClick clears it after invoking it.
        /// </summary>
        public void SetEvent(UnityAction action)
        {
            m_backButtonEvent = new UnityEvent();
            m_backButtonEvent.AddListener(action);
        }

        /// <summary>
        /// Picks the title label for the new page, opens or closes the banner, plays the label on
        /// each title image, and shows or hides the back button. Pages with no case, Home included,
        /// fall to the default and get "non".
        /// </summary>
        public void ChangeTitle(HomeManager.PageType newPage)
        {
            string label = "non";

            switch (newPage)
            {
                case HomeManager.PageType.Inventory:
                    label = m_animLabel[TitleName.Inventory];
                    break;
                // 勉強
                case HomeManager.PageType.Study:
                    label = m_animLabel[TitleName.Study];
                    break;
                // Several sub-pages share one title. For example, QuestSelect shows the same label
                // as Quest, "17".
                case HomeManager.PageType.Quest:
                case HomeManager.PageType.QuestSelect:
                    label = m_animLabel[TitleName.Quest];
                    break;
                // Every training sub-page, from say-it to role play and mini lesson, shows the
                // Training label "19".
                case HomeManager.PageType.Training:
                case HomeManager.PageType.SayItSelect:
                case HomeManager.PageType.SayItSelectPack:
                case HomeManager.PageType.SpeachTraining:
                case HomeManager.PageType.SpeachTrainingGenre:
                case HomeManager.PageType.SpeachTrainingSelect:
                case HomeManager.PageType.SpeachTrainingTopic:
                case HomeManager.PageType.RolePlay:
                case HomeManager.PageType.RolePlaySelect:
                case HomeManager.PageType.SpeakingCheck:
                case HomeManager.PageType.OPPT:
                case HomeManager.PageType.MiniLesson:
                    label = m_animLabel[TitleName.Training];
                    break;
                case HomeManager.PageType.MiniGame:
                case HomeManager.PageType.MiniGameSelect:
                case HomeManager.PageType.MiniGameFGSelect:
                case HomeManager.PageType.MiniGameFGPattern:
                case HomeManager.PageType.MiniGameFGPack:
                    label = m_animLabel[TitleName.MiniGame];
                    break;
                case HomeManager.PageType.Special:
                case HomeManager.PageType.SpecialSelect:
                    label = m_animLabel[TitleName.Special];
                    break;
                case HomeManager.PageType.Story:
                case HomeManager.PageType.EpisodeSelect:
                    label = m_animLabel[TitleName.Story];
                    break;
                // ファクトリー
                case HomeManager.PageType.Factory:
                    label = m_animLabel[TitleName.Factory];
                    break;
                // ⇒メニュー
                case HomeManager.PageType.Menu:
                    label = m_animLabel[TitleName.Menu];
                    break;
                // ⇒設定
                case HomeManager.PageType.Option:
                    label = m_animLabel[TitleName.Setting];
                    break;
                // ⇒マイク
                case HomeManager.PageType.MicSetting:
                    label = m_animLabel[TitleName.MichrophoneSetting];
                    break;
                case HomeManager.PageType.Contact:
                    label = m_animLabel[TitleName.Contact];
                    break;
                case HomeManager.PageType.Help:
                    label = m_animLabel[TitleName.Help];
                    break;
                // ⇒ライセンス
                case HomeManager.PageType.License:
                    label = m_animLabel[TitleName.License];
                    break;
                //利用規約
                case HomeManager.PageType.Terms:
                    label = m_animLabel[TitleName.TermsPolicy];
                    break;
                //プレミアム会員
                case HomeManager.PageType.Purchase:
                    label = m_animLabel[TitleName.PremiumPlan];
                    break;
                case HomeManager.PageType.Mission:
                    label = m_animLabel[TitleName.Mission];
                    break;
                case HomeManager.PageType.Guild:
                case HomeManager.PageType.GuildCreate:
                case HomeManager.PageType.GuildCode:
                case HomeManager.PageType.OfficialGuild:
                case HomeManager.PageType.GuildTop:
                case HomeManager.PageType.GuildUnconfirm:
                case HomeManager.PageType.GuildMission:
                case HomeManager.PageType.GuildMember:
                case HomeManager.PageType.GuildInfo:
                    label = m_animLabel[TitleName.Guild]; break;
                case HomeManager.PageType.Record:
                case HomeManager.PageType.History:
                    label = m_animLabel[TitleName.Record];
                    break;
                case HomeManager.PageType.Friend:
                    label = m_animLabel[TitleName.Friend];
                    break;
                case HomeManager.PageType.StudyChartMajor:
                case HomeManager.PageType.StudyChartMedium:
                case HomeManager.PageType.StudyChartSmall:
                    label = m_animLabel[TitleName.StudyMap];
                    break;
                case HomeManager.PageType.News:
                    label = m_animLabel[TitleName.News];
                    break;
                case HomeManager.PageType.Present:
                    label = m_animLabel[TitleName.PresentBox];
                    break;
                case HomeManager.PageType.Profile:
                    label = m_animLabel[TitleName.Profile];
                    break;
                case HomeManager.PageType.SayItBookVocabulary:
                case HomeManager.PageType.Vocabulary:
                    label = m_animLabel[TitleName.VocabularyBook];
                    break;
                case HomeManager.PageType.SayItBookSentence:
                case HomeManager.PageType.Sentence:
                    label = m_animLabel[TitleName.SentenceBook];
                    break;
                case HomeManager.PageType.Collections:
                    label = m_animLabel[TitleName.Collections];
                    break;
                default:
                    label = m_animLabel[TitleName.Non];
                    break;
            }

            // With no title assigned nothing in this block runs, so the back button is not updated
            // either.
            if (m_title != null)
            {
                // ホームの場合
                if (newPage == HomeManager.PageType.Home)
                {
                    // Going Home closes the title only when the current page is not Map, View or
                    // Edit. Entering those three already calls CloseTitle in the branch below, so
                    // going Home from them skips a second close.
                    if (m_homeManager.GetNowPage() != HomeManager.PageType.Map
                        && m_homeManager.GetNowPage() != HomeManager.PageType.View
                        && m_homeManager.GetNowPage() != HomeManager.PageType.Edit)
                    {
                        CloseTitle();
                    }
                }
                // ホームではいばあい
                else
                {
                    // Map, View and Edit show no title; every other non-Home page opens it.
                    if (newPage == HomeManager.PageType.Map ||
                        newPage == HomeManager.PageType.View ||
                        newPage == HomeManager.PageType.Edit)
                    {
                        CloseTitle();
                    }
                    else
                    {
                        OpenTitle();
                    }
                }

                // Only ImageView children are started on the label; other kinds of child views are
                // left as they are.
                var al = m_title.View as AbsoluteLayout;
                for (int i = 0; i < al.viewCount; i++)
                {
                    var v = al[i];
                    if (v is ImageView)
                    {
                        v.StartAnimGoStop(label);
                    }
                }

                // 「戻る」
                if (
                    newPage == HomeManager.PageType.Quest ||
                    newPage == HomeManager.PageType.QuestSelect ||
                    newPage == HomeManager.PageType.Story ||
                    newPage == HomeManager.PageType.EpisodeSelect ||
                    newPage == HomeManager.PageType.Training ||
                    newPage == HomeManager.PageType.MiniLesson ||
                    newPage == HomeManager.PageType.Mission ||
                    newPage == HomeManager.PageType.Record ||
                    newPage == HomeManager.PageType.History ||
                    newPage == HomeManager.PageType.Friend ||
                    newPage == HomeManager.PageType.StudyChartMajor ||
                    newPage == HomeManager.PageType.StudyChartMedium ||
                    newPage == HomeManager.PageType.StudyChartSmall ||
                    newPage == HomeManager.PageType.News ||
                    newPage == HomeManager.PageType.Present ||
                    newPage == HomeManager.PageType.Profile ||
                    newPage == HomeManager.PageType.Vocabulary ||
                    newPage == HomeManager.PageType.SayItBookVocabulary ||
                    newPage == HomeManager.PageType.Sentence ||
                    newPage == HomeManager.PageType.SayItBookSentence ||
                    newPage == HomeManager.PageType.Collections ||
                    newPage == HomeManager.PageType.SayItSelect ||
                    newPage == HomeManager.PageType.SayItSelectPack ||
                    newPage == HomeManager.PageType.SpeachTraining ||
                    newPage == HomeManager.PageType.SpeachTrainingGenre ||
                    newPage == HomeManager.PageType.SpeachTrainingSelect ||
                    newPage == HomeManager.PageType.SpeachTrainingTopic ||
                    newPage == HomeManager.PageType.RolePlay ||
                    newPage == HomeManager.PageType.RolePlaySelect ||
                    newPage == HomeManager.PageType.SpeakingCheck ||
                    newPage == HomeManager.PageType.OPPT ||
                    newPage == HomeManager.PageType.MiniGame ||
                    newPage == HomeManager.PageType.MiniGameSelect ||
                    newPage == HomeManager.PageType.MiniGameFGSelect ||
                    newPage == HomeManager.PageType.MiniGameFGPattern ||
                    newPage == HomeManager.PageType.MiniGameFGPack ||
                    newPage == HomeManager.PageType.Special ||
                    newPage == HomeManager.PageType.SpecialSelect ||
                    newPage == HomeManager.PageType.Purchase ||
                    isOptionMenu(newPage) ||
                    isGuildMenu(newPage)
                    )
                {
                    // Shown for study sub-pages, records, social and book pages, Purchase, every
                    // option page and every guild page. The flag tells the else branch that there
                    // is a button to hide later.
                    PlayAnimation(m_backButton, true);
                    isPreviewBackButton = true;
                }
                else
                {
                    // Hides the button only if this method showed it, so moving between several
                    // pages without a back button plays the out animation once.
                    if (isPreviewBackButton)
                    {
                        PlayAnimation(m_backButton, false);
                        isPreviewBackButton = false;
                    }
                }

            }

        }

        /// <summary>
        /// 一括：ページジャンプボタン画像変更
        /// </summary>
        /// <param name="newPage">New page.</param>
        public void ChangeMenuButtonView(HomeManager.PageType newPage)
        {
            // ギルドトップ
            if (newPage == HomeManager.PageType.GuildTop)
            {
                // Picks the guild menu and opens the table, then forces the guild toggle off with
                // sound suppressed. isGuildMenuOpen is set to true first, so the handler skips its
                // guard and flips the flag to false, which runs the close path and leaves the menu
                // closed with the toggle off.
                ChangeMenyuType(MenuType.Guild);
                PlayAnimation(m_navMenuTable, true);
                isGuildMenuOpen = true;
                isPlaySE = false;
                // If the toggle is already off, setting it would not raise onValueChanged, so the
                // handler is called directly. Either way it runs once.
                if (m_guildMenuToggle.isOn)
                {
                    m_guildMenuToggle.isOn = false;
                }
                else
                {
                    GuildMenuToggle_OnValueChanged(false);
                }

                // Started after the handler has run, so these wait animations are the last ones
                // given to the guild menu's views in this call.
                AbsoluteLayout al = m_guildMenuBase.View as AbsoluteLayout;
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_wait_k01");
                }

                // Puts the table back under this object as its last child.
                m_navMenuTable.transform.SetParent(transform);
                m_navMenuTable.transform.SetAsLastSibling();
            }
            // みんなで言えるかかるテスト（オリジナルパック選択画面）
            else if (newPage == HomeManager.PageType.SayItSelectPack)
            {
                // The say-it menu appears only for training in say-it mode with a translate-words
                // or translate-sentences type. Other say-it types clear the table, and
                // non-training categories clear it. Training in another mode reaches no
                // ChangeMenyuType call, so the table keeps its previous content.
                if (PlayData.Instance.SelectedCategory == PlayData.Category.Training)
                {
                    if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                    {
                        if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateWords || PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateSentences)
                        {
                            // Same forced-close sequence as the guild branch, using the say-it
                            // flag, toggle and menu base.
                            ChangeMenyuType(MenuType.SayIt);
                            PlayAnimation(m_navMenuTable, true);
                            isSayItMenuOpen = true;
                            isPlaySE = false;
                            if (m_sayItMenuToggle.isOn)
                            {
                                m_sayItMenuToggle.isOn = false;
                            }
                            else
                            {
                                SayItMenuToggle_OnValueChanged(false);
                            }

                            AbsoluteLayout al = m_sayItMenuBase.View as AbsoluteLayout;
                            for (int i = 0; i < al.viewCount; i++)
                            {
                                al[i].StartAnimGoStop("st_wait_k01");
                            }

                            m_navMenuTable.transform.SetParent(transform);
                            m_navMenuTable.transform.SetAsLastSibling();
                        }
                        else
                        {
                            ChangeMenyuType(MenuType.Non);
                        }
                    }
                }
                else
                {
                    ChangeMenyuType(MenuType.Non);
                }

            }
            // オリジナルパック単語帳、文章帳
            else if (newPage == HomeManager.PageType.SayItBookVocabulary || newPage == HomeManager.PageType.SayItBookSentence)
            {
                // The book pages use the OriginalPack table ("02") and drive it through the help
                // toggle and help state, with the same forced-close sequence as above. No open
                // animation is played on the table here.
                ChangeMenyuType(MenuType.OriginalPack);
                isHelpMenuOpen = true;
                isPlaySE = false;
                if (m_helpMenuToggle.isOn)
                {
                    m_helpMenuToggle.isOn = false;
                }
                else
                {
                    HelpMenuToggle_OnValueChanged(false);
                }

                AbsoluteLayout al = m_helpMenuBase.View as AbsoluteLayout;
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_wait_k01");
                }

                m_navMenuTable.transform.SetParent(transform);
                m_navMenuTable.transform.SetAsLastSibling();
            }
            // ヘルプボタン
            else if (newPage == HomeManager.PageType.Study ||
                     newPage == HomeManager.PageType.SayItSelect ||
                     newPage == HomeManager.PageType.SpeachTraining ||
                     newPage == HomeManager.PageType.RolePlay ||
                     newPage == HomeManager.PageType.MiniGameSelect ||
                     newPage == HomeManager.PageType.MiniGameFGPack ||
                     newPage == HomeManager.PageType.Factory ||
                     newPage == HomeManager.PageType.Friend||
                     newPage == HomeManager.PageType.Guild
            )
            {
                // These pages get the Help table ("03").
                ChangeMenyuType(MenuType.Help);
            }
            else
            {
                // Any other page, Home included, clears the table with "non".
                ChangeMenyuType(MenuType.Non);
            }
        }

        /// <summary>
        /// Without a HomeManager instance, only the sound and the one-shot action run: there is no
        /// click lock and no page change.
        /// </summary>
        public void BackButton_OnClick()
        {
            if (HomeManager.Instance() == null)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

                if (m_backButtonEvent != null)
                {
                    m_backButtonEvent.Invoke();
                    m_backButtonEvent = null;
                }
                return;
            }

            // 連打防止
            if (HomeManager.Instance().isClick == true)
            {
                // A press while isClick is set is ignored. This method sets the flag and never
                // clears it, so another press counts only after something else resets it.
                return;
            }

            HomeManager.Instance().isClick = true;

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // モードによって分離
            if (m_backButtonEvent != null)
            {
                // The one-shot action runs before the page switch, and the switch still runs after
                // it.
                m_backButtonEvent.Invoke();
                m_backButtonEvent = null;
            }

            // ページによって処理を変更
            switch (m_homeManager.GetNowPage())
            {
                // 勉強
                case HomeManager.PageType.Quest:
                case HomeManager.PageType.Training:
                case HomeManager.PageType.MiniGame:
                case HomeManager.PageType.Special:
                case HomeManager.PageType.Story:
                    // Top-level study sections also hide the back button before returning to
                    // Study.
                    PlayAnimation(m_backButton, false);
                    m_homeManager.PageJump(HomeManager.PageType.Study);
                    break;
                // クエスト（一覧）
                case HomeManager.PageType.QuestSelect:
                    m_homeManager.PageJump(HomeManager.PageType.Quest);
                    break;
                // エピソード（一覧）
                case HomeManager.PageType.EpisodeSelect:
                    m_homeManager.PageJump(HomeManager.PageType.Story);
                    break;
                // 言えるかな
                case HomeManager.PageType.SayItSelect:
                    m_homeManager.PageJump(HomeManager.PageType.Training);
                    break;
                // オリジナルパック作成
                case HomeManager.PageType.SayItSelectPack:
                    m_homeManager.PageJump(HomeManager.PageType.SayItSelect);
                    break;
                // スピーキングトレーニング
                case HomeManager.PageType.SpeachTraining:
                    m_homeManager.PageJump(HomeManager.PageType.Training);
                    break;
                // Speech training steps back one level at a time: Topic to Select, Select to
                // Genre, Genre to SpeachTraining, and from there to Training.
                case HomeManager.PageType.SpeachTrainingGenre:
                    m_homeManager.PageJump(HomeManager.PageType.SpeachTraining);
                    break;
                case HomeManager.PageType.SpeachTrainingSelect:
                    m_homeManager.PageJump(HomeManager.PageType.SpeachTrainingGenre);
                    break;
                case HomeManager.PageType.SpeachTrainingTopic:
                    m_homeManager.PageJump(HomeManager.PageType.SpeachTrainingSelect);
                    break;
                // ロールプレイング
                case HomeManager.PageType.RolePlay:
                    m_homeManager.PageJump(HomeManager.PageType.Training);
                    break;
                // Both book pages return to the original pack selection page.
                case HomeManager.PageType.SayItBookVocabulary:
                case HomeManager.PageType.SayItBookSentence:
                    m_homeManager.PageJump(HomeManager.PageType.SayItSelectPack);
                    break;
                case HomeManager.PageType.RolePlaySelect:
                    m_homeManager.PageJump(HomeManager.PageType.RolePlay);
                    break;
                // SpeakingCheck and OPPT return to the RolePlay top rather than to RolePlaySelect.
                case HomeManager.PageType.SpeakingCheck:
                case HomeManager.PageType.OPPT:
                    m_homeManager.PageJump(HomeManager.PageType.RolePlay);
                    break;
                // ゲーム（一覧）
                case HomeManager.PageType.MiniGameSelect:
                    m_homeManager.PageJump(HomeManager.PageType.MiniGame);
                    break;
                // 時事英語ゲーム（合っているものを選択）下のページへ
                case HomeManager.PageType.MiniGameFGSelect:
                    // FGSelect goes straight back to MiniGame, while FGPack and FGPattern each
                    // step back by one page.
                    m_homeManager.PageJump(HomeManager.PageType.MiniGame);
                    break;
                // 時事英語ゲーム（選択した単語を含んでいる文を選択）下のページへ
                case HomeManager.PageType.MiniGameFGPattern:
                    m_homeManager.PageJump(HomeManager.PageType.MiniGameFGSelect);
                    break;
                // 時事英語ゲーム（文に含まれている単語を答える）下のページへ
                case HomeManager.PageType.MiniGameFGPack:
                    m_homeManager.PageJump(HomeManager.PageType.MiniGameFGPattern);
                    break;
                // スペシャル（一覧）
                case HomeManager.PageType.SpecialSelect:
                    m_homeManager.PageJump(HomeManager.PageType.Special);
                    break;
                // 小カテゴリ（一覧）
                case HomeManager.PageType.SmallItemSelect:
                    // Returns to the list for the selected category. For training, say-it goes to
                    // SayItSelect, and role play goes to RolePlaySelect when a category id is set
                    // or to RolePlay when it is 0. Any other training type, or a category not
                    // listed here, makes no jump.
                    if (PlayData.Instance.SelectedCategory == PlayData.Category.Quest)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.QuestSelect);
                    }
                    else if (PlayData.Instance.SelectedCategory == PlayData.Category.Story)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.EpisodeSelect);
                    }
                    else if (PlayData.Instance.SelectedCategory == PlayData.Category.Training)
                    {
                        if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                        {
                            m_homeManager.PageJump(HomeManager.PageType.SayItSelect);
                        }

                        if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                        {
                            if (PlayData.Instance.SelectRolePlayCategoryId != 0)
                            {
                                m_homeManager.PageJump(HomeManager.PageType.RolePlaySelect);
                            }
                            else if (PlayData.Instance.SelectRolePlayCategoryId == 0)
                            {
                                m_homeManager.PageJump(HomeManager.PageType.RolePlay);
                            }
                        }
                    }
                    else if (PlayData.Instance.SelectedCategory == PlayData.Category.Special)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.SpecialSelect);
                    }
                    break;
                    // ミニレッスン（一覧）
                case HomeManager.PageType.MiniLesson:
                    m_homeManager.PageJump(HomeManager.PageType.Training);
                    break;
                case HomeManager.PageType.History:
                    m_homeManager.PageJump(HomeManager.PageType.Record);
                    break;
                case HomeManager.PageType.GuildCreate:
                case HomeManager.PageType.GuildCode:
                case HomeManager.PageType.OfficialGuild:
                case HomeManager.PageType.GuildTop:
                    m_homeManager.PageJump(HomeManager.PageType.Guild);
                    break;
                case HomeManager.PageType.GuildUnconfirm:
                case HomeManager.PageType.GuildMission:
                case HomeManager.PageType.GuildMember:
                    m_homeManager.PageJump(HomeManager.PageType.GuildTop);
                    break;
                case HomeManager.PageType.GuildInfo:
                    // Right after creating a guild, the flag is cleared and back leads to the
                    // guild entry page; otherwise back leads to the guild top.
                    if (PlayData.Instance.isGuildCreate)
                    {
                        PlayData.Instance.isGuildCreate = false;
                        m_homeManager.PageJump(HomeManager.PageType.Guild);
                    }
                    else
                    {
                        m_homeManager.PageJump(HomeManager.PageType.GuildTop);
                    }
                    break;
                case HomeManager.PageType.Option:
                case HomeManager.PageType.MicSetting:
                case HomeManager.PageType.Contact:
                case HomeManager.PageType.Purchase:
                case HomeManager.PageType.License:
                case HomeManager.PageType.Help:
                    // Option pages and Purchase return to Menu.
                    m_homeManager.PageJump(HomeManager.PageType.Menu);
                    break;
                case HomeManager.PageType.Terms:
                    // Returns to Purchase only when the page before Terms was Purchase and isIAP
                    // is false; otherwise back leads to Menu.
                    if (HomeManager.Instance().GetBeforePage() == HomeManager.PageType.Purchase && PlayData.Instance.isIAP == false)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.Purchase);
                    }
                    else
                    {
                        m_homeManager.PageJump(HomeManager.PageType.Menu);
                    }
                    break;
                case HomeManager.PageType.StudyChartMedium:
                    //  見ているのが「一番上コンテンツ」のばあい
                    if (PlayData.Instance.SelectedStudyChartContents <= 4)
                    {
                        // Contents values of 4 or less return to the major chart with the
                        // selection reset to 0.
                        PlayData.Instance.SelectedStudyChartContents = 0;
                        m_homeManager.PageJump(HomeManager.PageType.StudyChartMajor);
                    }
                    else
                    {
                        // 一つ「親」を選択し直す
                        if (m_homeManager.isStudyMapApiData.mediumHistory.Count > 0)
                        {
                            // Larger values drop the last mediumHistory entry and reselect the new
                            // last one. With history [7, 12], 12 is removed and 7 is selected;
                            // with [7], the list becomes empty and the selection is left
                            // unchanged.
                            m_homeManager.isStudyMapApiData.mediumHistory.RemoveAt(m_homeManager.isStudyMapApiData.mediumHistory.Count - 1);
                            if (m_homeManager.isStudyMapApiData.mediumHistory.Count > 0)
                            {
                                PlayData.Instance.SelectedStudyChartContents = m_homeManager.isStudyMapApiData.mediumHistory[m_homeManager.isStudyMapApiData.mediumHistory.Count - 1];
                            }
                        }

                        // The medium chart is reloaded at the parent level with no sub-selection.
                        PlayData.Instance.SelectedStudyChartSubContents = 0;
                        m_homeManager.PageJump(HomeManager.PageType.StudyChartMedium);
                    }
                    break;
                case HomeManager.PageType.StudyChartSmall:
                    // The small chart returns to the medium chart with its sub-selection cleared
                    // to 0.
                    PlayData.Instance.SelectedStudyChartSubContents = 0;
                    m_homeManager.PageJump(HomeManager.PageType.StudyChartMedium);
                    break;
                default:
                    // Any page without a case, including the Menu and Study tops, goes back to
                    // Home.
                    m_homeManager.GoToHome();
                    break;
            }
        }

        /// <summary>
        /// Only writes a log line; Start adds no listener that calls it.
        /// </summary>
        public void RestoreButton_OnClick()
        {
            Debug.Log("リストア押下");
        }

        /// <summary>
        /// True for the option pages that show a back button. Purchase is listed separately in
        /// ChangeTitle, and Terms is included here although it is not in BackButton_OnClick's Menu
        /// group.
        /// </summary>
        private bool isOptionMenu(HomeManager.PageType newPage)
        {
            bool result = false;
            switch (newPage)
            {
                // ⇒設定
                case HomeManager.PageType.Option:
                case HomeManager.PageType.MicSetting:
                case HomeManager.PageType.Contact:
                case HomeManager.PageType.Terms:
                case HomeManager.PageType.License:
                case HomeManager.PageType.Help:
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// True for every guild page, all of which show the back button and the Guild title.
        /// </summary>
        private bool isGuildMenu(HomeManager.PageType newPage)
        {
            bool result = false;
            switch (newPage)
            {
                case HomeManager.PageType.Guild:
                case HomeManager.PageType.GuildCreate:
                case HomeManager.PageType.GuildCode:
                case HomeManager.PageType.OfficialGuild:
                case HomeManager.PageType.GuildTop:
                case HomeManager.PageType.GuildUnconfirm:
                case HomeManager.PageType.GuildMission:
                case HomeManager.PageType.GuildMember:
                case HomeManager.PageType.GuildInfo:
                    result = true;
                    break;
            }
            return result;
        }





        /// <summary>
        /// Handles both user taps and changes forced by code. The first call after isPlaySE was
        /// cleared plays no sound and re-arms it.
        /// </summary>
        private void GuildMenuToggle_OnValueChanged(bool value)
        {
            Debug.Log("トグル");
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            }
            else
            {
                isPlaySE = true;
            }

            // The toggle's own look is set from the new value first, then set again below from the
            // flipped open state, so the look follows the menu state.
            AbsoluteLayout al = m_guildMenuToggle.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;

            if (value)
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }

            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // テーブル表示の処理が行われなかった場合は表示状態と処理内容に相違が出てしまうので処理を行わない-----
            if (!isGuildMenuOpen && gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                // Stops when the menu is closed and no child named "tbl_nav (AbsoluteLayout)" is
                // under this object, since the table is not in place to open. The open flag is
                // left unchanged so it still matches the screen.
                return;
            }
            // -----

            isGuildMenuOpen = !isGuildMenuOpen;
            // Opening moves the table under the main UI root as its last child so that it draws
            // above the page.
            if (isGuildMenuOpen)
            {
                m_navMenuTable.transform.SetParent(m_homeManager.GetComponent<InitializeUI>().GetMain());
                m_navMenuTable.transform.SetAsLastSibling();

                // The member entry is enabled only for non-official guilds, and withdrawal is
                // disabled when the player's position is 1.
                m_guildMemberButton.SetValid(!PlayData.Instance.isGuildTopInfo.isOfficial);

                m_guildWithdrawalButton.SetValid(!(PlayData.Instance.isGuildTopInfo.position == 1));

                // Tapping the filter inverts the toggle, which runs this handler again and takes
                // the close path.
                CreateFilter(() =>
                {
                    m_guildMenuToggle.isOn = !m_guildMenuToggle.isOn;
                });

                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // Plays the guild menu's open or close animations to match the flipped state.
            GuildMenuControl(isGuildMenuOpen);
        }


        /// <summary>
        /// Each entry except withdrawal closes the menu and jumps to its page. Withdrawal leaves
        /// the menu open and asks for confirmation: OK runs LeaveOkAction and cancel releases the
        /// popup.
        /// </summary>
        public void GuildMenuButton_OnClick(GuildMenu menuType)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            switch (menuType)
            {
                case GuildMenu.mission:
                    GuildMenuControl(false);
                    m_homeManager.PageJump(HomeManager.PageType.GuildMission);
                    break;
                case GuildMenu.member:
                    GuildMenuControl(false);
                    m_homeManager.PageJump(HomeManager.PageType.GuildMember);
                    break;
                case GuildMenu.withdrawal:
                    // The confirmation text includes the guild name from the cached guild top
                    // info.
                    m_homeManager.ShowOkCancelPopup("「"+PlayData.Instance.isGuildTopInfo.guildName+"」\nこのギルドから脱退しますか？", LeaveOkAction, m_homeManager.ReleasePopup);
                    break;
                case GuildMenu.unconfirm:
                    GuildMenuControl(false);
                    m_homeManager.PageJump(HomeManager.PageType.GuildUnconfirm);
                    break;
                case GuildMenu.info:
                    GuildMenuControl(false);
                    m_homeManager.PageJump(HomeManager.PageType.GuildInfo);
                    break;
            }
        }

        /// <summary>
        /// Runs the leave request as a coroutine on this component.
        /// </summary>
        private void LeaveOkAction()
        {
            StartCoroutine(LeaveGuild());
        }

        /// <summary>
        /// Waits for the leave request and reads isSuccess afterwards. On failure this coroutine
        /// does nothing more.
        /// </summary>
        IEnumerator LeaveGuild()
        {
            yield return HomeManager.Instance().isGuildApiData.GuildLeave(PlayData.Instance.isGuildId);
            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                HomeManager.Instance().ReleasePopup();
                // Waits one frame between releasing the confirm popup and showing the result
                // popup.
                yield return null;
                // OK on the result popup releases it, closes the guild menu and jumps to the guild
                // entry page.
                HomeManager.Instance().ShowOkPopup("「" + PlayData.Instance.isGuildTopInfo.guildName + "」\nから退会しました。", () =>
                {
                    PopupManager.ReleasePopup();
                    GuildMenuControl(false);
                    HomeManager.Instance().PageJump(HomeManager.PageType.Guild);
                });
            }
        }

        // アニメーション管理
        private void GuildMenuControl(bool isOpen)
        {
            // Uses the k02 animation set when the player's guild position is above 0 and the k01
            // set otherwise. On close, only the last view gets CloseMenu as its end action, so the
            // filter is removed and the table moved back once, after that view's out animation.
            // With no views, CloseMenu is never called.
            AbsoluteLayout al = m_guildMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < al.viewCount; i++)
            {
                if (isOpen)
                {
                    if (PlayData.Instance.isGuildTopInfo.position > 0)
                    {
                        al[i].StartAnimGoStop("st_wait_k02", "st_stop_k02");
                    }
                    else
                    {
                        al[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                    }
                    
                }
                else
                {
                    if (PlayData.Instance.isGuildTopInfo.position > 0)
                    {
                        al[i].StartAnimGoStop("go_out_k02", "st_out_k02");
                    }
                    else
                    {
                        al[i].StartAnimGoStop("go_out_k01", "st_out_k01");
                    }

                    if (i == (al.viewCount - 1))
                    {
                        al[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }


        /// <summary>
        /// Same flow as the guild toggle, using the say-it flag, toggle and menu, without the guild
        /// button checks.
        /// </summary>
        private void SayItMenuToggle_OnValueChanged(bool value)
        {
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            }
            else
            {
                isPlaySE = true;
            }

            AbsoluteLayout al = m_sayItMenuToggle.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;

            if (value)
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }

            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // テーブル表示の処理が行われなかった場合は表示状態と処理内容に相違が出てしまうので処理を行わない-----
            if (!isSayItMenuOpen && gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                // Same guard as the guild handler: a closed menu with no table under this object
                // leaves the flag as it is.
                return;
            }
            // -----

            isSayItMenuOpen = !isSayItMenuOpen;
            if (isSayItMenuOpen)
            {
                m_navMenuTable.transform.SetParent(m_homeManager.GetComponent<InitializeUI>().GetMain());
                m_navMenuTable.transform.SetAsLastSibling();

                // Tapping the filter inverts the say-it toggle, which closes the menu through this
                // handler.
                CreateFilter(() =>
                {
                    m_sayItMenuToggle.isOn = !m_sayItMenuToggle.isOn;
                });

                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            SayItMenuControl(isSayItMenuOpen);
        }

        /// <summary>
        /// Every entry plays the button sound first.
        /// </summary>
        private void SayItMenuButton_OnClick(SayItMenu type)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            switch (type)
            {
                case SayItMenu.Help:
                    // Help opens the large help popup only if no popup is showing, with the text
                    // chosen by say-it type. Any other say-it type shows nothing.
                    if (m_homeManager.IsExistPopUp() == false)
                    {
                        if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateWords)
                        {
                            m_homeManager.GetPopupLarge().GetComponent<PopupL_Controller>().HelpPopup(HelpSayItVocabulary, () =>
                            {
                                m_homeManager.ReleasePopup();
                            });
                        }
                        else if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateSentences)
                        {
                            m_homeManager.GetPopupLarge().GetComponent<PopupL_Controller>().HelpPopup(HelpSayItSentence, () =>
                            {
                                m_homeManager.ReleasePopup();
                            });
                        }
                    }
                    break;
                case SayItMenu.OriginalPack:
                    // Closes the say-it menu, then opens the book that matches the say-it type;
                    // other types make no jump.
                    SayItMenuControl(false);
                    if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateWords)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.SayItBookVocabulary);
                    }
                    else if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TranslateSentences)
                    {
                        m_homeManager.PageJump(HomeManager.PageType.SayItBookSentence);
                    }
                    break;
            }
        }

        // アニメーション管理
        private void SayItMenuControl(bool isOpen)
        {
            // Uses a single k01 animation set. On close, only the last view gets CloseMenu as its
            // end action.
            AbsoluteLayout al = m_sayItMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < al.viewCount; i++)
            {
                if (isOpen)
                {
                    al[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                }
                else
                {
                    al[i].StartAnimGoStop("go_out_k01", "st_out_k01");

                    if (i == (al.viewCount - 1))
                    {
                        al[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Help text for the vocabulary original pack, shown by both the say-it help entry and the
        /// help button.
        /// </summary>
        private readonly string HelpSayItVocabulary = "単語帳から覚えたい単語をチョイスすると\n「オリジナルパック」を作成できます。\n\nオリジナルパックは5つ以上の単語を\n選択してください。\n\n最大20単語まで設定可能です。\n\n5つ以上選んだ場合、その中からランダムで\n単語が出題されます。";
        /// <summary>
        /// Help text for the sentence original pack, chosen the same way as the vocabulary text.
        /// </summary>
        private readonly string HelpSayItSentence = "センテンス帳から覚えたいセンテンスをチョイスすると\n「オリジナルパック」を作成できます。\n\nオリジナルパックは5つ以上のセンテンスを\n選択してください。\n\n最大20センテンスまで設定可能です。\n\n5つ以上選んだ場合、その中からランダムで\nセンテンスが出題されます。";

        /// <summary>
        /// Same flow as the other two toggles, using the help flag, toggle and menu base.
        /// </summary>
        private void HelpMenuToggle_OnValueChanged(bool value)
        {
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            }
            else
            {
                isPlaySE = true;
            }

            AbsoluteLayout al = m_helpMenuToggle.GetComponent<UguiInfoComponent>().View as AbsoluteLayout;

            if (value)
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }

            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // テーブル表示の処理が行われなかった場合は表示状態と処理内容に相違が出てしまうので処理を行わない-----
            if (!isHelpMenuOpen && gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                return;
            }
            // -----

            isHelpMenuOpen = !isHelpMenuOpen;
            if (isHelpMenuOpen)
            {
                m_navMenuTable.transform.SetParent(m_homeManager.GetComponent<InitializeUI>().GetMain());
                m_navMenuTable.transform.SetAsLastSibling();

                // Tapping the filter inverts the help toggle, which closes the menu through this
                // handler.
                CreateFilter(() =>
                {
                    m_helpMenuToggle.isOn = !m_helpMenuToggle.isOn;
                });

                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < al.viewCount; i++)
                {
                    al[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            HelpMenuControl(isHelpMenuOpen);
        }

        /// <summary>
        /// Chooses the text by the current page rather than by say-it type. On any page other than
        /// the two book pages, nothing is shown.
        /// </summary>
        private void HelpMenuButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            if (m_homeManager.IsExistPopUp() == false)
            {
                if (m_homeManager.GetNowPage() == HomeManager.PageType.SayItBookVocabulary)
                {
                    m_homeManager.GetPopupLarge().GetComponent<PopupL_Controller>().HelpPopup(HelpSayItVocabulary, () =>
                    {
                        m_homeManager.ReleasePopup();
                    });
                }
                else if (m_homeManager.GetNowPage() == HomeManager.PageType.SayItBookSentence)
                {
                    m_homeManager.GetPopupLarge().GetComponent<PopupL_Controller>().HelpPopup(HelpSayItSentence, () =>
                    {
                        m_homeManager.ReleasePopup();
                    });
                }
            }
        }

        // アニメーション管理
        private void HelpMenuControl(bool isOpen)
        {
            // Same open and close pattern as the say-it menu: one k01 set, with CloseMenu on the
            // last view's close.
            AbsoluteLayout al = m_helpMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < al.viewCount; i++)
            {
                if (isOpen)
                {
                    al[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                }
                else
                {
                    al[i].StartAnimGoStop("go_out_k01", "st_out_k01");

                    if (i == (al.viewCount - 1))
                    {
                        al[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }

        // テーブルが表示されているところ以外をタッチしたらテーブルをしまう
        private void CreateFilter(UnityAction action)
        {
            // Builds the filter only when none exists, so the action from an earlier call stays
            // bound until RemoveFilter destroys it. It is placed under "uGuiCanvas", stretched to
            // the full parent with zero offsets, given black at 0.25 alpha and a Button for taps,
            // then moved under the table as its first child so that the table's other children
            // draw over it.
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();
                m_blackFilter.SetParent(GameObject.Find("uGuiCanvas").gameObject, true);
                m_blackFilter.name = "blackFilter";
                Image i = m_blackFilter.AddComponent<Image>();
                i.color = new Color(0, 0, 0, 0.25f);

                RectTransform r = m_blackFilter.GetComponent<RectTransform>();
                r.anchorMin = Vector2.zero;
                r.anchorMax = Vector2.one;
                r.offsetMin = Vector2.zero;
                r.offsetMax = Vector2.zero;

                Button b = m_blackFilter.AddComponent<Button>();
                b.onClick.AddListener(action);

                m_blackFilter.SetParent(m_navMenuTable.gameObject, true);
                m_blackFilter.transform.SetAsFirstSibling();
            }
        }



        // 引数でテーブルに表示するページを決めている
        private void ChangeMenyuType(MenuType type)
        {
            // Only AbsoluteLayout children of the table are started on the label. For example,
            // MenuType.Help is 3 and gives "03".
            var label = type == MenuType.Non ? "non" : ((int)type).ToString("00");
            var al = m_navMenuTable.View as AbsoluteLayout;
            for (int i = 0; i < al.viewCount; i++)
            {
                var v = al[i];
                if (v is AbsoluteLayout)
                {
                    v.StartAnimGoStop(label);
                }
            }
        }

        // フィルターをなくす
        private void RemoveFilter()
        {
            // Does nothing when there is no filter. Clearing the field lets the next CreateFilter
            // build a new filter with a new action.
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        // テーブルの子になっていたが無理やり引っ張り出してBGの子に戻す
        private void CloseMenu()
        {
            // End action of the last view's out animation in each menu control method. It removes
            // the filter and puts the table back under this object as its last child.
            RemoveFilter();
            m_navMenuTable.transform.SetParent(this.gameObject.transform);
            m_navMenuTable.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Plays the button sound and opens the how-to-play popup for the Home help type, passing
        /// true.
        /// </summary>
        public void HowToPlayButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            PopupManager.GetHowToPlayPopup((int)PlayData.HelpType.Home, true);
        }
    }
}
