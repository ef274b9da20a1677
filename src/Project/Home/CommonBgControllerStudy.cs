/*
 * Drives the shared header and navigation overlay of the home screens: the page title, the back
 * button, and three drop-down menus (guild, say-it and help) that slide in over a dimming filter.
 * Start builds the title-label table, wires every button and toggle, then shows the Home state.
 * HomeManager page changes come in through ChangeTitle and ChangeMenuButtonView, which pick
 * animation labels from the page type. Each menu toggle flips its own open flag, brings the nav
 * table to the front and creates the tap-to-close filter. Closing plays the out animation, and the
 * last view's end callback runs CloseMenu to remove the filter and restore the nav table.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using ToolSystem;
using ToolSystem.Gfx;
using ToolSystem.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    public class CommonBgControllerStudy : PrefabObjectBase
    {
        /// <summary>
        /// Items of the guild drop-down; each value is bound to one button in Start and routed to
        /// GuildMenuButton_OnClick.
        /// </summary>
        public enum GuildMenu
        {
            mission,
            member,
            withdrawal,
            unconfirm,
            info,
        }

        /// <summary>
        /// The ordinal of each value becomes the nav table's animation label in ChangeMenyuType,
        /// for example Help (3) gives "03"; Non is handled separately as "non", so reordering these
        /// values changes which label plays.
        /// </summary>
        enum MenuType
        {
            Guild,
            SayIt,
            OriginalPack,
            Help,
            Non,
        }

        /// <summary>
        /// Items of the say-it drop-down, bound to its two buttons in Start.
        /// </summary>
        enum SayItMenu
        {
            Help,
            OriginalPack,
        }

        /// <summary>
        /// Keys of m_animLabel; the labels built in Start follow this declaration order as
        /// two-digit numbers, with Non mapped to "non".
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
            Non,
        }

        /// <summary>
        /// Root of the title graphic; its View must be an AbsoluteLayout, because PlayAnimation and
        /// ChangeTitle cast it and use the result without a null check.
        /// </summary>
        [SerializeField] public UguiInfoComponent m_title = null;
        [SerializeField] public UguiInfoComponent m_titleStudy = null;
        /// <summary>
        /// Start reads a LayoutUGUIButton from this object, so it must carry one next to the
        /// UguiInfoComponent.
        /// </summary>
        [SerializeField] public UguiInfoComponent m_backButton = null;
        /// <summary>
        /// Container of all three drop-downs; opening a menu moves it to last sibling, and it
        /// becomes the parent of the black filter.
        /// </summary>
        [SerializeField] public UguiInfoComponent m_navMenuTable = null;
        [SerializeField] public UguiInfoComponent m_guildMenuBase = null;
        /// <summary>
        /// Start requires a UguiInfoComponent on this toggle's object, whose AbsoluteLayout
        /// children get the on/off button animations.
        /// </summary>
        [SerializeField] public Toggle m_guildMenuToggle = null;
        [SerializeField] public LayoutUGUIButton m_guildMissionButton = null;
        [SerializeField] public LayoutUGUIButton m_guildMemberButton = null;
        [SerializeField] public LayoutUGUIButton m_guildWithdrawalButton = null;
        [SerializeField] public LayoutUGUIButton m_unconfirmedQuestButton = null;
        [SerializeField] public LayoutUGUIButton m_guildInfoButton = null;
        /// <summary>
        /// True while the guild drop-down is considered open; flipped by its toggle and cleared by
        /// the guild item buttons.
        /// </summary>
        bool isGuildMenuOpen = false;


        [SerializeField] public UguiInfoComponent m_sayItMenuBase = null;
        [SerializeField] public Toggle m_sayItMenuToggle = null;
        [SerializeField] public LayoutUGUIButton m_sayItHelpButton = null;
        [SerializeField] public LayoutUGUIButton m_sayItOriginalPackButton = null;
        bool isSayItMenuOpen = false;


        [SerializeField] public UguiInfoComponent m_helpMenuBase = null;
        [SerializeField] public Toggle m_helpMenuToggle = null;
        [SerializeField] public LayoutUGUIButton m_helpButton = null;
        bool isHelpMenuOpen = false;

        [SerializeField] public LayoutUGUIButton m_howToPlayButton = null;
        [SerializeField] public GameObject m_newIconPos = null;

        /// <summary>
        /// Maps each TitleName to the animation label its ImageViews play; null until Start runs,
        /// so ChangeTitle must not be called earlier.
        /// </summary>
        Dictionary<TitleName, string> m_animLabel = null;

        /// <summary>
        /// Records that ChangeTitle showed the back button, so the hide animation only plays when
        /// it was showing.
        /// </summary>
        private bool isPreviewBackButton = false;
        /// <summary>
        /// Shared by all three toggles: the first toggle callback stays silent and turns this on,
        /// later ones play the select sound.
        /// </summary>
        private bool isPlaySE = false;

        /// <summary>
        /// Single dimming overlay shared by the drop-downs; non-null while some menu is open, so
        /// CreateFilter builds at most one.
        /// </summary>
        private GameObject m_blackFilter = null;

        /// <summary>
        /// One-shot back action; BackButotn_OnClick invokes it once and then clears it, so each
        /// SetEvent arms a single press.
        /// </summary>
        private UnityEvent m_backButtonEvent = null;
        //================================================================
        // メソッド
        //================================================================
        void Start()
        {
            // Labels run "00" to "33" in enum order, e.g. Quest is "17" and StudyMap "33"; this
            // table has to exist before the ChangeTitle call at the end of Start.
            m_animLabel = new Dictionary<TitleName, string>
            {
                { TitleName.News, "00" },
                { TitleName.PresentBox, "01" },
                { TitleName.Mission, "02" },
                { TitleName.Friend, "03" },
                { TitleName.Guild, "04" },
                { TitleName.GuildMember, "05" },
                { TitleName.OfficialGuild, "06" },
                { TitleName.GuildMission, "07" },
                { TitleName.Record, "08" },
                { TitleName.Factory, "09" },
                { TitleName.Inventory, "10" },
                { TitleName.Study, "11" },
                { TitleName.Menu, "12" },
                { TitleName.Inheritance, "13" },
                { TitleName.Contact, "14" },
                { TitleName.VocabularyBook, "15" },
                { TitleName.SentenceBook, "16" },
                { TitleName.Quest, "17" },
                { TitleName.Story, "18" },
                { TitleName.Training, "19" },
                { TitleName.MiniGame, "20" },
                { TitleName.MiniLesson, "21" },
                { TitleName.Special, "22" },
                { TitleName.Profile, "23" },
                { TitleName.Setting, "24" },
                { TitleName.MichrophoneSetting, "25" },
                { TitleName.TermsPolicy, "26"},
                { TitleName.License, "27" },
                { TitleName.Credit, "28" },
                { TitleName.Collections, "29" },
                { TitleName.PremiumPlan, "30" },
                { TitleName.Policy, "31" },
                { TitleName.Help, "32" },
                { TitleName.StudyMap, "33" },
                { TitleName.Non, "non" },
            };

            // Sound and the one-shot event are handled in BackButotn_OnClick; AddListener here
            // means one listener per Start.
            m_backButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(BackButotn_OnClick);

            // isOn is set before the listener is attached, so this assignment does not run the
            // handler; the same pattern holds for the say-it and help toggles below.
            m_guildMenuToggle.isOn = true;
            m_guildMenuToggle.onValueChanged.AddListener(GuildMenuToggle_OnValueChanged);
            // Each lambda captures a fixed GuildMenu value, so one handler serves all five guild
            // buttons.
            m_guildMissionButton.onClick.AddListener(() => GuildMenuButton_OnClick(GuildMenu.mission));
            m_guildMemberButton.onClick.AddListener(() => GuildMenuButton_OnClick(GuildMenu.member));
            m_guildWithdrawalButton.onClick.AddListener(() => GuildMenuButton_OnClick(GuildMenu.withdrawal));
            m_unconfirmedQuestButton.onClick.AddListener(() => GuildMenuButton_OnClick(GuildMenu.unconfirm));
            m_guildInfoButton.onClick.AddListener(() => GuildMenuButton_OnClick(GuildMenu.info));


            m_sayItMenuToggle.isOn = true;
            m_sayItMenuToggle.onValueChanged.AddListener(SayItMenuToggle_OnValueChanged);
            m_sayItHelpButton.onClick.AddListener(() => SayItMenuButton_OnClick(SayItMenu.Help));
            m_sayItOriginalPackButton.onClick.AddListener(() => SayItMenuButton_OnClick(SayItMenu.OriginalPack));

            m_helpMenuToggle.isOn = true;
            m_helpMenuToggle.onValueChanged.AddListener(HelpMenuToggle_OnValueChanged);
            m_helpButton.onClick.AddListener(() => HelpMenuButton_OnClick());

            m_howToPlayButton.onClick.AddListener(() => HowToPlayButton_OnClick());

            // Home hits the default title label "non", leaves the title animation alone and, since
            // isPreviewBackButton is still false, plays no back-button animation.
            ChangeTitle(HomeManager.PageType.Home);
            // Starts with no drop-down button, i.e. the "non" label on the nav table.
            ChangeMenyuType(MenuType.Non);
        }

        public void OpenTitle()
        {
            // Plays the open label pair on the title; see PlayAnimation.
            PlayAnimation(m_title, true);
        }

        public void CloseTitle()
        {
            PlayAnimation(m_title, false);
        }

        /// <summary>
        /// Shared by title and back button: passes the open pair ("st_wait_k01", "st_stop") or the
        /// close pair ("go_out", "st_out") to the target's AbsoluteLayout. The target's View must
        /// be an AbsoluteLayout or the cast gives null and the call throws.
        /// </summary>
        private void PlayAnimation(UguiInfoComponent target, bool isOpen)
        {

            var aLayout = target.View as AbsoluteLayout;

            if (isOpen)
            {
                aLayout.StartAnimGoStop("st_wait_k01", "st_stop");
            }
            else
            {
                aLayout.StartAnimGoStop("go_out", "st_out");
            }
        }

        /// <summary>
        /// A new UnityEvent replaces any earlier one, so only the latest action is kept and any
        /// action armed before is dropped.
        /// </summary>
        public void SetEvent(UnityAction action)
        {
            m_backButtonEvent = new UnityEvent();
            m_backButtonEvent.AddListener(action);
        }

        /// <summary>
        /// Shows or hides the back button directly; unlike ChangeTitle it leaves
        /// isPreviewBackButton as it is.
        /// </summary>
        public void SetBack(bool inView)
        {
            if (inView)
            {
                PlayAnimation(m_backButton, true);
            }
            else
            {
                PlayAnimation(m_backButton, false);
            }
        }

        /// <summary>
        /// Chooses a title label from the page type and plays it on every ImageView under m_title,
        /// then decides whether the title opens or closes and whether the back button shows.
        /// Several pages share one title, e.g. QuestSelect uses the Quest label "17", and any page
        /// not listed, including Home, uses "non".
        /// </summary>
        public void ChangeTitle(HomeManager.PageType newPage)
        {
            // Placeholder only; every branch of the switch below overwrites it, including default.
            string title = "non";

            switch (newPage)
            {
                case HomeManager.PageType.Inventory:
                    title = m_animLabel[TitleName.Inventory];
                    break;
                case HomeManager.PageType.Study:
                    title = m_animLabel[TitleName.Study];
                    break;
                case HomeManager.PageType.Quest:
                case HomeManager.PageType.QuestSelect:
                    title = m_animLabel[TitleName.Quest];
                    break;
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
                    title = m_animLabel[TitleName.Training];
                    break;
                case HomeManager.PageType.MiniGame:
                case HomeManager.PageType.MiniGameSelect:
                    title = m_animLabel[TitleName.MiniGame];
                    break;
                case HomeManager.PageType.Special:
                case HomeManager.PageType.SpecialSelect:
                    title = m_animLabel[TitleName.Special];
                    break;

                case HomeManager.PageType.Story:
                case HomeManager.PageType.EpisodeSelect:
                    title = m_animLabel[TitleName.Story];
                    break;
                case HomeManager.PageType.Factory:
                    title = m_animLabel[TitleName.Factory];
                    break;


                case HomeManager.PageType.Menu:
                    title = m_animLabel[TitleName.Menu];
                    break;
                // Option and HandOverPassword both show the Setting title.
                case HomeManager.PageType.Option:
                    title = m_animLabel[TitleName.Setting];
                    break;
                case HomeManager.PageType.MicSetting:
                    title = m_animLabel[TitleName.MichrophoneSetting];
                    break;
                case HomeManager.PageType.Contact:
                    title = m_animLabel[TitleName.Contact];
                    break;
                case HomeManager.PageType.Help:
                    title = m_animLabel[TitleName.Help];
                    break;
                case HomeManager.PageType.License:
                    title = m_animLabel[TitleName.License];
                    break;
                case HomeManager.PageType.Terms:
                    title = m_animLabel[TitleName.TermsPolicy];
                    break;
                case HomeManager.PageType.Purchase:
                    title = m_animLabel[TitleName.PremiumPlan];
                    break;
                case HomeManager.PageType.HandOverPassword:
                    title = m_animLabel[TitleName.Setting];
                    break;
                case HomeManager.PageType.Mission:
                    title = m_animLabel[TitleName.Mission];
                    break;
                // The same nine guild pages that isGuildMenu accepts, all titled Guild.
                case HomeManager.PageType.Guild:
                case HomeManager.PageType.GuildCreate:
                case HomeManager.PageType.GuildCode:
                case HomeManager.PageType.OfficialGuild:
                case HomeManager.PageType.GuildTop:
                case HomeManager.PageType.GuildUnconfirm:
                case HomeManager.PageType.GuildMission:
                case HomeManager.PageType.GuildMember:
                case HomeManager.PageType.GuildInfo:
                    title = m_animLabel[TitleName.Guild];
                    break;
                case HomeManager.PageType.Record:
                case HomeManager.PageType.History:
                    title = m_animLabel[TitleName.Record];
                    break;
                case HomeManager.PageType.Friend:
                    title = m_animLabel[TitleName.Friend];
                    break;
                case HomeManager.PageType.StudyChartMajor:
                case HomeManager.PageType.StudyChartMedium:
                case HomeManager.PageType.StudyChartSmall:
                    title = m_animLabel[TitleName.StudyMap];
                    break;
                case HomeManager.PageType.News:
                    title = m_animLabel[TitleName.News];
                    break;
                case HomeManager.PageType.Present:
                    title = m_animLabel[TitleName.PresentBox];
                    break;
                case HomeManager.PageType.Profile:
                    title = m_animLabel[TitleName.Profile];
                    break;
                case HomeManager.PageType.SayItBookVocabulary:
                case HomeManager.PageType.Vocabulary:
                    title = m_animLabel[TitleName.VocabularyBook];
                    break;
                case HomeManager.PageType.SayItBookSentence:
                case HomeManager.PageType.Sentence:
                    title = m_animLabel[TitleName.SentenceBook];
                    break;
                case HomeManager.PageType.Collections:
                    title = m_animLabel[TitleName.Collections];
                    break;
                default:
                    title = m_animLabel[TitleName.Non];
                    break;
            }

            // Runs on every page change and, unlike m_title below, is used without a null check.
            m_titleStudy.View.StartAnimGoStop("01");

            // Without a title root the whole title and back-button update is skipped, so the back
            // button then keeps its last state.
            if (m_title != null)
            {
                // タイトル
                switch (newPage)
                {
                    // Home leaves the title in whatever state it already had; Map, View and Edit
                    // hide it, and every other page opens it.
                    case HomeManager.PageType.Home:
                        break;
                    case HomeManager.PageType.Map:
                    case HomeManager.PageType.View:
                    case HomeManager.PageType.Edit:
                        CloseTitle();
                        break;
                    default:
                        OpenTitle();
                        break;
                }

                var rootLayout = m_title.View as AbsoluteLayout;
                // Only ImageView children take the label; other child types under the title root
                // are left untouched.
                for (int i = 0; i < rootLayout.viewCount; i++)
                {
                    var view = rootLayout[i];
                    if (view is ImageView)
                    {
                        view.StartAnimGoStop(title);
                    }
                }

                //戻るボタン
                if (newPage == HomeManager.PageType.Quest ||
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
                    newPage == HomeManager.PageType.SayItSelect||
                    newPage == HomeManager.PageType.SayItSelectPack ||
                    newPage == HomeManager.PageType.SpeachTraining ||
                    newPage == HomeManager.PageType.SpeachTrainingGenre ||
                    newPage == HomeManager.PageType.SpeachTrainingSelect ||
                    newPage == HomeManager.PageType.SpeachTrainingTopic ||
                    newPage == HomeManager.PageType.RolePlay ||
                    newPage == HomeManager.PageType.RolePlaySelect ||
                    newPage == HomeManager.PageType.SpeakingCheck ||
                    newPage == HomeManager.PageType.OPPT||
                    newPage == HomeManager.PageType.MiniGame ||
                    newPage == HomeManager.PageType.MiniGameSelect ||
                    newPage == HomeManager.PageType.Special ||
                    newPage == HomeManager.PageType.SpecialSelect ||
                    newPage == HomeManager.PageType.Purchase ||
                    isOptionMenu(newPage) ||
                    isGuildMenu(newPage))
                { 
                    // Plays the show animation even when the button is already visible, and marks
                    // it as shown for the next page change.
                    PlayAnimation(m_backButton, true);
                    isPreviewBackButton = true;
                }
                else
                {
                    // Hides only if this method showed it before, so repeated moves between pages
                    // without a back button do not replay the out animation.
                    if (isPreviewBackButton)
                    {
                        PlayAnimation(m_backButton, false);
                        isPreviewBackButton = false;
                    }
                }
            }
        }

        /// <summary>
        /// Picks which drop-down button the nav table shows for a page: eight listed pages get the
        /// help menu ("03"), every other page gets none ("non").
        /// </summary>
        public void ChangeMenuButtonView(HomeManager.PageType newPage)
        {
            // These four pages return early, so the nav table keeps the menu type of the previous
            // page.
            if (newPage == HomeManager.PageType.GuildTop ||
                newPage == HomeManager.PageType.SayItSelectPack ||
                newPage == HomeManager.PageType.SayItBookVocabulary ||
                newPage == HomeManager.PageType.SayItBookSentence)
            {
                return;
            }

            if (newPage == HomeManager.PageType.Study||
                newPage == HomeManager.PageType.SayItSelect ||
                newPage == HomeManager.PageType.SpeachTraining ||
                newPage == HomeManager.PageType.Factory ||
                newPage == HomeManager.PageType.RolePlay ||
                newPage == HomeManager.PageType.MiniGameSelect ||
                newPage == HomeManager.PageType.Friend||
                newPage == HomeManager.PageType.Guild)
            {
                ChangeMenyuType(MenuType.Help);
            }
            else
            {
                ChangeMenyuType(MenuType.Non);
            }

        }

        /// <summary>
        /// Plays the select sound on every press, but runs the armed action only once: the event is
        /// set to null after Invoke, so later presses do nothing until SetEvent is called again.
        /// </summary>
        public void BackButotn_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            
            if (m_backButtonEvent != null)
            {
                m_backButtonEvent.Invoke();
                m_backButtonEvent = null;
            }
        }

        /// <summary>
        /// True for the six settings-style pages, which all show the back button in ChangeTitle.
        /// </summary>
        private bool isOptionMenu(HomeManager.PageType newPage)
        {
            bool isOption = false;
            switch (newPage)
            {
                
                case HomeManager.PageType.Option:
                case HomeManager.PageType.MicSetting:
                case HomeManager.PageType.Contact:
                case HomeManager.PageType.Terms:
                case HomeManager.PageType.License:
                case HomeManager.PageType.Help:
                    isOption = true;
                    break;
            }
            return isOption;
        }

        /// <summary>
        /// True for the nine guild pages; ChangeTitle uses it to show the back button on all of
        /// them.
        /// </summary>
        private bool isGuildMenu(HomeManager.PageType newPage)
        {
            bool isGuild = false;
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
                    isGuild = true;
                    break;
            }
            return isGuild;
        }

        /// <summary>
        /// Runs when the guild toggle changes, including when the filter's tap lambda flips it. It
        /// plays the button animation for the new value, then flips isGuildMenuOpen and opens or
        /// closes the drop-down. Opening also sets which items are enabled and creates the
        /// tap-to-close filter.
        /// </summary>
        private void GuildMenuToggle_OnValueChanged(bool value)
        {
            Debug.Log("トグル");
            // isPlaySE is shared with the other two toggles, so only the very first toggle
            // callback of any menu is silent.
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            }
            else
            {
                isPlaySE = true;
            }

            var uI = m_guildMenuToggle.GetComponent<UguiInfoComponent>();
            var aLayout = uI.View as AbsoluteLayout;
            if (value)
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // While closed, the menu opens only if this object has a direct child with this exact
            // name; otherwise the method stops after the button animation and the open flag is not
            // flipped. Once open, the check is skipped so closing always proceeds.
            if (!isGuildMenuOpen && this.gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                return;
            }
            isGuildMenuOpen = !isGuildMenuOpen;

            if (isGuildMenuOpen)
            {
                // Moves the nav table to the front among its siblings so the menu draws above
                // them.
                m_navMenuTable.transform.SetAsLastSibling();
                // The member item is disabled for official guilds, and the withdrawal item when
                // position is exactly 1.
                m_guildMemberButton.SetValid(!PlayData.Instance.isGuildTopInfo.isOfficial);
                m_guildWithdrawalButton.SetValid(!(PlayData.Instance.isGuildTopInfo.position == 1));

                // Tapping the filter inverts the toggle, which runs this handler again and takes
                // the close branch.
                CreateFilter(() =>
                {
                    m_guildMenuToggle.isOn = !(m_guildMenuToggle.isOn);
                });

                // Replays the button animation to match the new open state after the flag flip.
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            // Plays the open or close animation of the menu items; closing removes the filter once
            // the last item has finished.
            GuildMenuControl(isGuildMenuOpen);
        }

        /// <summary>
        /// Mission, member, unconfirm and info clear the open flag and play the close animation;
        /// the toggle's isOn is left as it is. Withdrawal only plays the sound.
        /// </summary>
        public void GuildMenuButton_OnClick(GuildMenu menuType)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            switch (menuType)
            {
                case GuildMenu.mission:
                    isGuildMenuOpen = false;
                    GuildMenuControl(false);
                    break;
                case GuildMenu.member:
                    isGuildMenuOpen = false;
                    GuildMenuControl(false);
                    break;
                case GuildMenu.unconfirm:
                    isGuildMenuOpen = false;
                    GuildMenuControl(false);
                    break;
                case GuildMenu.info:
                    isGuildMenuOpen = false;
                    GuildMenuControl(false);
                    break;
                case GuildMenu.withdrawal:
                    break;
                default:
                    break;
            }
        }

        void LeaveOkAction()
        {
            // The leave request takes several frames, so it runs as a coroutine on this component.
            this.StartCoroutine(LeaveGuild());
        }

        /// <summary>
        /// Sends the leave request for the stored guild id and waits for it. On success it replaces
        /// the current popup, waits one frame, then shows an OK popup naming the guild; pressing OK
        /// releases it, closes the guild menu and jumps to the Guild page. On failure nothing
        /// further happens here.
        /// </summary>
        IEnumerator LeaveGuild()
        {
            yield return HomeManager.Instance().isGuildApiData
                .GuildLeave(PlayData.Instance.isGuildId);
            
            if (HomeManager.Instance().isGuildApiData.isSuccess)
            {
                HomeManager.Instance().ReleasePopup();
                // One frame between releasing the old popup and showing the new one.
                yield return null;
                HomeManager.Instance().ShowOkPopup(
                    "「" + PlayData.Instance.isGuildTopInfo.guildName + "」\nから退会しました。",
                    () =>
                    {
                        PopupManager.ReleasePopup();
                        GuildMenuControl(false);
                        HomeManager.Instance().PageJump(HomeManager.PageType.Guild);
                    }, false, false);
            }
        }

        /// <summary>
        /// Animates every child of the guild menu base with the k02 label set when the stored
        /// position is above 0, otherwise the k01 set. When closing, the last child's end callback
        /// runs CloseMenu; an empty layout therefore never calls CloseMenu and leaves the filter in
        /// place.
        /// </summary>
        void GuildMenuControl(bool isOpen)
        {
            var aLayout = m_guildMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < aLayout.viewCount; ++i)
            {
                if (isOpen)
                {
                    if (PlayData.Instance.isGuildTopInfo.position > 0)
                    {
                        aLayout[i].StartAnimGoStop("st_wait_k02", "st_stop_k02");
                    } else
                    {
                        aLayout[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                    }
                }
                else
                {
                    if (PlayData.Instance.isGuildTopInfo.position > 0)
                    {
                        aLayout[i].StartAnimGoStop("go_out_k02", "st_out_k02");
                    }
                    else
                    {
                        aLayout[i].StartAnimGoStop("go_out_k01", "st_out_k01");
                    }
                    // Only the last child gets the end action, so CloseMenu runs once per close
                    // and not once per item.
                    if (i == aLayout.viewCount - 1)
                    {
                        aLayout[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the guild toggle for the say-it drop-down: button animation, name check,
        /// flag flip, then open with filter or close. It has no item validity step.
        /// </summary>
        private void SayItMenuToggle_OnValueChanged(bool value)
        {
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            }
            else
            {
                isPlaySE = true;
            }

            var uI = m_sayItMenuToggle.GetComponent<UguiInfoComponent>();
            var aLayout = uI.View as AbsoluteLayout;
            if (value)
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }


            // Opening needs a direct child with this name; closing does not.
            if (!isSayItMenuOpen && this.gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                return;
            }
            isSayItMenuOpen = !isSayItMenuOpen;

            if (isSayItMenuOpen)
            {
                m_navMenuTable.transform.SetAsLastSibling();

                // Tapping the filter inverts this toggle and so closes the say-it menu through
                // this handler.
                CreateFilter(() =>
                {
                    m_sayItMenuToggle.isOn = !(m_sayItMenuToggle.isOn);
                });
                
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            SayItMenuControl(isSayItMenuOpen);
        }

        /// <summary>
        /// Only OriginalPack closes the menu; Help plays the sound alone. Both leave the toggle's
        /// isOn unchanged.
        /// </summary>
        void SayItMenuButton_OnClick(SayItMenu type)
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            switch (type)
            {
                case SayItMenu.Help:

                    break;
                case SayItMenu.OriginalPack:
                    isSayItMenuOpen = false;
                    SayItMenuControl(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens or closes the say-it items with the k01 label pairs; as in GuildMenuControl, the
        /// last item's end callback runs CloseMenu on close.
        /// </summary>
        void SayItMenuControl(bool isOpen)
        {
            var aLayout = m_sayItMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < aLayout.viewCount; ++i)
            {
                if (isOpen)
                {
                    aLayout[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                }
                else
                {
                    aLayout[i].StartAnimGoStop("go_out_k01", "st_out_k01");
                    if (i == aLayout.viewCount - 1)
                    {
                        aLayout[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }


        /// <summary>
        /// Same flow as the other toggles for the single-item help drop-down, tracked by
        /// isHelpMenuOpen.
        /// </summary>
        private void HelpMenuToggle_OnValueChanged(bool value)
        {
            if (isPlaySE)
            {
                SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            }
            else
            {
                isPlaySE = true;
            }

            var uI = m_helpMenuToggle.GetComponent<UguiInfoComponent>();
            var aLayout = uI.View as AbsoluteLayout;
            if (value)
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }


            // Opening needs a direct child with this name; closing does not.
            if (!isHelpMenuOpen && this.gameObject.transform.Find("tbl_nav (AbsoluteLayout)") == null)
            {
                return;
            }
            isHelpMenuOpen = !isHelpMenuOpen;

            if (isHelpMenuOpen)
            {
                m_navMenuTable.transform.SetAsLastSibling();
                // Tapping the filter inverts this toggle and so closes the help menu through this
                // handler.
                CreateFilter(() =>
                {
                    m_helpMenuToggle.isOn = !(m_helpMenuToggle.isOn);
                });
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_on_k01");
                }
            }
            else
            {
                for (int i = 0; i < aLayout.viewCount; i++)
                {
                    aLayout[i].StartAnimGoStop("st_bot_off_k01");
                }
            }

            HelpMenuControl(isHelpMenuOpen);
        }

        /// <summary>
        /// Plays the select sound only; it does not close the help menu.
        /// </summary>
        void HelpMenuButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
        }

        /// <summary>
        /// Opens or closes the help items with the k01 label pairs; closing removes the filter once
        /// the last item finishes.
        /// </summary>
        void HelpMenuControl(bool isOpen)
        {
            var aLayout = m_helpMenuBase.View as AbsoluteLayout;

            for (int i = 0; i < aLayout.viewCount; ++i)
            {
                if (isOpen)
                {
                    aLayout[i].StartAnimGoStop("st_wait_k01", "st_stop_k01");
                }
                else
                {
                    aLayout[i].StartAnimGoStop("go_out_k01", "st_out_k01");
                    if (i == aLayout.viewCount - 1)
                    {
                        aLayout[i].FrameAnimation.SetAnimEndAction(CloseMenu);
                    }
                }
            }
        }

        /// <summary>
        /// 黒フィルター作成
        /// </summary>
        /// <param name="action"> フィルターを押したときする処理 </param>
        private void CreateFilter(UnityAction action)
        {
            // Does nothing while a filter already exists, so a second open before CloseMenu keeps
            // the first filter and its first tap action.
            if (m_blackFilter == null)
            {
                m_blackFilter = new GameObject();
                //生成したものを、キャンバスの子に設定
                m_blackFilter.SetParent(GameObject.Find("uGuiCanvas").gameObject);
                //名前付け
                m_blackFilter.name = "blackFilter";
                // 色設定
                m_blackFilter.AddComponent<Image>().color = new Color(0, 0, 0, 0.25f);
                // RectTransformを取得して
                var rectTransform = m_blackFilter.GetComponent<RectTransform>();
                // RectTransformを変更
                rectTransform.anchorMin = Vector2.zero;
                // Anchors at (0,0) and (1,1) with zero offsets stretch the filter over its
                // parent's whole rect.
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = rectTransform.offsetMax = Vector2.zero;

                // ボタンを加える処理
                m_blackFilter.AddComponent<Button>().onClick.AddListener(action);
                // First placed under the canvas found by name, then moved under the nav table, so
                // it is destroyed or moved with that table.
                m_blackFilter.SetParent(m_navMenuTable.gameObject);
                // As first child it draws behind the menu items inside the nav table, so taps on
                // the items still reach their buttons.
                m_blackFilter.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Builds the label from the MenuType ordinal with two digits, e.g. Help (3) gives "03", or
        /// "non" for Non, and plays it on every AbsoluteLayout child of the nav table.
        /// </summary>
        private void ChangeMenyuType(MenuType type)
        {
            string typeName = (type == MenuType.Non) ? "non" : ((int)type).ToString("00");

            var rootLayout = m_navMenuTable.View as AbsoluteLayout;
            for (int i = 0; i < rootLayout.viewCount; i++)
            {
                var view = rootLayout[i];
                if (view is AbsoluteLayout)
                {
                    view.StartAnimGoStop(typeName);
                }
            }

        }
        /// <summary>
        /// Safe to call repeatedly: it only destroys when a filter exists and then clears the
        /// reference so CreateFilter can build a new one.
        /// </summary>
        void RemoveFilter()
        {
            if (m_blackFilter != null)
            {
                Destroy(m_blackFilter.gameObject);
                m_blackFilter = null;
            }
        }

        /// <summary>
        /// End callback of a menu's close animation: removes the filter and puts the nav table back
        /// as the last child of this object.
        /// </summary>
        void CloseMenu()
        {
            RemoveFilter();
            m_navMenuTable.transform.SetParent(this.transform);
            m_navMenuTable.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Plays the select sound, then opens the how-to-play popup with the Home help type passed
        /// as an int.
        /// </summary>
        public void HowToPlayButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            PopupManager.GetHowToPlayPopup((int)PlayData.HelpType.Home, true);
        }
    }

}//Project.Home
