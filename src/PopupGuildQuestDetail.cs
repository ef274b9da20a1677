/*
 * Shows a guild quest's details with three tabs that choose the play mode, writes the choice to
 * PlayData.Instance.LPTMode, and shows that mode's explanation and reward, or a test-play notice
 * instead. Initialize registers the button handlers and draws the default left tab. Setup only
 * stores the quest, so the shown reward follows the quest that was held when SetTab last ran. OK
 * starts the quest through a coroutine that calls the guild API and loads the GuildQuest scene on
 * success; Cancel closes the popup and releases it through PopupManager.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupGuildQuestDetail : PopupBase
{
    /// <summary>
    /// 選択中のタブ
    /// </summary>
    public enum SelectTab
    {
        left,
        center,
        right,
    }

    [SerializeField]
    public UguiInfoComponent m_leftTab;

    [SerializeField]
    public UguiInfoComponent m_centerTab;
    [SerializeField]
    public UguiInfoComponent m_rightTab;

    [SerializeField]
    public Text m_tabExplain;

    [SerializeField]
    public UguiInfoComponent m_okButton;

    [SerializeField]
    public UguiInfoComponent m_cancelButton;

    [SerializeField]
    public UguiInfoComponent m_rewardType;

    [SerializeField]
    public ImageEx m_rewardIcon;
    
    [SerializeField]
    public Text m_testPlayText;

    /// <summary>
    /// Created by Initialize and used by GuildQuestStart for the start request and its isSuccess
    /// result.
    /// </summary>
    [HideInInspector]
    public GuildApiData isGuildApiData;

    /// <summary>
    /// Starts as left, the enum default, so the first SetTab selects the Learn mode.
    /// </summary>
    SelectTab m_selectTab;

    // クエスト詳細情報
    GuildQuest m_guildQuest = new GuildQuest();

    public override void Initialize()
    {
        isGuildApiData = gameObject.AddComponent<GuildApiData>();

        m_okButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(OkButton_OnClick);
        m_cancelButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(CancelButton_OnClick);
        m_leftTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(SelectTab.left); });
        m_centerTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(SelectTab.center); });
        m_rightTab.GetComponent<LayoutUGUIButton>().onClick.AddListener(() => { TabButton_OnClick(SelectTab.right); });

        // Draws the initial tab state before any tab is pressed, which also sets LPTMode.
        SetTab();
    }

    /// <summary>
    /// ギルドクエスト情報をセット
    /// </summary>
    /// <param name="quest"></param>
    public void Setup(GuildQuest quest)
    {
        m_guildQuest = quest;
    }

    /// <summary>
    /// タブのボタンを押したら呼ばれる
    /// </summary>
    public void TabButton_OnClick(SelectTab tab)
    {
        // Pressing the already selected tab plays no sound and skips the redraw.
        if (m_selectTab == tab) return;

        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

        m_selectTab = tab;

        SetTab();
    }

    /// <summary>
    /// タブの選択状態を表示を設定する
    /// </summary>
    private void SetTab()
    {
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

        SetLPT();
    }

    void SetLPT()
    {
        // Replaced by the chosen tab's reward in every enum case.
        Reward reward = new Reward();

        switch (m_selectTab)
        {
            case SelectTab.left:
                PlayData.Instance.LPTMode = PlayData.LPT.Learn;
                reward = m_guildQuest.LearnReward;
                // Each tab sets the mode, picks that mode's reward from the quest and shows its
                // own explanation text.
                m_tabExplain.text = "発話文を見ながら発話してみよう！\nたくさんしゃべって表現を身につけよう！";
                break;
            case SelectTab.center:
                PlayData.Instance.LPTMode = PlayData.LPT.Practice;
                reward = m_guildQuest.PracticeReward;
                m_tabExplain.text = "空白部分を思い出しながら発話しよう！\n考えながら発話して記憶定着させよう！";
                break;
            case SelectTab.right:
                PlayData.Instance.LPTMode = PlayData.LPT.Try;
                reward = m_guildQuest.TryReward;
                m_tabExplain.text = "お手本なしで発話してみよう！\n適切な言葉を自由に使いこなそう！";
                break;
        }
        
        // Same test-play rule as GuildQuestStart: on the Home scene it depends on the current home
        // page, and elsewhere on the isConfirmGuildQuest flag that GuildQuestStart sets.
        bool isTestPlay = false;
        //ホーム画面でのテストプレイかどうか
        if (SceneManager.GetActiveScene().name.Equals("Home"))
        {
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.GuildUnconfirm)
            {
                isTestPlay = true;
            }
        }
        else
        {
            //決定を目指すリプレイであること
            if (PlayData.Instance.isConfirmGuildQuest)
            {
                isTestPlay = true;
            }
        }
        
        // m_rewardType's view must be an AbsoluteLayout. Each AbsoluteLayout child plays clip 03
        // in test play, and otherwise 01 or 00 depending on reward.isGet.
        AbsoluteLayout vg = m_rewardType.View as AbsoluteLayout;
        for (int i = 0; i < vg.viewCount; ++i)
        {
            if (vg[i] is AbsoluteLayout)
            {
                if (isTestPlay)
                {
                    vg[i].StartAnimGoStop("03");
                    m_testPlayText.text = "テストプレイを開始します。";
                }
                else
                {
                    vg[i].StartAnimGoStop(reward.isGet ? "01" : "00");
                }
            }
        }

        if (isTestPlay)
        {
            // In test play the reward icon's view is disabled instead of being given a thumbnail.
            m_rewardIcon.GetComponent<UguiInfoComponent>().View.enabled = false;
        }
        else
        {
            m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(
                reward.itemType, reward.itemId, reward.pointType);
        }


        Debug.Log("LPTモード:" + PlayData.Instance.LPTMode.ToString());
    }

    /// <summary>
    /// 選択中のタブを変更する
    /// </summary>
    private void ChangeTab(bool leftEnable, bool centerEnable, bool rightEnable)
    {
        // The parallel lists pair each tab with its selected flag by index.
        List<UguiInfoComponent> uguis = new List<UguiInfoComponent> { m_leftTab, m_centerTab, m_rightTab };
        List<bool> isSelectTabs = new List<bool> { leftEnable, centerEnable, rightEnable };

        for (int i = 0; i < uguis.Count; i++)
        {
            // The selected tab is made invalid so it cannot be pressed again, while the other two
            // stay pressable.
            uguis[i].GetComponent<LayoutUGUIButton>().SetValid(!isSelectTabs[i]);

            AbsoluteLayout vg = uguis[i].View as AbsoluteLayout;
            for (int j = 0; j < vg.viewCount; ++j)
            {
                ViewBase view = vg[j];
                if (view is AbsoluteLayout)
                {
                    if (isSelectTabs[i])
                    {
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
    /// ギルドクエストを始める
    /// </summary>
    public void OkButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        StartCoroutine(GuildQuestStart());
    }
    
    /// <summary>
    /// キャンセルを押した
    /// </summary>
    public void CancelButton_OnClick()
    {
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        // Release happens in ClosePopup's callback rather than directly here.
        ClosePopup( () =>
        {
            PopupManager.ReleasePopupGuildQuestDetail();
        });
    }


    //ギルドクエスト開始の通信を行い、成功したらシーンを遷移する
    IEnumerator GuildQuestStart()
    {
        PlayData.Instance.SetPlayGameInfo(m_guildQuest);
        Debug.Log("開始するギルドクエスト/ギルドID:" + PlayData.Instance.isGuildId.ToString() + " クエストID:" + m_guildQuest.questId.ToString() +
                  " LPT:" + PlayData.Instance.LPTMode.ToString());
        
        int isQuestConfirm = 0;

        //テストプレイ可能な条件
        bool isTestPlay = false;
        
        //ホーム画面でのテストプレイかどうか
        if (SceneManager.GetActiveScene().name.Equals("Home"))
        {
            // On the Home scene this writes isConfirmGuildQuest, so a later replay started outside
            // Home still counts as a test play when the flag was set here.
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.GuildUnconfirm)
            {
                PlayData.Instance.isConfirmGuildQuest = true;
                isTestPlay = true;
            }
            else
            {
                PlayData.Instance.isConfirmGuildQuest = false;
            }
        }
        else
        {
            //決定を目指すリプレイであること
            if (PlayData.Instance.isConfirmGuildQuest)
            {
                isTestPlay = true;
            }
        }

        if (isTestPlay)
        {
            // The API receives 1 for a test play and 0 for a normal play.
            isQuestConfirm = 1;
        }
        
        
        // Yielding the nested enumerator makes this coroutine wait until the request finishes.
        yield return isGuildApiData.GuildQuestStart(PlayData.Instance.isGuildId, m_guildQuest.questId, m_guildQuest.shareId, isQuestConfirm);

        // On failure the coroutine ends with the popup left open.
        if (isGuildApiData.isSuccess)
        {
            PlayData.Instance.isPlayGuildQuest = true;
            
            // The scene load is passed as ClosePopup's callback instead of running immediately.
            ClosePopup(() =>
            {
                SceneChanger.LoadScene(SceneChanger.Scene.GuildQuest, SceneChanger.TransType.Loading);
            });
        }
    }
}
