/*
 * Detail panel for the furniture selected in the shop editor. Start registers the panel with
 * ShopEditManager, looks up its texts, buttons and illustration by child path, and hooks up the
 * two buttons. Setup shows the chosen names or a placeholder, and a flag kept beside each button
 * gates that button's handler. Put-away returns the selected pieces to the inventory only if none
 * of them would push a held count past 99; otherwise it calls a different controller method and
 * shows a message.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using Project.Home;
using ToolSystem.Gfx;

/// <summary>
///  ｢家具等の詳細表示を行うClassクラス。依存が必須｣
/// </summary>
public class ShopItemDetailInfo : PrefabObjectBase
{
    /// <summary>
    /// ｢選択されたアイテムの名前｣
    /// </summary>
    [SerializeField] private Text m_name;
    /// <summary>
    ///｢選択されたアイテムの名前(日本語)｣ 
    /// </summary>
    [SerializeField] private Text m_name_jpn;
    /// <summary>
    ///  ｢説明文｣
    /// </summary>
    [SerializeField] private Text m_explain;
    /// <summary>
    /// ｢回転するボタン｣
    /// </summary>
    [SerializeField] private LayoutUGUIButton m_detailTurn;
    /// <summary>
    /// ｢しまうボタン｣
    /// </summary>
    [SerializeField] private LayoutUGUIButton m_detailSimau;
    /// <summary>
    /// ｢選んだ家具の挿絵｣
    /// </summary>
    [SerializeField] private UguiInfoComponent m_detailIllust;

    /// <summary>
    /// ｢回転ボタンを押下できるか｣
    /// </summary>
    private bool m_isTurnClick = true;
    /// <summary>
    /// ｢しまうボタンを押下できるか｣
    /// </summary>
    private bool m_isSimauClick = true;

    /// <summary>
    /// ShopEditManager's selection calls reach this panel through the reference set here, so they
    /// need this Start to have run first.
    /// </summary>
    void Start()
    {
        // 家具詳細の取得
        ShopEditManager.Instance.detailInfo = this;

        // These lookups replace any values assigned in the inspector, and each path must match the
        // child names or the call throws.
        m_name = transform.Find("oth_detail_base (AbsoluteLayout)/txt_B_name (TextView)").GetComponent<Text>();
        m_name_jpn = transform.Find("oth_detail_base (AbsoluteLayout)/txt_name_jpn (TextView)").GetComponent<Text>();
        m_explain = transform.Find("oth_detail_base (AbsoluteLayout)/txt_explain (TextView)").GetComponent<Text>();
        m_detailTurn = transform.Find("oth_detail_base (AbsoluteLayout)/bt_detail_turn (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
        m_detailSimau = transform.Find("oth_detail_base (AbsoluteLayout)/bt_detail_simau (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
        m_detailIllust = transform.Find("oth_detail_base (AbsoluteLayout)/oth_detail_illust (ImageView)").GetComponent<UguiInfoComponent>();

        //UGUI関連のイベント登録
        m_detailTurn.onClick.AddListener(this.OnClickTurnBtn);
        m_detailSimau.onClick.AddListener(this.OnClickPutAwayBtn);

        // RaycastTarget変更
        transform.Find("oth_detail_base (AbsoluteLayout)/oth_detail_base (ImageView)").GetComponent<RawImageEx>().raycastTarget = true;
        m_detailIllust.GetComponent<RawImageEx>().raycastTarget = true;
    }

    /// <summary>
    /// ｢選択された家具のNameをセットする処理｣
    /// </summary>
    /// <param name="name">選んだ家具の名前をセット</param>
    public void Setup(string name = "", string name_jpn = "") {
        // Only both names being empty counts as no selection; a single name still takes the
        // selected branch.
        if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(name_jpn)) {
            m_explain.text = "家具を選択してください";
            m_name.text = "------------------------";
            m_name_jpn.text = "------------------------";

            //家具を選択していないときはボタンの操作をさせない
            SimauButton(false);
            // The selected branch leaves the turn button as it was, and InteriroViewEvent sets
            // that button after calling Setup.
            TurnButton(false);
        } else {
            m_explain.text = "選択中の家具";
            m_name.text = name;
            m_name_jpn.text = name_jpn;

            //家具を選択中はしまうボタンを操作可能にする
            SimauButton(true);
        }
        // This runs in both branches, so the illustration is hidden after every Setup.
        DisableDetailIllust();
    }

    /// <summary>
    /// ｢しまうボタンの有効無効設定｣
    /// </summary>
    public void SimauButton(bool isClick) {
        ButtonStateChange(this.m_detailSimau, isClick);
        // The flag mirrors the state passed to SetValid, so OnClickPutAwayBtn can ignore clicks
        // while the button is disabled.
        this.m_isSimauClick = isClick;
    }

    /// <summary>
    /// ｢回転ボタンの有効無効設定｣
    /// </summary>
    public void TurnButton(bool isClick) {
        ButtonStateChange(this.m_detailTurn, isClick);
        this.m_isTurnClick = isClick;
    }

    /// <summary>
    /// ｢家具の挿絵｣ 無効化
    /// </summary>
    public void DisableDetailIllust() {
        if (this.m_detailIllust.View.enabled)
        {
            this.m_detailIllust.View.enabled = false;
        }
    }

    /// <summary>
    /// ｢しまうボタンと回転ボタン状態変更処理｣
    /// </summary>
    /// <param name="isClick"></param>
    public void ButtonStateChange(LayoutUGUIButton buttonObj, bool isClick) {
        buttonObj.SetValid(isClick, isClick);
    }

    /// <summary>
    /// ｢回転ボタン押下時の処理｣
    /// </summary>
    public void OnClickTurnBtn()
    {
        if (this.m_isTurnClick)
        {
            Debug.Log("回転ボタン押下");

            // サウンド
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            ShopEditManager.Instance.isInteriorController.RotationFurniture();
        }
    }

    /// <summary>
    /// ｢しまうボタン押下時｣
    /// </summary>
    public void OnClickPutAwayBtn()
    {
        if (this.m_isSimauClick) {
            Debug.Log("しまうボタン押下");

            // サウンド
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            // しまう対象の家具を取得
            var stack = ShopEditManager.Instance.isInteriorController.ChkClearInteriorMoveController();
            var is_maxFurniture = false;

            for (int i = 0; i < stack.Count; i++) {
                var furniture = stack[i];
                // 家具の所持数の上限は99個まで
                if (furniture.num + ShopEditManager.Instance.GetNumHaveFurnitures(furniture.itemId) > 99) {
                    // The loop keeps going after a match, and a single piece over the limit blocks
                    // the whole put-away.
                    is_maxFurniture = true;
                }
            }

            // 家具の所持数が上限を超える
            if (is_maxFurniture)
            {
                // On this path the held counts stay unchanged, the selection is reset and the
                // message is shown.
                ShopEditManager.Instance.isInteriorController.AddConfirmFurniture();
                ShopEditManager.Instance.ResetSelectData();
                Project.Home.HomeManager.Instance().ShowOkPopup("家具の所持数が上限に達しています。\n※INVENTORYから家具を売却してください。");
            }
            else
            {
                for (int i = 0; i < stack.Count; i++)
                {
                    var furniture = stack[i];
                    // Each piece's count is added to the inventory before the controller is told,
                    // and the selection is cleared afterwards.
                    ShopEditManager.Instance.AddHaveFurnitures(furniture.itemId, furniture.num);
                }
                ShopEditManager.Instance.isInteriorController.NoAddConfirmFurniture();
                ShopEditManager.Instance.ResetSelectData();
            }
        }
    }
}
