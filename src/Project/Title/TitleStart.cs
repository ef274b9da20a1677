/*
 * Builds the title screen on Start. It creates a Filter object under uGuiCanvas, sized to the
 * canvas scaler's reference resolution, and stretches a letterbox prefab inside it. It then places
 * the title prefab under uGuiCanvas/Main and calls VoiceText.FileInit. In debug builds it adds a
 * half-transparent button on the letterbox that loads the DebugTitle scene. CreateLetterBox must
 * run first because the debug button is parented to m_letterBox.
 */
using UnityEngine;

namespace Project.Title
{
    public class TitleStart : MonoBehaviour
    {
        [SerializeField] private GameObject m_titlePrefab;
        [SerializeField] private GameObject m_solvitraTitlePrefab;
        
        GameObject m_titleObject;

        GameObject m_letterBox;

        void Start()
        {
            CreateLetterBox();
            m_titleObject = Instantiate(m_solvitraTitlePrefab);
            // Passing false keeps the prefab's local layout relative to the Main panel instead of
            // its world position.
            m_titleObject.transform.SetParent (GameObject.Find ("uGuiCanvas/Main").transform, false);
            VoiceText.FileInit();

            if (Common.PlayData.Instance.isDebugBuild)
            {
                RectTransform debugButton = Common.InterfaceButton.Make("Debug", Common.InterfaceRectTransformType.MiddleCenter, new Vector2(0f, 640f), new Vector2(100f, 100f), "Debug Com");
                debugButton.SetParent(m_letterBox.transform, false);
                debugButton.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    Common.SceneChanger.LoadScene(Common.SceneChanger.Scene.DebugTitle, Common.SceneChanger.TransType.Base);
                });
                // At alpha 0.5 the debug button is half-transparent.
                debugButton.gameObject.AddComponent<CanvasGroup>().alpha = 0.5f;
            }
        }

        private void CreateLetterBox()
        {
            GameObject uiCanvas = GameObject.Find("uGuiCanvas");

            //レターボックスに画像を表示する処理の追加
            GameObject filter = new GameObject();

            //レターボックスは手前にあった方がいいのでGuiCanvasの子にします
            filter.transform.SetParent(uiCanvas.transform , false);
            filter.transform.localPosition = Vector3.zero;
            filter.name = "Filter";
            RectTransform rt2 = filter.AddComponent<RectTransform>();
            // The filter takes the canvas design size, not the device screen size.
            rt2.sizeDelta = uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution;

            m_letterBox = Instantiate(Common.DataManager.Instance.GetLeterBoxSolvitra());
            m_letterBox.transform.SetParent(filter.transform, false);

            //サイズ調整
            m_letterBox.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
            // With zero offsets on both corners, the letterbox rect spans exactly its anchor area
            // inside Filter.
            m_letterBox.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

            m_letterBox.name = "LetterBox";
        }
    }
}
