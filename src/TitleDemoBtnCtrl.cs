/*
 * Handles title-screen taps. The support and hand-over handlers only print a message, and the
 * background handler changes scene based on the build type. Any pointer click on this object
 * raises the onClick event assigned in the inspector.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine;
using Project.Common;

public class TitleDemoBtnCtrl : MonoBehaviour, IPointerClickHandler {

    public UnityEvent onClick;

    /// <summary>
    /// サポートボタン
    /// </summary>
    public void OnClickSupportBtn()
    {
        print("サポートボタンが押されました。");
    }
    /// <summary>
    /// データ引継ぎボタン
    /// </summary>
    public void OnClickHandOverBtn()
    {
        print("データ引継ぎボタンが押されました。");
    }
    /// <summary>
    /// BGボタン
    /// </summary>
    public void OnClickBG()
    {
        print("BG");
        // A debug build loads the Debug scene with the Base transition; otherwise the Download
        // scene loads with the Loading transition.
        if (PlayData.Instance.isDebugBuild)
        {
            SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
        }
        else
        {
            SceneChanger.LoadScene(SceneChanger.Scene.Download, SceneChanger.TransType.Loading);
        }
    }

    /// <summary>
    /// ScreenTapPanelのみクリック
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.Invoke();
    }
}
