/*
 * One guild mission node showing the mission text, the reward, a progress gauge and get/go
 * buttons. OptionSetting adds the GaugeController that Setup uses, so it has to run before Setup.
 * Setup stores the mission for the button handlers and picks the status animation from
 * missionStatus. The get button calls the reward API and, once the user confirms the popup,
 * switches the node to complete. The go button jumps to a page chosen by contentsType.
 */
using System.Collections;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

// =======================================================================================
/// <summary>
/// ギルドミッションリストコントローラー定義
/// </summary>
// =======================================================================================
namespace Project.Home
{
  public class GuildMissionListController : PrefabObjectBase
  {
    // ========================================
    /// <summary>
    /// エディタ用宣言
    /// </summary>
    // ========================================
    [Header("エディタ用宣言")]
    [SerializeField] private UguiInfoComponent m_getButton;
    [SerializeField] private UguiInfoComponent m_goButton;
    [SerializeField] private Text m_explainText;
    [SerializeField] private Text m_rewardNum;
    [SerializeField] private ImageEx m_rewardIcon;
    [SerializeField] private UguiInfoComponent m_missionBar;
    [SerializeField] private Text m_missionText;
    /// <summary>
    /// The new-mark prefab is optional; Setup skips it when none is assigned.
    /// </summary>
    [SerializeField] private GameObject m_newIconPrefab;
    [SerializeField] private GameObject m_newIconPos;

    // ========================================
    /// <summary>
    /// ローカル変数宣言
    /// </summary>
    // ========================================
    private GaugeController m_missionGaugeCtrl;
    /// <summary>
    /// Set by Setup and read by both button handlers.
    /// </summary>
    private GuildMission m_mission;

    /// <summary>
    /// SetStatus turns these values into "00", "01" and "02". The server's missionStatus runs in
    /// the opposite order: 0 gives go, 1 gives get, 2 gives complete.
    /// </summary>
    private enum MissionStatus
    {
      complete,
      get,
      go
    }

    // ========================================
    /// <summary>
    /// スタートイベント
    /// </summary>
    // ========================================
    private void Start()
    {
      m_getButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(GetButton_OnClick);
      m_goButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(GoButton_OnClick);
    }

    public override void OptionSetting()
    {
      //バーAnimation
      m_missionGaugeCtrl = m_missionBar.gameObject.AddComponent<GaugeController>();
    }
    // =======================================================================================
    /// <summary>
    /// ミッション設定
    /// </summary>
    /// <param name="mission">ミッション情報</param>
    /// <param name="rect">表示領域</param>
    // =======================================================================================
    public void Setup(GuildMission mission, Rect rect)
    {
      m_mission = mission;

      // Regular spaces become no-break spaces, so the Text cannot wrap a line at them.
      m_explainText.text = (mission.missionContents.Replace(" ", "\u00A0"));

      m_rewardIcon.sprite = DataManager.Instance.GetThumbnail(mission.reward);
      // Formats the reward with digit grouping and no decimals.
      m_rewardNum.text = mission.reward.GetNum().ToString("N0");
      // Ideographic spaces separate the deadline from the progress count, for example the date
      // followed by "3/10".
      m_missionText.text = mission.limitDate + "　　　" + mission.numerator.ToString() + "/" + mission.denominator.ToString();

      //ゲージ値
      m_missionGaugeCtrl.SetupGauge(false);
      // Float division, for example 3/10 gives 0.3. A zero denominator yields infinity or NaN
      // rather than an exception.
      float cnt = ((float)mission.numerator / (float)mission.denominator);
      m_missionGaugeCtrl.SetValue(cnt);

      //0-達成中 1-取得 2-完了
      switch (mission.missionStatus)
      {
        // A missionStatus outside 0–2 leaves the node's animation unchanged.
        case 0:
          SetStatus(MissionStatus.go);
          break;
        case 1:
          SetStatus(MissionStatus.get);
          break;
        case 2:
          SetStatus(MissionStatus.complete);
          break;
      }

      if (m_newIconPrefab != null)
      {
        if (true == mission.isNew)
        {
          GameObject obj = GameObject.Instantiate(m_newIconPrefab);
          obj.transform.SetParent(m_newIconPos.transform.parent);
          // The mark is parented to the marker's parent, then positioned at the marker through
          // SetPos.
          obj.GetComponent<CommonPartsController>().SetPos(m_newIconPos);
        }
      }

      //表示判定
      VisibleCheck(rect);
    }

    // ========================================
    /// <summary>
    /// 受取ボタン(進行度報酬取得)
    /// </summary>
    // ========================================
    public void GetButton_OnClick()
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      StartCoroutine(GetReward());
    }

    private IEnumerator GetReward()
    {
      // Sends the missionId and rewardToken stored by Setup.
      yield return HomeManager.Instance().isGuildApiData.GuildMissionReward(PlayData.Instance.isGuildId, m_mission.missionId, m_mission.rewardToken);

      // On failure nothing is shown and the status stays as it was.
      if (HomeManager.Instance().isGuildApiData.isSuccess == true)
      {
        PopupManager.GetOkPopupSmall("報酬を受け取りました。", () =>
        {
          // The node switches to complete only after the user presses OK.
          SetStatus(MissionStatus.complete);
          PopupManager.ReleasePopup();
        });
      }
    }

    // ========================================
    /// <summary>
    /// GOボタン(適切な画面に遷移)
    /// </summary>
    // ========================================
    public void GoButton_OnClick()
    {
      SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

      // Each destination accepts two codes; any other code shows a data error popup.
      switch (m_mission.contentsType)
      {
        //ギルドホーム
        case 10:
        case 11:
          HomeManager.Instance().PageJump(HomeManager.PageType.GuildTop);
          break;
        //フレーバーテキスト
        case 20:
        case 21:
          // The PlayData selection fields are set before PageJump runs.
          PlayData.Instance.SelectedCategory = PlayData.Category.Quest;
          HomeManager.Instance().PageJump(HomeManager.PageType.Quest);
          break;
        //ミニレッスン
        case 30:
        case 31:
          PlayData.Instance.SelectedCategory = PlayData.Category.Training;
          PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.MiniLesson;
          HomeManager.Instance().PageJump(HomeManager.PageType.MiniLesson);
          break;
        //発話トレーニング
        case 40:
        case 41:
          PlayData.Instance.SelectedCategory = PlayData.Category.Training;
          PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SpeachTraining;
          HomeManager.Instance().PageJump(HomeManager.PageType.SpeachTraining);
          break;
        //Say it
        case 50:
        case 51:
          PlayData.Instance.SelectedCategory = PlayData.Category.Training;
          PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.SayIt;
          HomeManager.Instance().PageJump(HomeManager.PageType.SayItSelect);
          break;
        //ロールプレイ
        case 60:
        case 61:
          PlayData.Instance.SelectedCategory = PlayData.Category.Training;
          PlayData.Instance.SelectedTrainingType = PlayData.TrainingType.RolePlay;
          HomeManager.Instance().PageJump(HomeManager.PageType.RolePlay);
          break;
        default:
          PopupManager.GetOkPopupSmall("遷移先無し(データ不正)", null);
          break;
      }
    }

    private void SetStatus(MissionStatus status)
    {
      // Turns the enum into two digits, for example go (2) becomes "02".
      var strVal = ((int)status).ToString("00");
      // Starts that animation on every layout of the LayoutUGUIRuntime on this object.
      GetComponent<LayoutUGUIRuntime>().Layout.StartAllAnimGoStop(strVal);
    }
  }
}
