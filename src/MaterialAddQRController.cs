/*
 * Runs the screen that adds a teaching material by QR code. Start wires the UI and creates a
 * camera reader from a prefab. When the reader decodes a hash, QRReadSuccess starts QRInfo, which
 * asks the web API about that hash. On an error it resumes scanning; otherwise it shows a confirm
 * popup listing materials that have not expired. Choosing Add runs BodyMaterialAdd, which calls
 * the add API, updates PlayData and returns to the list scene. The QRReaderController field is
 * shared by these steps and is replaced when the camera changes.
 */
using Newtonsoft.Json;
using Project.Common;
using static Project.Common.WebApiManager;
using Project.OrganizationRegist;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ToolSystem;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

public class MaterialAddQRController : MonoBehaviour
{
    [SerializeField] private GameObject m_env_title_bar;      //エンビからの表示タイトルバー
    [SerializeField] private GameObject m_org_title_bar;      //団体からの表示タイトルバー
    [SerializeField] private LayoutUGUIButton m_revampCancelButton;
    [SerializeField] private GameObject m_cameraImage;
    [SerializeField] private GameObject m_debugParent;
    [SerializeField] private InputField m_debugMaterialInputField;
    [SerializeField] private Button m_debugMaterialButton;


    public void SetQRCode()
    {
        // 2回以上読まれているため、動きをクリアしておく
        PlayData.Instance.isQRReaderControllerReadResult = null;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        // Only one of the two title bars is shown, chosen by the same PlayData flag.
        m_env_title_bar.SetActive(PlayData.Instance.IsSolvitraFlag);
        m_org_title_bar.SetActive(!PlayData.Instance.IsSolvitraFlag);

        m_revampCancelButton.onClick.AddListener(() =>
        {
            SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
        });

        Debug.Log("StatusType.QRCode");
        
        // The reader is kept in a field so that QRInfo can restart scanning and the camera button
        // can replace it later.
        QRReaderController = CreateQRReader();

        CreateCameraChangeButton();

        // The debug input field and its parent stay visible only in debug builds.
        if(Debug.isDebugBuild == false) {
            m_debugParent.SetActive(false);
        }
    }


    /// <summary>
    /// Clones the camera image prefab and passes the device name to its reader; an empty name is
    /// the default. It then subscribes QRReadSuccess to decoded hashes and parents the clone under
    /// this object.
    /// </summary>
    QRReaderController CreateQRReader(string deviceName = "") {
        var cameraImage = Instantiate(m_cameraImage);
        var qrReaderController = cameraImage.GetComponent<QRReaderController>();
        qrReaderController.SetDeviceName(deviceName);
        qrReaderController.readMaterialHashSuccess.AddListener(QRReadSuccess);
        cameraImage.SetParent(this.gameObject, false);
        return qrReaderController;
    }

    /// <summary>
    /// QRコード読み取り成功時の処理
    /// </summary>
    /// <param name="result"></param>
    void QRReadSuccess(string result) {
        // QRコードに含まれるハッシュ値で教材情報問い合わせ
        Debug.Log("教材QRのハッシュ値:" + result);
        // This runs as a coroutine so the web request can wait across frames.
        StartCoroutine(QRInfo(result));
    }

    /// <summary>
    /// QRコードから読み込んだハッシュ値で、教材情報を問い合わせを行う
    /// </summary>
    /// <returns></returns>
    IEnumerator QRInfo(string materialHash, bool isDebug = false) {
        // The response starts as an empty object, so the debug path, which skips the request,
        // still has something to fill.
        MaterialQRInfoResponse materialQRInfoResponse = new MaterialQRInfoResponse();
        if (isDebug == false) {
            bool isError = false;
            // The success callback stores the response, and the error callback only raises a flag
            // that is checked after the wait.
            yield return
                Project.Common.WebApiManager.Instance.MaterialQRInfo(materialHash,
                (MaterialQRInfoResponse res, ApiConnection apiRet) => {
                    materialQRInfoResponse = res;
                }, (Error error) => {
                    isError = true;
                });
            // On failure no popup is shown and scanning resumes, so another code can be read.
            if (isError) {
                QRReaderController.ReStartScan();
                yield break;
            }
        }
        
        // Add passes the same hash, popup and debug flag on to BodyMaterialAdd. Cancel releases
        // the popup and resumes scanning.
        GameObject obj = PopupManager.GetOkCancelMaterialAddPopup();
        PopupTeachingMaterialAdd comp = obj.GetComponent<PopupTeachingMaterialAdd>();
        comp.DataRepair("教材追加", "", "この教材を追加しますか？",
            () => {
                //追加を押したとき
                StartCoroutine(BodyMaterialAdd(materialHash, comp, isDebug));
            },
            () => {
                //キャンセルを押したときの挙動
                PopupManager.ReleasePopup_OkcancelMaterialAdd();
                // もう一度読み取りを可能にする
                QRReaderController.ReStartScan();
            }, "追加"
            );

        // 教材情報問い合わせで、指定教材が返却された場合:教材リスト
        if (isDebug == false) {
            var materialList = new List<MaterialQRInfoResponse.TeachingMaterialClass>();
            foreach (var material in materialQRInfoResponse.teachingMaterialClassList) {
                // 終了日時を過ぎた教材は除外する
                DateTime endDate;
                // A material is kept if its endTime is null or does not parse in exactly this
                // format. A material is dropped only if its end time parses and is earlier than
                // the local DateTime.Now.
                if (material.endTime != null && DateTime.TryParseExact(material.endTime, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out endDate)) {
                    Debug.Log(string.Format("DateTime.Now:{0} > endDate:{1}", DateTime.Now, endDate));
                    if (DateTime.Now > endDate) {
                        continue;
                    }
                }
                materialList.Add(material);
            }
            comp.ShowMaterialName(materialList);

        } else {
            materialQRInfoResponse.teachingMaterialClassList = new System.Collections.Generic.List<MaterialQRInfoResponse.TeachingMaterialClass>();
            // Builds as many placeholder entries as the number typed in the debug field. For
            // example, typing 3 gives names ending in L0, L1 and L2.
            for (int i = 0; i < int.Parse(m_debugMaterialInputField.text); i++) {
                MaterialQRInfoResponse.TeachingMaterialClass materialQR = new MaterialQRInfoResponse.TeachingMaterialClass();
                materialQR.teachingMaterialName = "24年 SOLVITRA Atlas L" + i.ToString();
                materialQRInfoResponse.teachingMaterialClassList.Add(materialQR);
            }
            comp.ShowMaterialName(materialQRInfoResponse.teachingMaterialClassList);
        }
    }

    /// <summary>
    /// 教材情報取得後、教材追加を行う
    /// </summary>
    /// <param name="materialHash"></param>
    /// <param name="comp"></param>
    /// <param name="isDebug"></param>
    /// <returns></returns>
    IEnumerator BodyMaterialAdd(string materialHash, PopupTeachingMaterialAdd comp, bool isDebug) {
        // The popup is released before the request, so it is gone while the add call runs.
        comp.Release();
        if (isDebug == false) {
            //教材追加
            yield return WebApiManager.Instance.MaterialAdd(materialHash,
                (MaterialAddResponse res, ApiConnection apiRet) => {
                    // Only a non-null response with responseCode 0 replaces the affiliation list
                    // and sets the snackbar flag. The scene still changes after any other result.
                    if (res != null && res.responseCode == 0) {
                        // レスポンスに含まれるある組織の教材リストに更新
                        PlayData.Instance.accountLoginResponseData.affiliationList = res.affiliationList;

                        // 追加完了のスナックバーを表示するかのフラグを真にSet
                        PlayData.Instance.IsMaterialAddSnackBar = true;
                    }
                }, (Error error) => {  });
        } else {
            // 追加完了のスナックバーを表示するかのフラグを真にSet
            PlayData.Instance.IsMaterialAddSnackBar = true;
        }

        // 組織教材登録画面(一覧)
        SceneChanger.LoadScene(SceneChanger.Scene.OrganizationRegistList, SceneChanger.TransType.Loading);
    }

    /// <summary>
    /// With zero or one webcam there is nothing to switch to, so no button is created.
    /// </summary>
    void CreateCameraChangeButton() {
        if (WebCamTexture.devices.Length <= 1) {
            return;
        }

        // The button is placed under the cancel button's parent and offset from that button's
        // local position by 638 and -1230.
        GameObject obj = Instantiate(Resources.Load("Prefabs/000_Common/CameraChange/CameraChangeButton"), m_revampCancelButton.transform.parent) as GameObject;
        Button button = obj.GetComponent<Button>();
        Vector3 pos = m_revampCancelButton.transform.localPosition;

        // NOTE: この下のようにしないと見切れる。エンビと団体で利用しているので連動してます。一旦妥協してます。
        pos.x += 638f;
        pos.y += -1230;
        button.transform.localPosition = pos;
        button.onClick.AddListener(() => {
            // The camera settings popup is created on the first click and reused on later clicks.
            if(_cameraChangePop == null) {
                GameObject popup = Instantiate(Resources.Load("Prefabs/UI/solvitra_org_camerasetting"), GameObject.Find("uGuiCanvas").transform) as GameObject;
                _cameraChangePop = popup.GetComponentInChildren<CameraChange>();
            }
            // Passes all device names and the current device to the popup. Picking a device stops
            // and destroys the current reader and builds a new one for that device.
            _cameraChangePop.Open(QRReaderController.Devices.Select((x) => { return x.name; }).ToArray(), (name) => {
                QRReaderController.WebCamStop();
                Destroy(QRReaderController.gameObject);

                QRReaderController = CreateQRReader(name);
                
                // Moves the button one sibling index later, and in uGUI a later sibling draws over
                // the earlier ones.
                var siblingIndex = button.transform.GetSiblingIndex();
                button.transform.SetSiblingIndex(siblingIndex + 1);
            }, QRReaderController._deviceName);
        });
    }

    /// <summary>
    /// The lambdas read this field when they run, so after a camera change they act on the new
    /// reader.
    /// </summary>
    private Project.OrganizationRegist.QRReaderController QRReaderController;
    private CameraChange _cameraChangePop;
}
