/*
 * Runs the guild top page. It shows a header with the guild name, message, official or regular
 * styling, rank icon and rank number. Below that is a paged list of guild quests with first, prev,
 * next and last buttons. Initialize reads the guildTop data already loaded in HomeManager's guild
 * API data, stores it in PlayData and builds the quest rows. CreateGuildQuestList then calls
 * SetPage, which takes the page count and current page from that same data and enables the
 * buttons. A page button changes m_selectPageNo and starts GetPage, which requests that page,
 * destroys the old rows and rebuilds the list from the refreshed data. Entry and Exit play the
 * base and list animations and are registered as fade callbacks; Exit is also the back-button
 * action.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Project.Common;

// =======================================================================================
/// <summary>
/// GuildTop画面制御
/// </summary>
// =======================================================================================
namespace Project.Home
{
  public class GuildTopController : PrefabObjectBase
  {
    // ========================================
    /// <summary>
    /// エディタ用宣言
    /// </summary>
    // ========================================
    [Header("エディタ用宣言")]
    [SerializeField] private UguiInfoComponent m_base;
    [SerializeField] private UguiInfoComponent m_listBase;
    [SerializeField] private Text m_guildName;
    [SerializeField] private Text m_guildMessage;
    [SerializeField] private UguiInfoComponent m_headerTable;
    [SerializeField] private UguiInfoComponent m_iconTable;
    [SerializeField] private LayoutUGUINumber m_guildRank;
    [SerializeField] private ScrollRectEx m_questListArea;
    [SerializeField] private Text m_explain;
    [SerializeField] private LayoutUGUIButton m_firstButton;
    [SerializeField] private LayoutUGUIButton m_prevButton;
    [SerializeField] private LayoutUGUIButton m_nextButton;
    [SerializeField] private LayoutUGUIButton m_lastButton;
    [SerializeField] private LayoutUGUINumber m_nowPage;
    [SerializeField] private LayoutUGUINumber m_maxPage;
    [SerializeField] private GameObject m_guildQuestNodePrefab;

    // ========================================
    /// <summary>
    /// ローカル変数宣言
    /// </summary>
    // ========================================
    private int m_selectPageNo = 1;
    /// <summary>
    /// Zero means there are no quest pages, and SetPage then shows 0 as the current page.
    /// </summary>
    private int m_maxPageNo = 0; //最大ページ数
    //イベントシステム
    private EventSystem m_eventSystem;
    private Rect m_viewAreaRect;

    // ========================================
    /// <summary>
    /// ページ遷移ボタン種別
    /// </summary>
    // ========================================
    public enum PageType
    {
      first,
      prev,
      next,
      last
    }

    // ========================================
    /// <summary>
    /// スタートイベント
    /// </summary>
    // ========================================
    private void Start()
    {
      // The back button only plays the exit animation here.
      HomeManager.Instance().SetBackButtonEvent(Exit);
      m_eventSystem = FindObjectOfType<EventSystem>();
      m_firstButton.onClick.AddListener(() => this.PageButton_OnCick(PageType.first));
      m_prevButton.onClick.AddListener(() => this.PageButton_OnCick(PageType.prev));
      m_nextButton.onClick.AddListener(() => this.PageButton_OnCick(PageType.next));
      m_lastButton.onClick.AddListener(() => this.PageButton_OnCick(PageType.last));

      m_questListArea.onValueChanged.AddListener(this.ScrollArea_OnValueChanged);

      //スクロールエリア：コンテンツサイズフィッター
      var vlg = m_questListArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
      vlg.childControlWidth = false;
      vlg.childControlHeight = false;
      vlg.childForceExpandWidth = false;
      vlg.childForceExpandHeight = false;
      // Rows are inset 5 units from the left edge and spaced 20 units apart; the fitter grows the
      // content to fit them.
      vlg.padding.left = 5;
      vlg.spacing = 20;
      m_questListArea.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

      HomeManager.Instance().SetFadeInAction(Entry);
      HomeManager.Instance().SetFadeOutAction(Exit);

      Initialize();

      isReady = true;
    }

    public void ScrollArea_OnValueChanged(Vector2 value)
    {
      m_viewAreaRect = m_questListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

      for (int i = 0; i < m_questListArea.content.childCount; ++i)
      {
        // Every content child is a quest row built by CreateGuildQuestList.
        m_questListArea.content.GetChild(i).GetComponent<GuildQuestListController>().VisibleCheck(m_viewAreaRect);
      }
    }

    // ========================================
    /// <summary>
    /// 初期設定
    /// </summary>
    // ========================================
    public void Initialize()
    {
      GuildTopInfo info = HomeManager.Instance().isGuildApiData.guildTop;
      // Stored in PlayData so code outside this page can read the current guild's top info.
      PlayData.Instance.isGuildTopInfo = info;

      PlayData.Instance.isGuildCreate = false;
      // Clears the guild-create flag and the temporary password whenever the guild top page opens.
      PlayData.Instance.tempPassword = "";  //パスワード

      m_guildName.text = info.guildName;
      // Spaces become non-breaking spaces (U+00A0), so the Text component does not wrap the
      // message at them.
      m_guildMessage.text = info.guildMessage.Replace(" ", "\u00A0");
      m_explain.text = "";

      var abs = m_headerTable.View as AbsoluteLayout;
      for (int i = 0; i < abs.viewCount; ++i)
      {
        // The header plays "00" for an official guild and "01" otherwise, on every child view.
        abs[i].StartAnimGoStop(info.isOfficial == true ? "00" : "01");
      }

      string str = "";
      var absIcon = m_iconTable.View as AbsoluteLayout;
      for (int i = 0; i < absIcon.viewCount; ++i)
      {
        // Uses the same tier mapping as the guild rows. For example, rank 8 fails the rank-10
        // test, passes "above 6" and plays "02". The label is recomputed on every pass but is the
        // same each time.
        if (info.isOfficial == true)//公式は00固定
        {
          absIcon[i].StartAnimGoStop("00");
        }
        else
        { 

          if (info.guildRank == 10)
          {
            str = "01";
          }
          else if (info.guildRank > 6)
          {
            str = "02";
          }
          else if (info.guildRank > 3)
          {
            str = "03";
          }
          else
          {
            str = "04";
          }

          absIcon[i].StartAnimGoStop(str);
        }
      }


      // Official guilds get no rank number, matching the guild list rows.
      if (info.isOfficial == false)
      {
        m_guildRank.SetNumber(info.guildRank);
      }        

      //クエストページリスト作成
      CreateGuildQuestList();
    }

    // ========================================
    /// <summary>
    /// 入場処理
    /// </summary>
    // ========================================
    public void Entry()
    {
      // アニメーション開始
      m_base.View.StartAnimGoStop("st_wait", "st_stop");
      // The list panel animates together with the base.
      m_listBase.View.StartAnimGoStop("st_wait", "st_stop");
    }

    // ========================================
    /// <summary>
    /// 退場処理
    /// </summary>
    // ========================================
    public void Exit()
    {
      m_base.View.StartAnimGoStop("go_out", "st_out");
      m_listBase.View.StartAnimGoStop("go_out", "st_out");
    }

    // ========================================
    /// <summary>
    /// ページ遷移ボタンアクション
    /// </summary>
    // ========================================
    public void PageButton_OnCick(PageType type)
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      switch (type)
      {
        case PageType.first:
          // First sets page 1 and last sets the stored maximum, while prev and next step by one.
          // For example, on page 3 of 5, prev requests page 2. SetPage's button states keep prev
          // and next within range.
          m_selectPageNo = 1;
          break;
        case PageType.prev:
          m_selectPageNo--;
          break;
        case PageType.next:
          m_selectPageNo++;
          break;
        case PageType.last:
          m_selectPageNo = m_maxPageNo;
          break;
      }

      // The number is only a request: SetPage later overwrites m_selectPageNo with nowPage from
      // the response.
      StartCoroutine(GetPage());
    }

    // ========================================
    /// <summary>
    /// ページ遷移ボタンの初期設定
    /// </summary>
    // ========================================
    private void SetPage()
    {
      //最大ページ数
      m_maxPageNo = HomeManager.Instance().isGuildApiData.guildTop.maxPage;
      m_maxPage.SetNumber(m_maxPageNo);

      // With no pages, m_selectPageNo keeps its previous value and 0 is shown. Next and last are
      // then disabled, because no page number is below 0.
      if (m_maxPageNo == 0)
      {
        //数字非表示用
        m_nowPage.SetNumber(0);
      }
      else
      {
        m_selectPageNo = HomeManager.Instance().isGuildApiData.guildTop.nowPage;
        m_nowPage.SetNumber(m_selectPageNo);
      }

      // For example, page 1 of 3 disables first and prev and enables next and last, while page 3
      // of 3 does the reverse.
      m_firstButton.SetValid(m_selectPageNo >= 2);
      m_prevButton.SetValid(m_selectPageNo >= 2);
      m_nextButton.SetValid(m_selectPageNo < m_maxPageNo);
      m_lastButton.SetValid(m_selectPageNo < m_maxPageNo);
    }

    // ========================================
    /// <summary>
    /// クエストリストを作成
    /// </summary>
    // ========================================
    public void CreateGuildQuestList()
    {
      // ページ切り替えの際に必須
      m_questListArea.verticalNormalizedPosition = 1f;

      // The rect is taken after scrolling back to the top, so new rows are checked against the
      // reset view.
      m_viewAreaRect = m_questListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

      // Rows come from the most recently fetched guildTop data, so GetPage must finish its request
      // before this runs.
      foreach (var item in HomeManager.Instance().isGuildApiData.guildTop.guildQuestList)
      {
        GameObject questInfo = Instantiate(m_guildQuestNodePrefab);
        questInfo.transform.SetParent(m_questListArea.content, false);

        var cont = questInfo.GetComponent<GuildQuestListController>();
        cont.Setup(item, m_viewAreaRect);
      }

      //リストのセットアップ
      SetPage();
    }

    // ========================================
    /// <summary>
    /// ページデータを取得
    /// </summary>
    // ========================================
    public IEnumerator GetPage()
    {
      //イベントシステムを無効にしてクリックを無効にする
      m_eventSystem.enabled = false;

      //ページ遷移ボタン押下時に選んだページのデータを取得
      yield return HomeManager.Instance().isGuildApiData.GuildTop(m_selectPageNo, PlayData.Instance.isGuildId);

      // Removes every existing row before the new page's rows are built.
      GameObject objGuild;
      foreach (Transform item in m_questListArea.content.transform)
      {
        objGuild = item.gameObject;
        Destroy(objGuild);
      }
      // Destroy takes effect at the end of the frame, so waiting one frame lets the old rows leave
      // the content before new ones are added.
      yield return null;

      //リスト作成
      CreateGuildQuestList();

      //イベントシステムを有効に戻す
      m_eventSystem.enabled = true;
    }
  }
}
