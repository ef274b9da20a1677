/*
 * Fills one guild-quest row with the quest name, creator, deadline, a share-state icon and an
 * optional "new" badge, and opens the quest detail popup when the row is tapped. Most serialized
 * fields are null-checked before use, so one component serves row prefabs that leave out the
 * creator, date, share icon, quest table or new badge. Setup stores the quest that the tap handler
 * later passes to PopupManager.
 */
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

// =======================================================================================
/// <summary>
/// ギルドクエストリスト定義
/// </summary>
// =======================================================================================
namespace Project.Home
{
  public class GuildQuestListController : PrefabObjectBase
  {
    // ========================================
    /// <summary>
    /// エディタ用宣言
    /// </summary>
    // ========================================
    [Header("エディタ用宣言")]
    [SerializeField] private LayoutUGUIButton m_cellButton;
    [SerializeField] private UguiInfoComponent m_lptTable;
    [SerializeField] private Text m_createrName;
    [SerializeField] private Text m_questName;
    [SerializeField] private Text m_limitDate;
    [SerializeField] private UguiInfoComponent m_shareIcon;
    [SerializeField] private GameObject m_newIconPrefab;
    [SerializeField] private GameObject m_newIconPos;

    // ========================================
    /// <summary>
    /// ローカル変数宣言
    /// </summary>
    // ========================================
    private GuildQuest m_guildQuest;

    // ========================================
    /// <summary>
    /// スタートイベント
    /// </summary>
    // ========================================
    private void Start()
    {
      m_cellButton.onClick.AddListener(CellButton_OnClick);

      // The optional table starts on the "non" animation label.
      if (m_lptTable != null)
      {
        (m_lptTable.View as AbsoluteLayout).StartAllAnimGoStop("non");
      }
    }

    // =======================================================================================
    /// <summary>
    /// クエスト情報設定
    /// </summary>
    /// <param name="quest">クエスト情報</param>
    /// <param name="rect">表示領域</param>
    // =======================================================================================
    public void Setup(GuildQuest quest, Rect rect)
    {
      m_guildQuest = quest;

      // Unlike the fields below, the quest name has no null check, so every prefab using this
      // component must assign it.
      m_questName.text = m_guildQuest.questName;

      if (m_createrName != null)
      {
        m_createrName.text = m_guildQuest.createrName;
      }

      if (m_limitDate != null)
      {
        m_limitDate.text = m_guildQuest.limitDate;
      }

      if (m_shareIcon != null)
      {
        // Any positive shareId plays "00"; zero or a negative value plays "non".
        m_shareIcon.View.StartAnimGoStop(m_guildQuest.shareId > 0 ? "00" : "non"); // シェア中フラグ
      }

      if (m_newIconPrefab != null)
      {
        if (true == m_guildQuest.newFlg)
        {
          // The badge is parented to the parent of m_newIconPos, not to m_newIconPos itself, and
          // positioned through CommonPartsController.SetPos. The badge prefab needs that
          // component, and m_newIconPos must be assigned whenever the prefab is.
          GameObject obj = GameObject.Instantiate(m_newIconPrefab);
          obj.transform.SetParent(m_newIconPos.transform.parent);
          obj.GetComponent<CommonPartsController>().SetPos(m_newIconPos);
        }
      }

      //表示判定
      VisibleCheck(rect);
    }

    public void CellButton_OnClick()
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      // Opens the detail popup for the stored quest, passing null as the second argument.
      PopupManager.GetPopupGuildQuestDetail(m_guildQuest, null);
    }
  }
}
