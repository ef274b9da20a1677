/*
 * Runs the guild selection screen. Three buttons lead to the guild create, guild code and official
 * guild pages, and a scroll list shows one GuildNameListController row per guild in the guild list
 * already held by HomeManager's guild API data. Start wires the buttons and the scroll handler,
 * adds layout components to the list content, resets the guild play data, and registers Entry and
 * Exit as the fade callbacks. It then builds the list and finally sets isReady. Entry blocks input
 * and keeps HomeManager's fade-in wait flag set until the base animation ends and every popup,
 * including a first-visit help popup, is closed.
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
/// GuildSelect画面制御
/// </summary>
// =======================================================================================
namespace Project.Home
{
  public class GuildSelectController : PrefabObjectBase
  {
    // ========================================
    /// <summary>
    /// エディタ用宣言
    /// </summary>
    // ========================================
    [Header("エディタ用宣言")]
    [SerializeField] private UguiInfoComponent m_base;
    [SerializeField] private LayoutUGUIButton m_guildCodeButton;
    [SerializeField] private LayoutUGUIButton m_createGuildButton;
    [SerializeField] private LayoutUGUIButton m_officialGuildButton;
    [SerializeField] private Text m_explainText1;
    [SerializeField] private Text m_explainText2;
    [SerializeField] private ScrollRectEx m_guildListArea;
    [SerializeField] private GameObject m_guildNodePrefab;

    // ========================================
    /// <summary>
    /// ローカル変数宣言
    /// </summary>
    // ========================================
    //イベントシステム
    private EventSystem m_eventSystem;
    /// <summary>
    /// The scroll area's world rect, refreshed on every scroll and handed to the rows for their
    /// visibility checks.
    /// </summary>
    private Rect m_viewAreaRect;

    // ========================================
    /// <summary>
    /// ボタン種別
    /// </summary>
    // ========================================
    public enum ButtonType
    {
      create,
      code,
      official
    }

    // ========================================
    /// <summary>
    /// スタートイベント
    /// </summary>
    // ========================================
    private void Start()
    {
      // Cached for GuildButton_OnClick, which toggles it around the page change.
      m_eventSystem = FindObjectOfType<EventSystem>();
      m_guildCodeButton.onClick.AddListener(() => this.GuildButton_OnClick(ButtonType.code));
      m_createGuildButton.onClick.AddListener(() => this.GuildButton_OnClick(ButtonType.create));
      m_officialGuildButton.onClick.AddListener(() => this.GuildButton_OnClick(ButtonType.official));

      // Every scroll change rechecks the visibility of all rows.
      m_guildListArea.onValueChanged.AddListener(this.ScrollArea_OnValueChanged);

      //スクロールエリア：コンテンツサイズフィッター
      var vlg = m_guildListArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
      // Rows keep their prefab size, since the layout neither controls nor expands them. The
      // fitter below sets the content height to the rows' preferred total, so the list can scroll
      // once rows exceed the view.
      vlg.childControlWidth = false;
      vlg.childControlHeight = false;
      vlg.childForceExpandWidth = false;
      vlg.childForceExpandHeight = false;
      m_guildListArea.content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

      // Resets the guild data in PlayData before the screen reads or sets any of it.
      PlayData.Instance.InitializeGuild();

      PlayData.Instance.SelectedCategory = PlayData.Category.Guild;
      m_base.View.StartAnimGoStop("st_wait_k01");

      // HomeManager calls these on fade-in and fade-out, which drives Entry and Exit.
      HomeManager.Instance().SetFadeInAction(Entry);
      HomeManager.Instance().SetFadeOutAction(Exit);

      // Runs after the layout components are added, so the rows it creates are stacked by them.
      Initialize();

      isReady = true;
    }

    public void ScrollArea_OnValueChanged(Vector2 value)
    {
      // Every content child is a row built by Initialize, so each one carries
      // GuildNameListController.
      m_viewAreaRect = m_guildListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

      for (int i = 0; i < m_guildListArea.content.childCount; ++i)
      {
        m_guildListArea.content.GetChild(i).GetComponent<GuildNameListController>().VisibleCheck(m_viewAreaRect);
      }
    }

    // ========================================
    /// <summary>
    /// 入場処理
    /// </summary>
    // ========================================
    public void Entry()
    {
      //画面遷移直後は操作無効にする
      FindObjectOfType<EventSystem>().enabled = false;

      // Stays true until EntryCoroutine has waited out the base animation and all popups.
      HomeManager.Instance().isFadeInWait = true;
      StartCoroutine(EntryCoroutine());
    }
    // ========================================
    /// <summary>
    /// 入場処理コルーチン
    /// </summary>
    // ========================================
    private IEnumerator EntryCoroutine()
    {
      // ベースのアニメーション終了待ち
      m_base.View.StartAnimGoStop("st_wait_k01", "st_stop");
      // Polls once per frame until the base view stops playing.
      while (m_base.View.IsPlaying())
      {
        yield return null;
      }

      //解説初回表示
      if (HomeManager.Instance().GetBeforePage() == HomeManager.PageType.Home)
      {
        if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Guild)
        {
          if (PlayData.Instance.GetHelpRedisplay(9) == false)
          {
            yield return new WaitForSeconds(0.5f);
            PopupManager.GetHowToPlayPopup(9, false, null);
          }
        }
      }

      // Waits for every open popup, the help popup included, to close before clearing the flag.
      while (PopupManager.IsExistPopUp())
      {
        yield return null;
      }

      HomeManager.Instance().isFadeInWait = false;
    }

    // ========================================
    /// <summary>
    /// 退場処理
    /// </summary>
    // ========================================
    public void Exit()
    {
      m_base.View.StartAnimGoStop("go_out", "st_out");
    }

    // ========================================
    /// <summary>
    /// 初期設定
    /// </summary>
    // ========================================
    private void Initialize()
    {
      // The rect is computed once before the loop, so every row gets the same area for its first
      // visibility check.
      m_viewAreaRect = m_guildListArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

      foreach (var item in HomeManager.Instance().isGuildApiData.guildList)
      {
        GameObject guildInfo = Instantiate(m_guildNodePrefab);
        // Passing false keeps the prefab's local position, rotation and scale under the content
        // instead of its world ones.
        guildInfo.transform.SetParent(m_guildListArea.content, false);
        guildInfo.GetComponent<GuildNameListController>().Setup(item, m_viewAreaRect);
      }

      // The first line is left blank; the second labels the list as the guilds the player belongs
      // to.
      m_explainText1.text = "";
      m_explainText2.text = "所属ギルド一覧";

    }

    // ========================================
    /// <summary>
    /// ギルドボタンアクション
    /// </summary>
    // ========================================
    public void GuildButton_OnClick(ButtonType type)
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      //イベントシステムを無効にしてクリックを無効にする
      m_eventSystem.enabled = false;

      //直前に選択したボタンによってページ遷移を切り分ける
      switch (type)
      {
        // Each button type maps to exactly one HomeManager page.
        case ButtonType.create:
          HomeManager.Instance().ChangePage(HomeManager.PageType.GuildCreate);
          break;
        case ButtonType.code:
          HomeManager.Instance().ChangePage(HomeManager.PageType.GuildCode);
          break;
        case ButtonType.official:
          HomeManager.Instance().ChangePage(HomeManager.PageType.OfficialGuild);
          break;
      }

      //イベントシステムを有効に戻す
      m_eventSystem.enabled = true;
    }
  }
}
