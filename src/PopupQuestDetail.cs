/*
 * Drives the quest detail popup: it shows one chosen small item, lets the player pick a play mode
 * and starts that item on the server before changing scene. `Setup` stores the item, then
 * `Initialize` adds one API component per category, wires the OK and Cancel buttons and calls
 * `SetGameType`. `SetGameType` reads the shared `PlayData` selection to pick a tab layout, and it
 * draws the reward, battery/gold and level views. Tab clicks run through `SetTab` into `ChangeTab`
 * and `SetLPT` or `SetQCR`, which write the chosen mode back into `PlayData`. OK checks battery
 * (and gold for mini-games), then `QuestStart` calls the matching start API and loads the scene on
 * success.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.Home;
using UnityEngine.SceneManagement;

/// クエスト詳細ポップアップ
public class PopupQuestDetail : PopupBase
{
    /// <summary>タブボタンの選択</summary>
    public enum SelectTab
    {
        /// <summary>
        /// `left` is value 0, the default of `m_selectTab`, so the left tab is the one shown as
        /// selected the first time `SetTab` runs.
        /// </summary>
        left,
        center,
        right
    }
    
    /// <summary>タブの種類</summary>
    public enum TabType
    {
        /// <summary>LPT</summary>
        LPT,
        /// <summary>クイズ/会話/レビュー</summary>
        QCR = 2,
        /// <summary>なし</summary>
        Non
    }

    /// <summary>クエスト表示タイプ（ステップ）</summary>
    [SerializeField]
    public UguiInfoComponent m_displayType;

    /// <summary>タブタイトルのテキストリスト</summary>
    [SerializeField]
    public List<UguiInfoComponent> m_tabTitleTextList;

    #region ステップクエスト

    /// <summary>
    /// Step tab buttons. `SetGameType` wires them and makes them the active tabs only when the tab
    /// type is LPT.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_leftStepTab;
    
    [SerializeField]
    public UguiInfoComponent m_centerStepTab;
    
    [SerializeField]
    public UguiInfoComponent m_rightStepTab;

    #endregion

    #region 特殊クエスト

    /// <summary>
    /// Tab buttons wired and made active when the tab type is QCR, the only other tabbed case.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_leftTab;

    [SerializeField]
    public UguiInfoComponent m_centerTab;

    [SerializeField]
    public UguiInfoComponent m_rightTab;
    
    /// <summary>
    /// Plays animation "02" only for the Lightning mini-game in the tabless mini-game layout.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_label;

    #endregion

    #region チュートリアル
    /// <summary>
    /// Rewritten with a fixed per-tab text by `SetLPT` or `SetQCR` each time the selected tab
    /// changes.
    /// </summary>
    [SerializeField]
    public Text m_tabExplain;
    /// <summary>
    /// Receives the item comment, or the item name for mini-games.
    /// </summary>
    [SerializeField]
    public Text m_gameExplain;
    #endregion

    /// <summary>左側タブ</summary>
    private LayoutUGUIButton m_activeLeftTab;

    /// <summary>中央タブ</summary>
    private LayoutUGUIButton m_activeCenterTab;

    /// <summary>右側タブ</summary>
    private LayoutUGUIButton m_activeRightTab;

    /// <summary>OKボタン</summary>
    [SerializeField]
    public UguiInfoComponent m_okButton;

    /// <summary>キャンセルボタン</summary>
    [SerializeField]
    public UguiInfoComponent m_cancelButton;

    /// <summary>開始する小項目カテゴリ</summary>
    private SmallItem m_smallItem = new SmallItem();

    /// <summary>表示するクエスト詳細の中身の情報</summary>
    [SerializeField]
    public UguiInfoComponent m_level;

    /// <summary>表示するレベルの数字</summary>
    [SerializeField]
    public LayoutUGUINumber m_numLevel;

    /// <summary>
    /// `SetGameType` finds the number views under this object by their child names "num_l_battery
    /// (AbsoluteLayout)" and "num_l_gold (AbsoluteLayout)", so those hierarchy names must stay as
    /// they are.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_battery;

    /// <summary>
    /// Each `AbsoluteLayout` child is given one animation key, which depends on the layout and on
    /// whether the item is cleared.
    /// </summary>
    [SerializeField]
    public UguiInfoComponent m_rewardType;

    /// <summary>
    /// Its sprite is replaced with the thumbnail of whichever reward the current layout or tab
    /// selects.
    /// </summary>
    [SerializeField]
    public ImageEx m_rewardIcon;
    
    #region INVENTORY

    /// <summary>イベントボーナスのリクエストデータ</summary>
    [HideInInspector]
    public InventoryApiData isInventoryApiData;

    #endregion INVENTORY

    #region QUEST

    /// <summary>クエストのリクエストデータ</summary>
    [HideInInspector]
    public QuestApiData isQuestApiData;

    #endregion QUEST

    #region STORY

    /// <summary>Storyのリクエストデータ</summary>
    [HideInInspector]
    public StoryApiData isStoryApiData;

    #endregion STORY

    #region SAY_IT

    /// <summary>発話鍛錬のリクエストデータ</summary>
    [HideInInspector]
    public SayItApiData isSayItApiData;

    #endregion SAY_IT

    #region SPKNG_TR

    /// <summary>SpkngTrのリクエストデータ</summary>
    [HideInInspector]
    public SpkngTrApiData isSpkngTrApiData;

    #endregion SPKNG_TR

    #region MINI_LESSON

    /// <summary>MiniLessonのリクエストデータ</summary>
    [HideInInspector]
    public MiniLessonApiData isMiniLessonApiData;

    #endregion MINI_LESSON
    
    #region ROLEPLAY

    /// <summary>ロールプレイのリクエストデータ</summary>
    [HideInInspector]
    public RoleplayApiData isRolePlayApiData;

    #endregion ROLEPLAY

    #region MINI_GAME

    /// <summary>ミニゲームのリクエストデータ</summary>
    [HideInInspector]
    public MiniGameApiData isMiniGameApiData;

    #endregion MINI_GAME

    #region SPECIAL

    /// <summary>スペシャルのリクエストデータ</summary>
    [HideInInspector]
    public CollaborationApiData isCollaborationApiData;

    #endregion SPECIAL

    /// <summary>表示するタブ</summary>
    private TabType m_tabType;

    /// <summary>選択しているタブ</summary>
    private SelectTab m_selectTab;
    
    /// <summary>開始処理中かどうか（二重開始防止）</summary>
    private bool isWait = false;

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Initialize()
    {
        //コンポーネントのアタッチ
        isQuestApiData = gameObject.AddComponent<QuestApiData>();
        // Every API component is added here, so `QuestStart` depends on `Initialize` having run
        // before OK is pressed; each one is later awaited and then checked through its `isSuccess`
        // flag.
        isStoryApiData = gameObject.AddComponent<StoryApiData>();
        isSayItApiData = gameObject.AddComponent<SayItApiData>();
        isSpkngTrApiData = gameObject.AddComponent<SpkngTrApiData>();
        isMiniLessonApiData = gameObject.AddComponent<MiniLessonApiData>();
        isRolePlayApiData = gameObject.AddComponent<RoleplayApiData>();
        isMiniGameApiData = gameObject.AddComponent<MiniGameApiData>();
        isCollaborationApiData = gameObject.AddComponent<CollaborationApiData>();
        // Added like the others, though the start flow below never calls it.
        isInventoryApiData = gameObject.AddComponent<InventoryApiData>();

        //OKボタンイベント追加
        m_okButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);

        //CancelButtonイベント追加
        m_cancelButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
        
        // `SetGameType` reads `m_smallItem`, so `Setup` has to be called before `Initialize`;
        // otherwise the default empty `SmallItem` is drawn.
        SetGameType();
    }


    /// <summary>
    /// ゲームモードの見た目を変える
    /// </summary>
    public void SetGameType()
    {
        // Chooses between layout animations "00" and "01" for tabbed layouts only; in tabless
        // layouts its value is never read.
        bool isFade = true;
        
        // First pass: maps the selected category (and, for training, its subtype) to a tab type. A
        // category that matches no case keeps the default `TabType` value, LPT.
        switch (PlayData.Instance.SelectedCategory)
        {
            // クエスト
            case PlayData.Category.Quest:
                m_tabType = TabType.LPT;
                isFade = true;
                break;
            // Story
            case PlayData.Category.Story:
                m_tabType = TabType.LPT;
                isFade = true;
                break;
            // トレーニング
            case PlayData.Category.Training:
                switch (PlayData.Instance.SelectedTrainingType)
                {
                    // 発話鍛錬
                    case PlayData.TrainingType.SayIt:
                        m_tabType = TabType.QCR;
                        isFade = false;
                        // These two SayIt types show no tabs. Because `SetQCR` never runs for
                        // them, the SayIt mode is forced to Quiz here instead of by a tab click.
                        if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.GiveExamples)
                        {
                            m_tabType = TabType.Non;
                            PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;
                        }
                        else if (PlayData.Instance.SelectedSayItType == PlayData.SayItType.TOEICQuiz)
                        {
                            m_tabType = TabType.Non;
                            PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;
                        }
                        break;
                    // 話す練習
                    case PlayData.TrainingType.SpeachTraining:
                        m_tabType = TabType.LPT;
                        isFade = true;
                        break;
                    // ミニレッスン
                    case PlayData.TrainingType.MiniLesson:
                        // ミニレッスンのおまけタブを無しに
                        m_tabType = TabType.Non;
                        // `isFade` is left at true here, but the value does not matter because
                        // `Non` skips the tabbed branch.
                        break;
                    // ロールプレイ
                    case PlayData.TrainingType.RolePlay:
                        // ロールプレイの仕事面談ではLPTにする
                        if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.Interview || PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.JobTrial)
                        {
                            // Interview and JobTrial are the only role-play types that get tabs.
                            // Every other role-play type, including SpeakingCheck, ends up with no
                            // tabs.
                            m_tabType = TabType.LPT;
                            isFade = true;
                        }
                        else if (PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                        {
                            m_tabType = TabType.Non;
                            isFade = false;
                        }
                        else
                        {
                            // それ以外はロールプレイのおまけタブを無しに
                            m_tabType = TabType.Non;
                            isFade = false;
                        }
                        break;
                }

                break;
            // ミニゲーム
            case PlayData.Category.MiniGame:
                // ミニゲームのおまけタブを無しに
                m_tabType = TabType.Non;
                isFade = false;
                break;
            // スペシャル
            case PlayData.Category.Special:
                m_tabType = TabType.LPT;
                isFade = true;
                break;
        }

        
        // Second pass: `m_displayType` is assumed to be an `AbsoluteLayout`, and its animation key
        // picks which layout is visible.
        AbsoluteLayout con = m_displayType.View as AbsoluteLayout;
        if (m_tabType == TabType.Non)
        {
            // OPPT role-play shows layout "02" with the reward area set to "non" and no reward
            // icon set. Later in this method, the level views are also hidden for this type.
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay && PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
            {
                con.StartAllAnimGoStop("02");
                m_gameExplain.text = m_smallItem.comment;

                AbsoluteLayout rewardCon = m_rewardType.View as AbsoluteLayout;
                rewardCon.StartAllAnimGoStop("non");
            }
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt
                     && (PlayData.Instance.SelectedSayItType == PlayData.SayItType.GiveExamples || PlayData.Instance.SelectedSayItType == PlayData.SayItType.TOEICQuiz))
            {
                // Layout "02" with every reward child at "00" and the constant reward icon,
                // regardless of clear state.
                con.StartAllAnimGoStop("02");
                m_gameExplain.text = m_smallItem.comment;
                AbsoluteLayout rewardCon = m_rewardType.View as AbsoluteLayout;
                for (int i = 0; i < rewardCon.viewCount; i++)
                {
                    if (rewardCon[i] is AbsoluteLayout)
                    {
                        rewardCon[i].StartAnimGoStop("00");
                    }
                }

                m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(m_smallItem.ConstantReward.itemType, m_smallItem.ConstantReward.itemId, m_smallItem.ConstantReward.pointType);
            }
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.MiniGame)
            {
                // Mini-games use layout "03": the level goes into the number view and the item
                // name, rather than its comment, goes into the explanation text.
                con.StartAllAnimGoStop("03");
                m_numLevel.SetNumber(m_smallItem.level);
                m_gameExplain.text = m_smallItem.smallItemName;

                AbsoluteLayout noTabRewardCon = m_rewardType.View as AbsoluteLayout;
                for (int i = 0; i < noTabRewardCon.viewCount; i++)
                {
                    if (noTabRewardCon[i] is AbsoluteLayout)
                    {
                        noTabRewardCon[i].StartAnimGoStop("00");
                    }
                }
                if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Lightning)
                {
                    m_label.View.StartAnimGoStop("02");
                }
                // Mini-games always show the constant reward, whatever the clear state.
                Reward reward = m_smallItem.ConstantReward;
                m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(reward.itemType, reward.itemId, reward.pointType);
            }
            else
            {
                // Any other tabless case, such as MiniLesson or non-OPPT role-play. A cleared item
                // shows reward key "00" with its constant reward, and an uncleared item shows "02"
                // with its first reward.
                con.StartAllAnimGoStop("02");
                AbsoluteLayout noTabRewardCon = m_rewardType.View as AbsoluteLayout;
                for (int i = 0; i < noTabRewardCon.viewCount; i++)
                {
                    if (noTabRewardCon[i] is AbsoluteLayout)
                    {
                        noTabRewardCon[i].StartAnimGoStop(m_smallItem.isClear?"00":"02");
                    }
                }
                m_gameExplain.text =  m_smallItem.comment;
                Reward reward = m_smallItem.isClear ? m_smallItem.ConstantReward : m_smallItem.FirstReward;
                m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(reward.itemType, reward.itemId, reward.pointType);
            }
        }
        else
        {
            // QCR is the only tabbed type given `isFade` false, so it gets layout "01"; the LPT
            // cases get "00".
            con.StartAllAnimGoStop(isFade?"00":"01");
            if (m_tabType == TabType.LPT)
            {
                // Listeners are added, never removed, so this wiring assumes `SetGameType` runs
                // once per popup instance.
                m_leftStepTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.left));
                m_centerStepTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.center));
                m_rightStepTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.right));

                // `ChangeTab` works only through these three references. That is why `SetTab` must
                // never run in a tabless layout, where they stay null.
                m_activeLeftTab = m_leftStepTab.GetComponent<LayoutUGUIButton>();
                m_activeCenterTab = m_centerStepTab.GetComponent<LayoutUGUIButton>();
                m_activeRightTab = m_rightStepTab.GetComponent<LayoutUGUIButton>();
            }
            else
            {
                m_leftTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.left));
                m_centerTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.center));
                m_rightTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => TabButton_OnClick(SelectTab.right));

                m_activeLeftTab = m_leftTab.GetComponent<LayoutUGUIButton>();
                m_activeCenterTab = m_centerTab.GetComponent<LayoutUGUIButton>();
                m_activeRightTab = m_rightTab.GetComponent<LayoutUGUIButton>();
            }

            foreach (UguiInfoComponent tabTitleText in m_tabTitleTextList)
            {
                // The enum value drives the title animation key, e.g. LPT = 0 gives "00" and QCR =
                // 2 gives "02"; `Non` never reaches this line.
                tabTitleText.View.StartAnimGoStop(((int)m_tabType).ToString("00"));
            }

            // Applies the initial selection (`left` unless a tab was already chosen) so the tabs
            // and reward show a consistent state from the start.
            SetTab();
        }

        AbsoluteLayout conB = m_battery.View as AbsoluteLayout;
        // Battery only: key "00" and the battery number. Battery and gold: key "01" and both
        // numbers. Otherwise every child gets "non". For example, battery 5 with gold 0 shows "00"
        // and 5, while battery 0 with gold 100 falls to "non".
        if (m_smallItem.battery > 0 && m_smallItem.gold == 0)
        {
            for (int i = 0; i < conB.viewCount; i++)
            {
                if (conB[i] is AbsoluteLayout)
                {
                    conB[i].StartAnimGoStop("00");
                }
            }
            m_battery.transform.Find("num_l_battery (AbsoluteLayout)").GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.battery);
        }
        else if (m_smallItem.battery > 0 && m_smallItem.gold > 0)
        {
            for (int i = 0; i < conB.viewCount; i++)
            {
                if (conB[i] is AbsoluteLayout)
                {
                    conB[i].StartAnimGoStop("01");
                }
            }
            
            m_battery.transform.Find("num_l_battery (AbsoluteLayout)").GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.battery);
            m_battery.transform.Find("num_l_gold (AbsoluteLayout)").GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.gold);
        }
        else
        {
            conB.StartAllAnimGoStop("non");
        }
        
        if (PlayData.Instance.SelectedCategory == PlayData.Category.Training && PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay && PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.OPPT)
        {
            // For OPPT the level views are disabled rather than animated.
            m_displayType.transform.Find("q_d_fnt_lv (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.enabled = false;
            m_level.View.enabled = false;
        }
        else
        {
            // Each child of the level layout gets the level as a two-digit key, e.g. level 3 plays
            // "03". Unlike the other loops here, the children are not checked to be
            // `AbsoluteLayout`.
            AbsoluteLayout con2 = m_level.View as AbsoluteLayout;
            for (int i = 0; i < con2.viewCount; i++)
            {
                con2[i].StartAnimGoStop(m_smallItem.level.ToString("00"));
            }
        }
    }

    /// <summary>
    /// 情報をセットする
    /// </summary>
    /// <param name="smallItem">小項目カテゴリ開始するゲーム名</param>
    public void Setup(SmallItem smallItem)
    {
        // Only stores the reference; nothing is redrawn until `Initialize` and `SetGameType` run.
        m_smallItem = smallItem;
    }

    /// <summary>
    /// タブボタンが押されたときのイベント
    /// </summary>
    /// <param name="tab">どのボタンが押されたか</param>
    public void TabButton_OnClick(SelectTab tab)
    {
        // Clicking the tab that is already selected returns early, with no sound, no `PlayData`
        // change and no redraw.
        if (m_selectTab == tab)
        {
            return;
        }

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        
        m_selectTab = tab;
        SetTab();
    }

    /// <summary>
    /// 選択されたタブを変更する
    /// </summary>
    private void SetTab()
    {
        // The selected tab is passed to `ChangeTab` as the single true flag, and the tab type then
        // chooses which content routine fills the panel.
        switch (m_selectTab)
        {
            case SelectTab.left:
                ChangeTab(true, false, false);
                break;
            case SelectTab.center:
                ChangeTab(false, true, false);
                break;
            case SelectTab.right:
                ChangeTab(false, false, true);
                break;
        }

        if (m_tabType == TabType.LPT)
        {
            SetLPT();
        }
        else if (m_tabType == TabType.QCR)
        {
            SetQCR();
        }
    }

    /// <summary>
    /// LPTの情報に変更する
    /// </summary>
    private void SetLPT()
    {
        // Uncleared items always show the first reward. Once cleared, the reward comes from the
        // selected mode, e.g. a cleared item on the center tab shows `PracticeReward`.
        Reward tabRewardReward = m_smallItem.FirstReward;
        switch (m_selectTab)
        {
            case SelectTab.left:
                // The chosen LPT mode is kept on the shared `PlayData` instance rather than in
                // this popup.
                PlayData.Instance.LPTMode = PlayData.LPT.Learn;
                m_tabExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって表現を身につけよう！";
                if(m_smallItem.isClear)tabRewardReward = m_smallItem.LearnReward;
                break;
            case SelectTab.center:
                PlayData.Instance.LPTMode = PlayData.LPT.Practice;
                m_tabExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話して記憶定着させよう！";
                if(m_smallItem.isClear)tabRewardReward = m_smallItem.PracticeReward;
                break;
            case SelectTab.right:
                PlayData.Instance.LPTMode = PlayData.LPT.Try;
                m_tabExplain.text = "お手本なしで発話してみよう！\n適切な言葉を自由に使いこなそう！";
                if(m_smallItem.isClear)tabRewardReward = m_smallItem.TryReward;
                break;
            default:
                break;
        }

        // The reward key tracks clear state the same way as the tabless default layout: cleared
        // plays "00", uncleared plays "02".
        AbsoluteLayout noTabRewardCon = m_rewardType.View as AbsoluteLayout;
        for (int i = 0; i < noTabRewardCon.viewCount; i++)
        {
            if (noTabRewardCon[i] is AbsoluteLayout)
            {
                noTabRewardCon[i].StartAnimGoStop(m_smallItem.isClear?"00":"02");
            }
        }

        m_gameExplain.text = m_smallItem.comment;
        m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(tabRewardReward.itemType, tabRewardReward.itemId, tabRewardReward.pointType);
        Debug.Log("LPTモード:" + PlayData.Instance.LPTMode.ToString());
    }

    /// <summary>
    /// QCRの情報に変更する
    /// </summary>
    private void SetQCR()
    {
        // Each tab stores a different SayIt mode on `PlayData`: left is Quiz, center is Repeat,
        // right is Check.
        switch (m_selectTab)
        {
            case SelectTab.left:
                PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Quiz;
                m_tabExplain.text = "出題された問題にチャレンジしよう！\n全問正解を目指そう！";
                break;
            case SelectTab.center:
                PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Repeat;
                m_tabExplain.text = "お手本に続けて発話しよう！\n正しいイントネーションを身につけよう！";
                break;
            case SelectTab.right:
                PlayData.Instance.SelectedSayItMode = PlayData.SayItMode.Check;
                m_tabExplain.text = "問題を答えた後に正しい発話を確認しよう！";
                break;
            default:
                break;
        }
        
        // 暫定的に同じアイコンに差し替え
        AbsoluteLayout noTabRewardCon = m_rewardType.View as AbsoluteLayout;
        // Unlike LPT, every tab and clear state shows key "00" with the constant reward.
        for (int i = 0; i < noTabRewardCon.viewCount; i++)
        {
            if (noTabRewardCon[i] is AbsoluteLayout)
            {
                noTabRewardCon[i].StartAnimGoStop("00");
            }
        }

        Debug.Log(PlayData.Instance.SelectedSayItMode.ToString() + " を選択");
        m_gameExplain.text = m_smallItem.comment;
        Reward reward = m_smallItem.ConstantReward;
        m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(reward.itemType, reward.itemId, reward.pointType);
    }

    /// <summary>
    /// タブの変更をする。
    /// </summary>
    /// <param name="leftEnable">左側</param>
    /// <param name="centerEnable">中央</param>
    /// <param name="rightEnable">右側</param>
    private void ChangeTab(bool leftEnable, bool centerEnable, bool rightEnable)
    {
        // Fixed order left, center, right, matching the three flags.
        var listLayoutUGUIButton = new List<LayoutUGUIButton>() { m_activeLeftTab, m_activeCenterTab, m_activeRightTab };
        var isValid = new List<bool>() { leftEnable, centerEnable, rightEnable };
        for (int i = 0; i < listLayoutUGUIButton.Count; ++i)
        {
            // Each button gets the inverse of its selected flag, so the selected tab is passed
            // false and the other two true.
            listLayoutUGUIButton[i].SetValid(!isValid[i], true);

            var con = listLayoutUGUIButton[i].GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            for (int j = 0; j < con.viewCount; j++)
            {
                ViewBase view = con[j];
                if (view is AbsoluteLayout)
                {
                    if (isValid[i])
                    {
                        // Only `AbsoluteLayout` children are animated; the selected tab plays the
                        // "on" pair of animations and the others play the "off" pair.
                        view.StartAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
                    }
                    else
                    {
                        view.StartAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                    }
                }
            }
        }
    }

    /// <summary>
    /// OKボタンが押されたとき
    /// </summary>
    public void OkButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        
        // Zero battery cost skips all checks and starts immediately.
        if (m_smallItem.battery > 0)
        {
            // Too little stamina opens an OK/Cancel popup, where OK leads to the charge popup and
            // Cancel just closes the small popup; the quest is not started.
            if (m_smallItem.battery > PlayData.Instance.isStamina)
            {
                PopupManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkCancelPopup(PopupS_Controller.TitleType.Empty,
                                                                                                PopupS_Controller.InfoLevel.Normal,
                                                                                                "バッテリーが足りません。\nアイテムを使用しますか？",
                                                                                                BatteryCharge, CancelAction);
                return;
            }
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.MiniGame)
            {
                // Mini-game gold is checked against `isMoney` only here, after the battery check
                // has passed, so it applies only when the battery cost is above zero.
                if (m_smallItem.gold > PlayData.Instance.isMoney)
                {
                    PopupManager.GetOkPopupSmall("ゴールドが足りません。", PopupManager.ReleasePopupS);
                    return;
                }
            }

            // Both paths run the same coroutine. Its `isWait` guard keeps repeated presses from
            // sending a second start request.
            StartCoroutine(QuestStart());
        }
        else
        {
            StartCoroutine(QuestStart());
        }
    }

    public void BatteryCharge()
    {
        // Closes both the small and medium popups before opening the charge popup, so no
        // confirmation dialog is left behind it.
        ReleasePopup();

        PopupManager.GetPopupCharge();
    }
    
    /// <summary>
    /// 小、中の出たポップアップを閉じる。
    /// </summary>
    public void ReleasePopup()
    {
        PopupManager.ReleasePopupS();
        PopupManager.ReleasePopupM();
    }

    /// <summary>
    /// キャンセルボタンが押されたとき
    /// </summary>
    public void CancelButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        // Releasing this popup waits until the `ClosePopup` callback, after the close has
        // finished.
        ClosePopup(() => PopupManager.ReleasePopupQuestDetail());
    }
    
    private void CancelAction()
    {
        // Closes only the small confirmation popup; the detail popup stays open.
        PopupManager.ReleasePopupS();
    }

    /// <summary>
    /// クエストを開始する
    /// </summary>
    private IEnumerator QuestStart()
    {
        // Set here and cleared only on failure. After a successful start it stays set, so clicks
        // during the close and scene change do nothing.
        if (isWait) yield break;
        isWait = true;

        // The chosen item is copied into `PlayData` first, because every start call below reads
        // `PlayGameId` from there.
        PlayData.Instance.SetPlayGameInfo(m_smallItem);
        Debug.Log("開始するクエストID：" + PlayData.Instance.SelectedCategory.ToString() + " " + PlayData.Instance.PlayGameId);

        switch (PlayData.Instance.SelectedCategory)
        {
            case PlayData.Category.Quest:
                // Pattern for every category: wait for the API coroutine, then read `isSuccess`.
                // On success the popup closes and the callback clears cached state before loading
                // the scene; on failure `isWait` is reset so OK can be pressed again.
                yield return isQuestApiData.QuestStart(PlayData.Instance.PlayGameId);
                if (isQuestApiData.isSuccess)
                {
                    ClosePopup(() =>
                    {
                        CashClear();
                        // クエストへ遷移
                        SceneChanger.LoadScene(SceneChanger.Scene.Quest);
                    });
                }
                else
                {
                    isWait = false;
                }
                break;
            case PlayData.Category.Story:
                yield return isStoryApiData.StoryStart(PlayData.Instance.PlayGameId);
                if (isStoryApiData.isSuccess)
                {
                    ClosePopup(() =>
                    {
                        CashClear();
                        // Storyへ遷移
                        SceneChanger.LoadScene(SceneChanger.Scene.Story);
                    });
                }
                else
                {
                    isWait = false;
                }
                break;
            case PlayData.Category.Training:
                switch (PlayData.Instance.SelectedTrainingType)
                {
                    // 発話鍛錬
                    case PlayData.TrainingType.SayIt:
                        yield return isSayItApiData.SayItStart(PlayData.Instance.PlayGameId);
                        if (isSayItApiData.isSuccess)
                        {
                            ClosePopup(() =>
                            {
                                CashClear();
                                SceneChanger.LoadScene(SceneChanger.Scene.SayIt);
                            });
                        }
                        else
                        {
                            isWait = false;
                        }
                        break;
                    // 話す練習
                    case PlayData.TrainingType.SpeachTraining:
                        // Speaking training also sends the selected training subtype, as its
                        // integer value.
                        yield return isSpkngTrApiData.SpkngTrStart(PlayData.Instance.PlayGameId, (int)PlayData.Instance.SelectedSpeachTrainingType);
                        if (isSpkngTrApiData.isSuccess)
                        {
                            ClosePopup(() =>
                            {
                                CashClear();
                                SceneChanger.LoadScene(SceneChanger.Scene.SpeachTraining);
                            });
                        }
                        else
                        {
                            isWait = false;
                        }
                        break;
                    // ミニレッスン
                    case PlayData.TrainingType.MiniLesson:
                        yield return isMiniLessonApiData.MiniLessonStart(PlayData.Instance.PlayGameId);
                        if (isMiniLessonApiData.isSuccess)
                        {
                            ClosePopup(() =>
                            {
                                CashClear();
                                SceneChanger.LoadScene(SceneChanger.Scene.MiniLesson);
                            });
                        }
                        else
                        {
                            isWait = false;
                        }
                        break;
                    // ロールプレイ
                    case PlayData.TrainingType.RolePlay:
                        yield return isRolePlayApiData.RoleplayStart(PlayData.Instance.PlayGameId);
                        if (isRolePlayApiData.isSuccess)
                        {
                            ClosePopup(() =>
                            {
                                CashClear();
                                SceneChanger.LoadScene(SceneChanger.Scene.RolePlay);
                            });
                        }
                        else
                        {
                            isWait = false;
                        }
                        break;
                }
                break;
            case PlayData.Category.MiniGame:
                // Lightning mini-games use `MiniGameStart2`; every other mini-game type uses
                // `MiniGameStart`.
                if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Lightning)
                {
                    yield return isMiniGameApiData.MiniGameStart2(PlayData.Instance.PlayGameId);
                }
                else
                {
                    yield return isMiniGameApiData.MiniGameStart(PlayData.Instance.PlayGameId);
                }
                if (isMiniGameApiData.isSuccess)
                {
                    ClosePopup(() =>
                    {
                        if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Lightning)
                        {
                            Debug.Log(m_smallItem.id);
                            // This runs before `CashClear` because `CashClear` can set
                            // `m_smallItem` to null. The cast assumes a Lightning item is a
                            // `MiniGamePackInfo`.
                            PlayData.Instance.PlayGameInfo.isLitningPack = (MiniGamePackInfo)m_smallItem;
                        }

                        CashClear();
                        // Phonics and Sentence have their own scenes; any other mini-game type
                        // loads the Lightning scene.
                        if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Phonics)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.PhonicsGame);
                        }
                        else if (PlayData.Instance.SelectedMiniGameType == PlayData.MiniGameType.Sentence)
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.SentenceGame);
                        }
                        else
                        {
                            SceneChanger.LoadScene(SceneChanger.Scene.LightningGame);

                        }
                    });
                }
                else
                {
                    isWait = false;
                }
                break;
            case PlayData.Category.Special:
                yield return isCollaborationApiData.CollaborationStart(PlayData.Instance.PlayGameId);
                if (isCollaborationApiData.isSuccess)
                {
                    ClosePopup(() =>
                    {
                        CashClear();
                        SceneChanger.LoadScene(SceneChanger.Scene.Special);
                    });
                }
                else
                {
                    isWait = false;
                }
                break;
            default:
                yield break;
        }
        yield break;
    }

    private void CashClear()
    {
        // The cached home state is cleared only when the active scene is named "Home". In that
        // case `m_smallItem` becomes null, so nothing here may read it after this call.
        if (SceneManager.GetActiveScene().name.Equals("Home"))
        {
            m_smallItem = null;
            HomeManager.Instance().ClearCashedMethod();
        }
    }
}
