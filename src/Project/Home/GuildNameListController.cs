/*
 * Fills one guild row in a scrolling list with the guild's name, master name, rank number and
 * rank-tier icon, and handles taps on that row. Setup stores the Guild that the tap handler and
 * the join coroutine read later. On the official-guild page, tapping a guild the player has not
 * joined asks for confirmation. OkAction then starts a coroutine that calls the join API and, on
 * success, shows a result popup whose OK button stores the guild id and jumps to the guild top
 * page. Every other tap stores the row's guild id and jumps there directly.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

// =======================================================================================
/// <summary>
/// ギルドリストコントローラー定義
/// </summary>
// =======================================================================================
namespace Project.Home
{
  public class GuildNameListController : PrefabObjectBase
  {
    // ========================================
    /// <summary>
    /// エディタ用宣言
    /// </summary>
    // ========================================
    [Header("エディタ用宣言")]
    [SerializeField] private LayoutUGUIButton m_cellButton;
    [SerializeField] private UguiInfoComponent m_guildTable;
    [SerializeField] private Text m_guildName;
    [SerializeField] private Text m_guildMasterName;
    [SerializeField] private LayoutUGUINumber m_guildRank;

    // ========================================
    /// <summary>
    /// ローカル変数宣言
    /// </summary>
    // ========================================
    private Guild m_guild;

    // ========================================
    /// <summary>
    /// スタートイベント
    /// </summary>
    // ========================================
    private void Start()
    {
      // The row's only tap handler; it reads the guild stored by Setup.
      m_cellButton.onClick.AddListener(CellButton_OnClick);
    }

    // =======================================================================================
    /// <summary>
    /// ギルド情報設定
    /// </summary>
    /// <param name="guild">ギルド情報</param>
    /// <param name="rect">表示領域</param>
    // =======================================================================================
    public void Setup(Guild guild, Rect rect)
    {
      // Kept for CellButton_OnClick and JoinOfficialGuild, which read the id, name and join state
      // from it.
      m_guild = guild;

      m_guildName.text = m_guild.guildName;
      m_guildMasterName.text = m_guild.guildMasterName;

      string str = "";
      // The rank picks the icon animation. Rank 10 gives "01", any other rank above 6 gives "02",
      // 4–6 gives "03", and 3 or less gives "04". For example, rank 5 fails the first two tests
      // and lands on "03".
      if (m_guild.guildRank == 10)
      {
        str = "01";
      }
      else if (m_guild.guildRank > 6)
      {
        str = "02";
      }
      else if (m_guild.guildRank > 3)
      {
        str = "03";
      }
      else
      {
        str = "04";
      }

      // Official guilds show no rank number, and their icon label becomes "00", replacing the tier
      // chosen above.
      if (m_guild.isOfficial == false)
      {
        m_guildRank.SetNumber(m_guild.guildRank);
      }
      else
      {
        str = "00"; //公式ギルドはアイコンを切り替えるのみ
      }

      // Every child view of the table plays the same label, so all parts of the icon switch
      // together.
      AbsoluteLayout abs = m_guildTable.View as AbsoluteLayout;
      for (int i = 0; i < abs.viewCount; ++i)
      {
        abs[i].StartAnimGoStop(str);
      }

      //表示判定
      VisibleCheck(rect);
    }

    public void CellButton_OnClick()
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      // Only on the official-guild page can a tap lead to joining; on other pages a tap always
      // opens the guild top page.
      if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.OfficialGuild)
      {
        if (m_guild.isJoin == true)
        {
          // GuildTopController.GetPage later passes this id to the guild top API request.
          PlayData.Instance.isGuildId = m_guild.guildId;
          HomeManager.Instance().PageJump(HomeManager.PageType.GuildTop);
        }
        else
        {
          // Cancel only releases the popup; OK runs OkAction.
          HomeManager.Instance().ShowOkCancelPopup("「" + m_guild.guildName + "」\nに参加しますか？", OkAction, () => HomeManager.Instance().ReleasePopup());
        }        
      }
      else
      {
        PlayData.Instance.isGuildId = m_guild.guildId;       //ギルドID
        HomeManager.Instance().PageJump(HomeManager.PageType.GuildTop);
      }      
    }

    private void OkAction()
    {
      StartCoroutine(JoinOfficialGuild());
    }

    private IEnumerator JoinOfficialGuild()
    {
      // Waits for the join request; its outcome is then read from isSuccess.
      yield return HomeManager.Instance().isGuildApiData.OfficialGuildJoin(m_guild.guildId);

      // Only a successful join releases the confirmation popup and moves on.
      if (HomeManager.Instance().isGuildApiData.isSuccess == true)
      {
        HomeManager.Instance().ReleasePopup();
        // Waits one frame after releasing the confirmation popup before the result popup is shown.
        yield return null;

        HomeManager.Instance().ShowOkPopup("「" + m_guild.guildName + "」\nに参加しました。", () =>
        {
          // Stores the guild id returned by the API, not the row's own id.
          PlayData.Instance.isGuildId = HomeManager.Instance().isGuildApiData.guildId;
          PopupManager.ReleasePopup();
          HomeManager.Instance().PageJump(HomeManager.PageType.GuildTop);
        }, false, false);
      }
    }
  }
}
