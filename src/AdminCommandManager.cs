/*
 * Screen that sends admin cheat commands to the game server and shows the outcome. Start wires
 * each command button to AdminCommandButton_OnClick with its enum value and the label of its child
 * "Text" object. The click handler turns that choice into one or more command strings and starts
 * the RequestAdminCommand coroutine, except for howToPlay, which is handled locally. The coroutine
 * and Update share isStatus, isSuccess, m_processText and m_errorMessage. The coroutine moves
 * isStatus from non to Send to Response and back to non, and Update reads it each frame to lock
 * the buttons and write the result text.
 */
using Project.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 癒し体験サーバー管理コマンドクラス
/// </summary>
public class AdminCommandManager : MonoBehaviour
{
    /// <summary>
    /// 選択UI
    /// </summary>
    [SerializeField] private Button m_allBatteryButton = null;

    [SerializeField] private Button m_addMaterialButton = null;

    [SerializeField] private Button m_addGoldButton = null;

    [SerializeField] private Button m_addIineButton = null;

    [SerializeField] private Button m_addInteriorButton = null;

    [SerializeField] private Button m_addAllInteriorButton = null;

    [SerializeField] private Button m_addBatterySButton = null;

    [SerializeField] private Button m_addBatteryMButton = null;

    [SerializeField] private Button m_addBatteryLButton = null;

    [SerializeField] private Button m_addNewStoreButton = null;

    [SerializeField] private Button m_addReform = null;

    [SerializeField] private Button m_rollbackButton = null;

    [SerializeField] private Button m_levelUpButton = null;

    [SerializeField] private Button m_purchaseButton = null;

    [SerializeField] private Button m_notPurchaseButton = null;

    /// <summary>
    /// This button is not in SetInteractable, so it stays clickable while a request is running. Its
    /// click still stops at the busy guard in AdminCommandButton_OnClick.
    /// </summary>
    [SerializeField] private Button m_howToPlayButton = null;

    /// <summary>
    /// リザルトテキスト
    /// </summary>
    [SerializeField] private Text m_resultText = null;

    /// <summary>
    /// リターンボタン
    /// </summary>
    [SerializeField] private Button m_returnButton = null;

    /// <summary>
    /// Each Start listener passes its own value here, and the click handler's switch uses it to
    /// pick the server command.
    /// </summary>
    public enum ButtonType
    {
        allBattery,
        addMaterial,
        addGold,
        addIine,
        addInterior,
        addAllInterior,
        addBatteryS,
        addBatteryM,
        addBatteryL,
        addNewStore,
        addReform,
        rollback,
        levelUp,
        purchase,
        notPurchase,
        howToPlay
    }

    /// <summary>
    /// These are the phases of one request cycle. The coroutine sets Send while commands are in
    /// flight and Response after the last one. The yield that follows Response gives Update one
    /// frame to show the result before the state returns to non.
    /// </summary>
    public enum Status
    {
        non,
        Send,
        Response,
    }

    /// <summary>
    /// Guards against overlapping requests. AdminCommandButton_OnClick returns early unless this is
    /// non.
    /// </summary>
    private Status isStatus = Status.non;

    /// <summary>
    /// Holds the outcome of the most recently processed response. Update uses it to choose between
    /// the success text and m_errorMessage.
    /// </summary>
    private bool isSuccess = false;

    /// <summary>
    /// Label of the last pressed button, inserted into the success message.
    /// </summary>
    private string m_processText = "";

    /// <summary>
    /// Written only by the WebApiManager error callback and shown by Update when isSuccess is
    /// false.
    /// </summary>
    private string m_errorMessage = "";

    /// <summary>
    /// Mirrors the last SetInteractable call. This lets Update in the non state re-enable the
    /// buttons once after a send, instead of setting them every frame.
    /// </summary>
    bool isInteractable = true;

    // Start is called before the first frame update
    void Start()
    {
        // 選択UI
        m_allBatteryButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.allBattery, m_allBatteryButton.transform.Find("Text").GetComponent<Text>().text));
        // Each lambda reads the label at click time, not at registration. A button with no child
        // named "Text" throws a NullReferenceException when clicked.
        m_addMaterialButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addMaterial, m_addMaterialButton.transform.Find("Text").GetComponent<Text>().text));
        m_addGoldButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addGold, m_addGoldButton.transform.Find("Text").GetComponent<Text>().text));
        m_addIineButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addIine, m_addIineButton.transform.Find("Text").GetComponent<Text>().text));
        m_addInteriorButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addInterior, m_addInteriorButton.transform.Find("Text").GetComponent<Text>().text));
        m_addAllInteriorButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addAllInterior, m_addAllInteriorButton.transform.Find("Text").GetComponent<Text>().text));
        m_addBatterySButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addBatteryS, m_addBatterySButton.transform.Find("Text").GetComponent<Text>().text));
        m_addBatteryMButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addBatteryM, m_addBatteryMButton.transform.Find("Text").GetComponent<Text>().text));
        m_addBatteryLButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addBatteryL, m_addBatteryLButton.transform.Find("Text").GetComponent<Text>().text));
        m_addNewStoreButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addNewStore, m_addNewStoreButton.transform.Find("Text").GetComponent<Text>().text));
        m_addReform.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.addReform, m_addReform.transform.Find("Text").GetComponent<Text>().text));
        m_rollbackButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.rollback, m_rollbackButton.transform.Find("Text").GetComponent<Text>().text));
        m_levelUpButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.levelUp, m_levelUpButton.transform.Find("Text").GetComponent<Text>().text));
        m_purchaseButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.purchase, m_purchaseButton.transform.Find("Text").GetComponent<Text>().text));
        m_notPurchaseButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.notPurchase, m_notPurchaseButton.transform.Find("Text").GetComponent<Text>().text));
        m_howToPlayButton.onClick.AddListener(() => AdminCommandButton_OnClick(ButtonType.howToPlay, m_howToPlayButton.transform.Find("Text").GetComponent<Text>().text));

        // 戻るボタン
        m_returnButton.onClick.AddListener(ReturnButton_OnClick);


        // Starts with an empty result area. Update only writes text in the Send and Response
        // states.
        m_resultText.text = "";

        // Only Text components that exist and are active when Start runs are found, so text
        // created later gets no outline.
        Text[] allTexts = (Text[])FindObjectsOfType(typeof(Text));

        foreach (Text text in allTexts)
        {
            // Each found text gets a new Outline in its own colour, offset half a unit right and
            // down. Running Start again would stack a second outline.
            Outline outline = text.gameObject.AddComponent<Outline>();
            outline.effectColor = text.color;
            outline.effectDistance = new Vector2(0.5f, -0.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Idle is left alone apart from unlocking. The text written during Response stays on
        // screen after the state returns to non, because nothing clears it there.
        switch (isStatus)
        {
            case Status.non:
            {
                //2回目移行
                if (!isInteractable)
                {
                    // Reached on the first idle frame after a request, when Send had locked the
                    // buttons.
                    SetInteractable(true);
                }
                break;
            }
            case Status.Send:
            {
                m_resultText.text = "処理中・・・";

                // Locks every command button and the return button for as long as commands are
                // being sent.
                SetInteractable(false);
                break;
            }
            case Status.Response:
            {
                //成功
                if (isSuccess == true)
                {
                    // Example: with a button labelled X, this shows 「X」 followed by the success
                    // suffix.
                    m_resultText.text = "「" + m_processText + "」\nに成功しました。";
                }
                //失敗
                else
                {
                    m_resultText.text = m_errorMessage;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Sets interactable on all command buttons except m_howToPlayButton, plus the return button.
    /// It also records the value so Update knows whether an unlock is pending.
    /// </summary>
    void SetInteractable(bool value)
    {
        isInteractable = value;
        m_allBatteryButton.interactable = value;
        m_addMaterialButton.interactable = value;
        m_addGoldButton.interactable = value;
        m_addIineButton.interactable = value;
        m_addInteriorButton.interactable = value;
        m_addAllInteriorButton.interactable = value;
        m_addBatterySButton.interactable = value;
        m_addBatteryMButton.interactable = value;
        m_addBatteryLButton.interactable = value;
        m_addNewStoreButton.interactable = value;
        m_addReform.interactable = value;
        m_rollbackButton.interactable = value;
        m_levelUpButton.interactable = value;
        m_purchaseButton.interactable = value;
        m_notPurchaseButton.interactable = value;
        //メニューボタン
        m_returnButton.interactable = value;
    }

    /// <summary>
    /// Builds the server command list for the pressed button, then either sends it through
    /// RequestAdminCommand or, for howToPlay, resets local data directly. The text argument is the
    /// button label used in the success message.
    /// </summary>
    public void AdminCommandButton_OnClick(ButtonType type,string text)
    {
        Debug.Log(type.ToString() + "ボタン押下");

        //文字列の退避
        m_processText = text;

        // 送信するリクエストコマンドリスト
        List<string> requestCommandList = new List<string>();


        // 送信処理中
        if (isStatus != Status.non)
        {
            // m_processText has already been replaced before this guard. A click that arrives
            // during a request therefore changes the label shown in that request's success
            // message.
            return;
        }

        switch (type)
        {
            case ButtonType.allBattery:
                {
                    // 全電池充電　体力コマンド
                    requestCommandList.Add("stmnmax");
                    break;
                }
            case ButtonType.addMaterial:
                {
                    // 素材ポイント加算　(アイテムID:1 個数:10000)
                    requestCommandList.Add("addp 1 10000");
                    break;
                }
            case ButtonType.addGold:
                {
                    // 金貨ポイント加算　(アイテムID:2 個数:10000)
                    requestCommandList.Add("addp 2 10000");
                    break;
                }
            case ButtonType.addIine:
                {
                    // いいねポイント加算　(アイテムID:3 個数:10000)
                    requestCommandList.Add("addp 3 10000");
                    break;
                }
            case ButtonType.addInterior:
            // Both furniture cases start by collecting every itemId from
            // InteriorManager.Instance.GetList().
            case ButtonType.addAllInterior:
                {
                    // 家具
                    var furnitureList = InteriorManager.Instance.GetList();

                    List<string> furnitureIdList = new List<string>();

                    // リストをループしてidを取り出す
                    foreach (var furnitureData in furnitureList)
                    {
                        furnitureIdList.Add(furnitureData.itemId);
                    }

                    // Random.Range with int arguments excludes its maximum. The index therefore
                    // falls in 0 to Count-1, and the quantity in 1 to 9. Example: with 5 ids, one
                    // of indices 0–4 is sent with a count such as 7.
                    if (type == ButtonType.addInterior)
                    {
                        // 家具追加　(ランダムID 1～9個)
                        requestCommandList.Add("addfurn " + furnitureIdList[Random.Range(0, furnitureIdList.Count)] + " " + Random.Range(1, 10));
                    }
                    else
                    {
                        // Adds one command per furniture id, each with its own random count.
                        // RequestAdminCommand then sends them one after another.
                        foreach (var furnitureId in furnitureIdList)
                        {
                            // 家具追加　(全家具ID 1～9個)
                            requestCommandList.Add("addfurn " + furnitureId + " " + Random.Range(1, 10));
                        }
                    }
                    break;
                }
            case ButtonType.addBatteryS:
                {
                    // Sアイテム追加　(ID:10010 個数:5)
                    requestCommandList.Add("additem 10010 5");
                    break;
                }
            case ButtonType.addBatteryM:
                {
                    // Mアイテム追加　(ID:10020 個数:5)
                    requestCommandList.Add("additem 10020 5");
                    break;
                }
            case ButtonType.addBatteryL:
                {
                    // Lアイテム追加　(ID:10030 個数:5)
                    requestCommandList.Add("additem 10030 5");
                    break;
                }
            case ButtonType.addNewStore:
                {
                    // 新規オープンアイテム追加　(ID:20010 個数:1)
                    requestCommandList.Add("additem 20010 1");
                    break;
                }
            case ButtonType.addReform:
                {
                    // １体験分リフォームアイテム　(ID:30010 個数:1)
                    requestCommandList.Add("additem 30010 1");
                    break;
                }
            case ButtonType.rollback:
                {
                    // 24時進ませる　（24時間後からゲーム開始する）
                    requestCommandList.Add("rewind 24");
                    break;
                }
            case ButtonType.levelUp:
                {
                    // レベルアップ
                    requestCommandList.Add("lvup 1");
                    break;
                }
            case ButtonType.purchase:
                {
                    // 課金済みにする
                    requestCommandList.Add("billing 1");
                    break;
                }
            case ButtonType.notPurchase:
                {
                    // 未課金にする
                    requestCommandList.Add("billing 0");
                    break;
                }
            // howToPlay reaches this branch and leaves the command list empty.
            default:
                {
                    break;
                }
        }

        // Only the purchase and notPurchase buttons pass billing as true. After a response, the
        // coroutine then sets PlayData.Instance.isIAP to true for purchase and to false for
        // notPurchase.
        if (type == ButtonType.purchase)
        {
            // リクエストコマンドを送信
            StartCoroutine(RequestAdminCommand(requestCommandList, true, true));
        }
        else if (type == ButtonType.notPurchase)
        {
            StartCoroutine(RequestAdminCommand(requestCommandList, true,false));
        }
        else if(type == ButtonType.howToPlay)
        {
            // Deletes twelve locally stored help-image keys, numbered 00 to 11, with no server
            // call. isStatus is untouched, so the buttons are not locked.
            PlayerPrefs.DeleteKey("Omotenashi2_help_img00");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img01");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img02");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img03");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img04");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img05");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img06");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img07");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img08");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img09");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img10");
            PlayerPrefs.DeleteKey("Omotenashi2_help_img11");
            // Writes the success text directly, because no response cycle runs for this button.
            isSuccess = true;
            m_resultText.text = "「" + m_processText + "」\nに成功しました。";
        }
        else
        {
            // Every other button sends its list with billing off, so isIAP is left unchanged.
            StartCoroutine(RequestAdminCommand(requestCommandList));
        }
    }

    /// <summary>
    /// サーバーへの管理コマンド送信処理
    /// </summary>
    /// <param name="commandList">送信リクエストコマンドリスト</param>
    /// <returns></returns>
    private IEnumerator RequestAdminCommand(List<string> commandList, bool billing = false, bool inOn = false)
    {
        // Set before the first yield, so the busy guard rejects further clicks immediately.
        isStatus = Status.Send;

        // Cleared at the start so that a run with no response reports failure.
        isSuccess = false;

        // Waits one frame before the first request, giving Update a chance to show the processing
        // text and lock the buttons.
        yield return null;

        // APIリクエストチェック
        WebApiManager.AdmincmdCheatResponse admincmd = null;
        // Declared outside the loop. A value captured from an earlier command is still present in
        // later iterations if a later call does not invoke that callback.
        WebApiManager.ApiConnection apiConnection = null;
        WebApiManager.Error WAMError = null;

        foreach (var command in commandList)
        {
            // The loop waits for each AdmincmdCheat call to finish before sending the next
            // command, so commands go out in list order.
            yield return WebApiManager.Instance.AdmincmdCheat
                (
                    command,
                    (res, apiRet) =>
                    {
                        admincmd = res;
                        apiConnection = apiRet;
                    },
                    error =>
                    {
                        WAMError = error;
                    }
                );

            if (admincmd != null)
            {
                Debug.Log(admincmd.responseRawData);

                //処理結果を格納
                if (admincmd.responseCode == 0)
                {
                    // responseCode 0 counts as success. With several commands, as for
                    // addAllInterior, the final isSuccess reflects the last response processed.
                    isSuccess = true;
                }
                else
                {
                    isSuccess = false;
                }

                //JSONでレスポンスしたUserLevelを端末データに格納
                PlayData.Instance.isLevel = admincmd.userLevel;

                //スタミナ残量
                PlayData.Instance.isStamina = admincmd.nowStamina;
                //スタミナMAX
                PlayData.Instance.isStaminaMax = admincmd.maxStamina;
                //前回スタミナ消費日時
                PlayData.Instance.isLastStaminaTimestamp = admincmd.lastStaminaTimestamp;

                //経験値
                PlayData.Instance.isExp = admincmd.nowExp;
                // Player status from every response is copied into PlayData, whether or not
                // responseCode signals success.
                PlayData.Instance.isExpMax = admincmd.maxExp;

                //所有金貨
                PlayData.Instance.isMoney = admincmd.goldPoint;
                //所有素材数
                PlayData.Instance.isMaterial = admincmd.materiaPoint;

                //いい感じの獲得数
                PlayData.Instance.isNice = admincmd.howNicePoint;

                // The billing flag is local and only trusted after a response has arrived.
                if (billing)
                {
                    PlayData.Instance.isIAP = inOn;
                    Debug.Log("isIAP:" + PlayData.Instance.isIAP);
                }
            }


            if (WAMError != null)
            {
                // Keeps the server's error text for Update's failure branch.
                m_errorMessage = WAMError.errorMessage;
            }
        }

        // Reached after all commands have finished. Update shows the result on its next run.
        isStatus = Status.Response;


        // This one-frame pause is what lets Update see the Response state before it is cleared.
        yield return null;

        // Back to idle, so Update re-enables the buttons and new clicks are accepted.
        isStatus = Status.non;
    }

    /// <summary>
    /// 戻るボタン押下時
    /// </summary>
    public void ReturnButton_OnClick()
    {
        // デバッグTOP画面に戻る
        SceneChanger.LoadScene(SceneChanger.Scene.DebugMenu, SceneChanger.TransType.Base);
    }
}
