/*
 * Builds a test screen for Live2D characters. Start caches the parent transform that characters
 * are shown under, wires the Back button, initializes ModelManager, and fills the face and motion
 * scroll views with NodeButton instances. It then adds one button for each Live2D data key whose
 * name contains one of six allowed character names. Pressing a character button destroys any shown
 * character and its camera, unloads all Live2D models, and loads the chosen one at a fixed
 * position and scale. m_charNameList links button creation to that teardown, so teardown only
 * looks for characters whose keys came from the data.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Live2DTestManager : MonoBehaviour
{
    // 画面内ボタン一覧
    [SerializeField]
    private Button m_exitButton = null;   // Back ボタン
    [SerializeField]
    private Button m_aliciaButton = null;   // キャラ切り替え ボタン

    // キャラ一覧
    private List<string> m_charNameList = new List<string>();

    // モーション数（モーションパターン上限）
    private const int faceCount = 9;
    /// <summary>
    /// Each count must equal the number of labels its loop reads: 9 face labels, and 18 + 4 = 22
    /// motion labels. A larger count would index past the array. motionCount is also the point
    /// where motion codes switch from the M prefix to the W prefix.
    /// </summary>
    private const int motionCount = 18;
    private const int waitCount = 4;

    // キャラ表示先の親遷移
    private Transform m_parentTran = null;

    // Start is called before the first frame update
    void Start()
    {
        // This is an absolute hierarchy path. If the scene has no such object, Find returns null
        // and reading .transform throws, which stops Start here.
        m_parentTran = GameObject.Find("uGuiCanvas/GameObject").transform;
        m_exitButton.onClick.AddListener(ExitButton_OnClick);

        // Init runs before any view or button is built, so every later ModelManager call comes
        // after it.
        ModelManager.Init();

        CreateMotionView();

        CreateCharButton();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// キャラ切り替え ボタン作成
    /// </summary>
    private void CreateCharButton()
    {
        var model = DataManager.Instance.GetLive2DDatas();
        // The keys of the Live2D data become the master character list. CharButton_OnClick later
        // walks this same list to find render and camera objects to destroy.
        m_charNameList = new List<string>(model.Keys);

        var useCharList = new List<string>
        {
            ModelManager.CharacterName.Alicia.ToString(),
            ModelManager.CharacterName.Ralph.ToString(),
            ModelManager.CharacterName.Lindsey.ToString(),
            ModelManager.CharacterName.Daniel.ToString(),
            ModelManager.CharacterName.Ted.ToString(),
            ModelManager.CharacterName.Emmy.ToString()
        };

        // ボタン表示 ScrollView 追加
        ScrollRect scroll = GameObject.Find("uGuiCanvas/GameObject/ButtonView").GetComponent<ScrollRect>();
        // A ContentSizeFitter with preferred vertical size makes the content grow as buttons are
        // added, so the scroll view can scroll through all of them.
        var fitter = scroll.content.gameObject.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        // キャラ切り替え ボタンを作成
        for (int i = 0; i < m_charNameList.Count; i++)
        {
            // The match is by substring, so a key made of an allowed name plus a suffix also gets
            // a button. Keys that contain no allowed name are skipped.
            var checkFlg = false;
            foreach (var character in useCharList)
            {
                if (m_charNameList[i].Contains(character))
                {
                    checkFlg = true;
                    break;
                }
            }

            if (!checkFlg) continue;

            // ボタン作成
            var buttonObj = new GameObject(m_charNameList[i] + "Button");
            buttonObj.transform.SetParent(scroll.content.transform);
            var button = buttonObj.AddComponent<Button>();
            var image = buttonObj.AddComponent<Image>();

            // The name is copied into a variable local to the loop body so each lambda captures
            // its own value. The for-loop variable i is shared across iterations, so capturing it
            // would make every button read the final index.
            var charName = m_charNameList[i];

            button.onClick.AddListener(() =>
            {
                CharButton_OnClick(charName);
            });

            // ボタンテキスト
            var textObj = new GameObject("Text");
            textObj.transform.SetParent(button.transform);

            // Adding a RectTransform replaces the plain Transform. Stretched anchors with zero
            // offsets make the label fill the whole button.
            RectTransform rectTransform = textObj.AddComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            Text text = textObj.AddComponent<Text>();
            text.font = Resources.Load("Font/FOT-UDKakugo/FOT-UDKakugo_SmallPr6-R", typeof(Font)) as Font;
            text.fontSize = 20;
            text.color = new Color(0, 0, 0, 1);
            text.alignment = TextAnchor.MiddleCenter;
            // A key equal to an allowed name is shown as it is, and the loop stops. Otherwise the
            // key is split after each allowed name it contains; for example, "Name_02" with target
            // "Name" becomes "Name\n_02". If several targets match, the last one overwrites the
            // text.
            foreach (var target in useCharList)
            {
                if (target.Equals(m_charNameList[i]))
                {
                    text.text = m_charNameList[i];
                    break;
                }
                else if(m_charNameList[i].Contains(target))
                {
                    text.text = m_charNameList[i].Replace(target, target + "\n");
                }
            }
        }
    }

    /// <summary>
    /// モーション設定
    /// </summary>
    private void CreateMotionView()
    {
        var faceList = new[]
        {
            "F01:喜び", "F02:楽しい", "F03:哀しい", "F04:怒り", "F05:残念", "F06:無関心",
            "F07:焦る", "F08:諦め", "F09:強気"
        };

        // Face View 内ボタン作成
        var faceGameObj = GameObject.Find("uGuiCanvas/GameObject/FaceView/Viewport/Content");
        // i runs from 1 to 9. The node code is "F" plus two digits, and the label is faceList[i -
        // 1]; for example, i = 3 gives code "F03" and label faceList[2].
        for (int i = 1; i <= faceCount; ++i)
        {
            var faceBtnPrefab = DataManager.Instance.GetObject("NodeButton");
            faceBtnPrefab.GetComponent<NodeButtonManager>().SetNodeNameAndLabel("F" + i.ToString("D2"), faceList[i - 1]);
            faceBtnPrefab.transform.SetParent(faceGameObj.transform);
            // Scale is set back to 1 after reparenting because SetParent keeps the world scale,
            // which changes localScale under a scaled canvas.
            faceBtnPrefab.transform.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }

        var motionList = new[]
        {
            "M01:うなずく①", "M02:うなずく②", "M03:親指グッ", "M04:手を振る", "M05:考える", "M06:ひらめく",
            "M07:よろこぶ", "M08:お手上げ",   "M09:考える②", "M10:手を打つ", "M11:断る", "M12:否定する",
            "M13:がっかり", "M14:頭を抱える", "M15:聞き流す", "M16:驚く",     "M17:もっと驚く", "M18:問いかける",
            "W01:待機(通常)", "W02:待機(微揺れ)", "W03:待機(揺れ)", "W04:待機(腕組み)"
        };

        // Motion View 内ボタン作成
        var motionGameObj = GameObject.Find("uGuiCanvas/GameObject/MotionView/Viewport/Content");
        for (int i = 1; i <= motionCount + waitCount; ++i)
        {
            var motionBtnPrefab = DataManager.Instance.GetObject("NodeButton");
            // Indexes up to motionCount get M codes, and later ones get W codes that restart at 1.
            // For example, i = 18 gives "M18", i = 19 gives "W01" (19 - 18), and i = 22 gives
            // "W04" with label motionList[21].
            motionBtnPrefab.GetComponent<NodeButtonManager>().SetNodeNameAndLabel(i <= motionCount ? "M" + i.ToString("D2") : "W" + (i - motionCount).ToString("D2"), motionList[i - 1]);
            motionBtnPrefab.transform.SetParent(motionGameObj.transform);
            motionBtnPrefab.transform.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Back ボタン押下時の挙動
    /// </summary>
    public void ExitButton_OnClick()
    {
        SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
    }

    /// <summary>
    /// キャラ切り替え ボタン押下時の挙動
    /// </summary>
    public void CharButton_OnClick(string charName)
    {
        // Pressing the button of the character already shown does nothing. The shown character is
        // recognized by a child named key + "Render" under the cached parent.
        if (m_parentTran.Find(charName + "Render")) return;

        // 現在存在しているCharacterはDestroy
        foreach (var chara in m_charNameList)
        {
            // Render objects are searched only under the cached parent. Cameras named key +
            // "_Camera" are searched across the whole scene.
            if (m_parentTran.Find(chara + "Render"))
            {
                Destroy(m_parentTran.Find(chara + "Render").gameObject);
            }

            if (GameObject.Find(chara + "_Camera"))
            {
                Destroy(GameObject.Find(chara + "_Camera").gameObject);
            }
        }

        // Live2Dモデル読み込み
        ModelManager.AllUnLoadLive2DModel();

        // A null result means loading failed, and the else branch shows an error popup instead of
        // placing anything.
        var renderObj = ModelManager.LoadAndCreateTexture(charName, "", false);

        if (renderObj != null)
        {
            // キャラクター表示位置設定
            var renderTransform = renderObj.transform;
            // Passing false keeps the object's local values, so the position and scale below are
            // relative to the parent.
            renderTransform.SetParent(m_parentTran, false);
            renderTransform.localPosition = new Vector3(100f, -60f, 0);
            renderTransform.localScale = new Vector3(0.9f, 0.9f, 1f);
            // Sibling index 0 makes uGUI draw the character first, which puts it behind the other
            // children of the same parent.
            renderTransform.SetSiblingIndex(0);
        }
        else
        {
            PopupManager.ShowErrorPopup("Live2Dモデルデータがない", null, null);
        }

    }
}
