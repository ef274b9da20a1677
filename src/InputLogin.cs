/*
 * Starts the login input scene. It builds the same letterbox overlay as the account management
 * scene, then shows either the regular or the general-user login panel, based on
 * PlayData.isCreateGeneral.
 */
using Project.Common;
using UnityEngine;

/// <summary>
/// ログイン入力画面の表示を切り替えるクラス
/// </summary>
public class InputLogin : MonoBehaviour
{
    /// <summary>
    /// ログイン画面
    /// </summary>
    [SerializeField]
    private GameObject _inputLogin;

    /// <summary>
    /// ログイン画面(一般ユーザ)
    /// </summary>
    [SerializeField]
    private GameObject _inputLoginGeneral;


    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        // シーン固有のUIを入れた時のみ
        CreateLetterBox();

        // isCreateGeneral is set by the guest registration path on the account screen and cleared
        // when that screen starts; the two calls always leave exactly one panel active.
        _inputLogin.SetActive(!PlayData.Instance.isCreateGeneral);
        _inputLoginGeneral.SetActive(PlayData.Instance.isCreateGeneral);


    }

    /// <summary>
    /// レターボックスの生成
    /// </summary>
    private void CreateLetterBox()
    {
        GameObject uiCanvas = GameObject.Find("uGuiCanvas");

        GameObject goFilter = new GameObject();
        goFilter.transform.SetParent(uiCanvas.transform, false);
        goFilter.transform.localPosition = Vector3.zero;
        goFilter.name = "Filter";

        RectTransform rtFilter = goFilter.AddComponent<RectTransform>();
        rtFilter.sizeDelta = uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution;

        GameObject goLetterBox = Instantiate(DataManager.Instance.GetLeterBoxSolvitra());
        goLetterBox.transform.SetParent(goFilter.transform, false);
        goLetterBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        goLetterBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        goLetterBox.name = "LetterBox";
    }
}
