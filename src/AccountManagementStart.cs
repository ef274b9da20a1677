/*
 * Builds the letterbox overlay for the account management scene in Start: a Filter object under
 * the uGuiCanvas canvas, sized to its scaler's reference resolution, holding an instance of the
 * letterbox prefab from DataManager.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アカウント管理画面のレターボックスを生成するクラス
/// </summary>
public class AccountManagementStart : MonoBehaviour
{
    /// <summary>
    /// アカウント管理画面
    /// </summary>
    [SerializeField]
    private GameObject _accountManagement;

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        // シーン固有のUIを入れた時のみ
        CreateLetterBox();
    }

    /// <summary>
    /// レターボックスの生成
    /// </summary>
    private void CreateLetterBox()
    {
        // Found by name, so the scene must contain an object named uGuiCanvas with a CanvasScaler.
        GameObject uiCanvas = GameObject.Find("uGuiCanvas");

        GameObject goFilter = new GameObject();
        goFilter.transform.SetParent(uiCanvas.transform, false);
        goFilter.transform.localPosition = Vector3.zero;
        goFilter.name = "Filter";

        RectTransform rtFilter = goFilter.AddComponent<RectTransform>();
        rtFilter.sizeDelta = uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution;

        GameObject goLetterBox = Instantiate(DataManager.Instance.GetLeterBoxSolvitra());
        goLetterBox.transform.SetParent(goFilter.transform, false);
        // Zero offsets make the letterbox edges match its anchors inside Filter.
        goLetterBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        goLetterBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        goLetterBox.name = "LetterBox";
    }
}
