/*
 * Builds, at runtime, a scrolling debug panel for driving the Julius speech recogniser by hand and
 * shows its state and results. When the debug build flag is set, Start calls SetDebug, which
 * stacks rows into one vertical scroll view: parameter fields, dictionary drop-downs, a sequence
 * button per manager call, and status labels. The button lambdas read the input fields and
 * drop-downs through two enum-keyed dictionaries and call into JuliusManager. The lists isDictAdds
 * and isDictEnables keep the panel's record of those calls. Each frame, Update polls the manager's
 * status and, once it reaches End, replaces the result rows in the main scroll view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Project.Common;

namespace Project.JuliusTestSayIt
{
    /// <summary>
    /// The scene's canvas (isCanvas) must be assigned before Start, because every row is created
    /// beneath its RectTransform.
    /// </summary>
    public class JuliusTestStart : MonoBehaviour
    {
        public Canvas isCanvas;
        /// <summary>
        /// Scroll view listing added dictionaries. It is created in SetDebug and used only by the
        /// add and delete button handlers, which run after it exists.
        /// </summary>
        UnityEngine.UI.ScrollRect scrollRectAdds;
        /// <summary>
        /// Scroll view listing enabled dictionaries, filled and emptied by the enable, disable and
        /// delete handlers.
        /// </summary>
        UnityEngine.UI.ScrollRect scrollRectEnables;

        /// <summary>
        /// Keys for the input fields. Each key is registered once through Dictionary.Add, so
        /// building the rows a second time would throw on the duplicate key.
        /// </summary>
        private enum JuliusParameter
        {
            option,
            lvScale,
            Scenario,
        }
        /// <summary>
        /// Input fields found by key, so the button lambdas can read the current text when clicked
        /// rather than when the row was built.
        /// </summary>
        private Dictionary<JuliusParameter, InputField> isJuliusParameters = new Dictionary<JuliusParameter, InputField>();

        public UnityEngine.UI.Text isJuliusInfo;
        /// <summary>
        /// Last status shown. It starts at the enum's default value, so the status label is first
        /// written only when the manager reports a different status.
        /// </summary>
        private JuliusManager.Status isJuliusStatus;
        public Text isErrorInfo;
        public Text isVolumeInfo;
        public Text isDebugText;


        /// <summary>
        /// Keys for the four dictionary drop-downs. All four are filled with the same option list.
        /// </summary>
        private enum JuliusDropDown
        {
            Add,
            Enable,
            Disable,
            Delete,
        }
        /// <summary>
        /// Drop-downs found by key. The read button rebuilds all four together from isDictAlls.
        /// </summary>
        private Dictionary<JuliusDropDown, Dropdown> isJuliusDicts = new Dictionary<JuliusDropDown, Dropdown>();

        /// <summary>
        /// Names already passed to SetDictionary. Checking this list stops the same dictionary from
        /// being added twice.
        /// </summary>
        private List<string> isDictAdds = new List<string>();
        /// <summary>
        /// Names already passed to EnableDictionary. Checking this list stops duplicate enables and
        /// prevents disabling a dictionary that is not enabled.
        /// </summary>
        private List<string> isDictEnables = new List<string>();
        /// <summary>
        /// Option source for the drop-downs. SetDebug seeds it with fixed names, and the read
        /// button replaces it with numbers found on disk.
        /// </summary>
        private List<string> isDictAlls = new List<string>();

        /// <summary>
        /// Label rows in scrollRectAdds, matched to entries in isDictAdds by their text.
        /// </summary>
        private List<RectTransform> isAddTexts = new List<RectTransform>();
        /// <summary>
        /// Label rows in scrollRectEnables, matched to entries in isDictEnables by their text.
        /// </summary>
        private List<RectTransform> isEnableTexts = new List<RectTransform>();

        /// <summary>
        /// Result rows appended to the main scroll view by SetOutout. They are destroyed by
        /// DelTextAll before the next result is written.
        /// </summary>
        private List<RectTransform> isOutTexts = new List<RectTransform>();

        /// <summary>
        /// Main scroll view. SetText adds result rows to its content after the control rows.
        /// </summary>
        private ScrollRect isScrollrect;

        // Start is called before the first frame update
        void Start()
        {
            // The panel is built only in debug builds. Otherwise Start builds nothing.
            if (PlayData.Instance.isDebugBuild)
            {
                SetDebug();
            }
        }

        /// <summary>
        /// Creates every control in order. The VerticalLayoutGroup stacks rows in creation order,
        /// so the order of these calls sets the on-screen layout.
        /// </summary>
        private void SetDebug()
        {
            // These initial names fill the drop-downs when SetDropDown runs below. They stay until
            // the read button replaces them.
            isDictAlls.Add("HamburgerShop01_Dict1");
            isDictAlls.Add("HamburgerShop01_Dict2");
            isDictAlls.Add("HamburgerShop01_Dict3");
            isDictAlls.Add("HamburgerShop01_Dict4");



            RectTransform isRectTransform = isCanvas.GetComponent<RectTransform>();

            var isImage = InterfaceUI.CreateImage(isRectTransform, "debugBg", "Textures/000_Common/img_color");
            // The background image is fully transparent.
            isImage.color = Color.clear;

            InterfaceRectTransform.SetType(isRectTransform, InterfaceRectTransformType.Free, new Vector2(0, -50), new Vector2(0.00f, -100.00f));

            ///Scroll View
            ScrollRect isScroll;
            CanvasScaler isCanvasScaler = isCanvas.gameObject.GetComponent<CanvasScaler>();
            var isRectScroll = InterfaceUI.CreateUI(isRectTransform, "gameObject");
            // The scroll view's container takes the CanvasScaler's reference resolution as its
            // size, so it fills the reference screen.
            InterfaceRectTransform.SetType(isRectScroll, InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0f), isCanvasScaler.referenceResolution);
            isScroll = InterfaceUI.CreateScrollView(isRectScroll, "scrollrect", true);
            isScrollrect = isScroll;
            // The layout group comes from the scroll view created by CreateScrollView. Its padding
            // and spacing set the gaps between stacked rows.
            var verticalLayout = isScroll.content.gameObject.GetComponent<VerticalLayoutGroup>();
            verticalLayout.padding = new RectOffset(10, 10, 10, 10);
            verticalLayout.spacing = 10f;


            var isTitlete = InterfaceUI.CreateUI(isScroll.content, "Text");
            var isTitleLayout = isTitlete.gameObject.AddComponent<LayoutElement>();
            isTitleLayout.preferredWidth = 480;
            isTitleLayout.preferredHeight = 40;
            var isTitletext = InterfaceUI.CreateText(isTitlete, "title", "パラメータ説明");
            isTitletext.color = Color.white;
            isTitletext.resizeTextForBestFit = true;

            // Rows with empty text act as vertical spacers between groups.
            SetInputTitle(isScroll.content, "");

            SetButton("メニューに戻る", isScroll.content, () =>
            {
                SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
            });

            SetInputTitle(isScroll.content, "");
            // Passed to GetParameter to choose which parameter string the option field starts
            // with.
            bool isRateProfile = true;


            SetInputTitle(isScroll.content, "● -lv");
            SetInputTitle(isScroll.content, "    振幅レベルの閾値（０ー３２７６７）");


            SetInputTitle(isScroll.content, "● -rejectShort");
            SetInputTitle(isScroll.content, "    検出された区間長がmsec以下の入力を棄却する");
            SetInputTitle(isScroll.content, "● -rejectLong");
            SetInputTitle(isScroll.content, "    検出された区間長がmsec以上の入力を棄却する");
            SetInputTitle(isScroll.content, "● -headMargin");
            SetInputTitle(isScroll.content, "    音声区間開始のマージン　単位はミリ秒");
            SetInputTitle(isScroll.content, "● -tailMargin");
            SetInputTitle(isScroll.content, "    音声区間終了部のマージン　単位はミリ秒");

            // The option field shows the manager's current parameter string as its starting value,
            // and this text is sent back unchanged by the button below.
            // The parameters are in the speech engine's bundle, which only Initialize loads (and unloads).
            DataManager.Instance.LoadJuliusAssetBundle();
            SetInputTextChear(JuliusParameter.option, isScroll.content, JuliusManager.Instance.GetParameter(isRateProfile));

            SetInputTitle(isScroll.content, "● -lvscale");
            SetInputTitle(isScroll.content, "    音声入力の振幅の事後スケーリング");
            // The scale field starts at 1.
            SetInputText(JuliusParameter.lvScale, isScroll.content, "1");

            SetButton("パラメータを上記デバックを有効にする　", isScroll.content, () =>
            {
                // The option text is sent as typed. The scale text goes through float.Parse, so
                // the field must hold a number that parses in the current culture.
                JuliusManager.Instance.SetDebugOptions(isJuliusParameters[JuliusParameter.option].text);
                JuliusManager.Instance.SetInputScale(float.Parse(isJuliusParameters[JuliusParameter.lvScale].text));

                JuliusManager.Instance.isDebug = true;
            });

            //////////////////////////////辞書読み込みおよび登録

            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "追加する辞書を生成するシナリオ名");
            // Holds the scenario number used by the read, add and delete handlers. It is parsed
            // with int.TryParse, which yields 0 for any text that is not an integer.
            SetInputTextChear(JuliusParameter.Scenario, isScroll.content, "HamburgerShop01");

            // Probes dictionary numbers 1, 2, 3 and so on for the scenario until one does not
            // exist. For example, if files 1 and 2 exist and 3 does not, the list becomes "1",
            // "2".
            SetButton("シナリオから辞書ファイルを読み出す", isScroll.content, () =>
            {
                isDictAlls.Clear();
                int isScenario = 1;

                while (true)
                {
                    int isNo = 0;

                    int.TryParse( isJuliusParameters[JuliusParameter.Scenario].text,out isNo );
                    if (!JuliusManager.Instance.ExistsDictionaryFile(isNo, isScenario))
                    {
                        break;
                    }
                    isDictAlls.Add(isScenario.ToString());
                    isScenario++;
                }

                // All four drop-downs get the same new list, so a number chosen in one names the
                // same dictionary in the others.
                isJuliusDicts[JuliusDropDown.Add].ClearOptions();
                isJuliusDicts[JuliusDropDown.Add].AddOptions(isDictAlls);

                isJuliusDicts[JuliusDropDown.Delete].ClearOptions();
                isJuliusDicts[JuliusDropDown.Delete].AddOptions(isDictAlls);

                isJuliusDicts[JuliusDropDown.Disable].ClearOptions();
                isJuliusDicts[JuliusDropDown.Disable].AddOptions(isDictAlls);

                isJuliusDicts[JuliusDropDown.Enable].ClearOptions();
                isJuliusDicts[JuliusDropDown.Enable].AddOptions(isDictAlls);
            });

            // 追加する辞書
            SetInputTitle(isScroll.content, "追加する辞書");

            SetDropDown(JuliusDropDown.Add, isScroll.content);

            SetButton("追加", isScroll.content, () =>
            {
                // Reads the selected option's text through its index. The drop-down must have at
                // least one option.
                int isNo = isJuliusDicts[JuliusDropDown.Add].value;
                string isDictName = isJuliusDicts[JuliusDropDown.Add].options[isNo].text;
                if (!isDictAdds.Contains(isDictName))
                {
                    isDictAdds.Add(isDictName);
                    SetDictText(scrollRectAdds, isDictName, isAddTexts);

                    int isScenario = 0;
                    int.TryParse(isJuliusParameters[JuliusParameter.Scenario].text, out isScenario);

                    int isDicNo = 0;
                    // The option text is parsed to get the dictionary number. Non-numeric names
                    // become 0.
                    int.TryParse(isDictName, out isDicNo);

                    JuliusManager.Instance.SetDictionary(isScenario, isDicNo);
                }
            });

            // 削除する辞書
            SetInputTitle(isScroll.content, "削除する辞書");
            SetDropDown(JuliusDropDown.Delete, isScroll.content);

            SetButton("削除", isScroll.content, () =>
            {

                int isNo = isJuliusDicts[JuliusDropDown.Delete].value;
                string isDictName = isJuliusDicts[JuliusDropDown.Delete].options[isNo].text;
                // An enabled dictionary is disabled first, then removed from the added list, so
                // both lists and both label views drop it in a single click.
                if (isDictEnables.Contains(isDictName))
                {
                    isDictEnables.Remove(isDictName);
                    DelDictText(scrollRectEnables, isDictName, isEnableTexts);

                    JuliusManager.Instance.DisableDictionary(isDictName);
                }
                if (isDictAdds.Contains(isDictName))
                {
                    isDictAdds.Remove(isDictName);
                    DelDictText(scrollRectAdds, isDictName, isAddTexts);

                    int isScenario = 0;
                    int.TryParse(isJuliusParameters[JuliusParameter.Scenario].text, out isScenario);

                    int isDicNo = 0;
                    int.TryParse(isDictName, out isDicNo);

                    // Deletion passes the name string, while SetDictionary takes the parsed
                    // number.
                    JuliusManager.Instance.DelDictionary(isScenario, isDictName);
                }
            });

            // 追加した辞書
            SetInputTitle(isScroll.content, "追加した辞書一覧");

            // Nested scroll view for the added list. Its LayoutElement gives it a fixed 500×120
            // slot in the outer stack.
            var isScrollRectAdds = InterfaceUI.CreateUI(isScroll.content, "gameObject");

            var ilayoutAdds = isScrollRectAdds.gameObject.AddComponent<LayoutElement>();
            ilayoutAdds.preferredWidth = 500;
            ilayoutAdds.preferredHeight = 120;

            scrollRectAdds = InterfaceUI.CreateScrollView(isScrollRectAdds, "scrollrect", true);
            var verticalLayoutAdds = scrollRectAdds.content.gameObject.GetComponent<VerticalLayoutGroup>();
            verticalLayoutAdds.padding = new RectOffset(10, 10, 10, 10);
            verticalLayoutAdds.spacing = 10f;

            // 有効する辞書
            SetInputTitle(isScroll.content, "有効にする辞書");

            SetDropDown(JuliusDropDown.Enable, isScroll.content);

            SetButton("有効", isScroll.content, () =>
            {
                int isNo = isJuliusDicts[JuliusDropDown.Enable].value;
                string isDictName = isJuliusDicts[JuliusDropDown.Enable].options[isNo].text;
                // Enabling uses the name string directly and does not need the dictionary to be in
                // the added list.
                if (!isDictEnables.Contains(isDictName))
                {
                    isDictEnables.Add(isDictName);
                    SetDictText(scrollRectEnables, isDictName, isEnableTexts);

                    JuliusManager.Instance.EnableDictionary(isDictName);
                }
            });

            // 無効する辞書
            SetInputTitle(isScroll.content, "無効にする辞書");

            SetDropDown(JuliusDropDown.Disable, isScroll.content);

            SetButton("無効", isScroll.content, () =>
            {
                int isNo = isJuliusDicts[JuliusDropDown.Disable].value;
                string isDictName = isJuliusDicts[JuliusDropDown.Disable].options[isNo].text;
                if (isDictEnables.Contains(isDictName))
                {
                    isDictEnables.Remove(isDictName);
                    DelDictText(scrollRectEnables, isDictName, isEnableTexts);

                    JuliusManager.Instance.DisableDictionary(isDictName);
                }
            });

            // 有効な辞書
            SetInputTitle(isScroll.content, "有効な辞書一覧");

            var isScrollRectEnables = InterfaceUI.CreateUI(isScroll.content, "gameObject");

            var ilayoutEnables = isScrollRectEnables.gameObject.AddComponent<LayoutElement>();
            ilayoutEnables.preferredWidth = 480;
            ilayoutEnables.preferredHeight = 120;

            scrollRectEnables = InterfaceUI.CreateScrollView(isScrollRectEnables, "scrollrect", true);
            var verticalLayoutEnables = scrollRectEnables.content.gameObject.GetComponent<VerticalLayoutGroup>();
            verticalLayoutEnables.padding = new RectOffset(10, 10, 10, 10);
            verticalLayoutEnables.spacing = 10f;

            // Julius初期化
            SetInputTitle(isScroll.content, "以下、Juliusのシーケンスコントローラ");
            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "JuliusManagerを初期化する( init )");
            // After Initialize, the local records and both label lists are emptied, so the add and
            // enable checks start over.
            SetButton("Julius 初期化", isScroll.content, () =>
            {
                JuliusManager.Instance.Initialize();
                isDictEnables.Clear();
                isDictAdds.Clear();
                DelDictTextAll(isEnableTexts);
                DelDictTextAll(isAddTexts);
            });

            // 認識スタート
            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "認識開始　Juliusに開始指令を送る ( Start )");
            SetButton("認識開始", isScroll.content, () =>
            {
                // The false argument is passed as is to StartJulius. This handler does not read
                // the drop-downs or fields.
                JuliusManager.Instance.StartJulius(false);
            });

            // 認識終了
            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "認識停止　Juliusに停止指令を送る ( Stop ) ");
            SetButton("認識停止", isScroll.content, () =>
            {
                JuliusManager.Instance.Stop(false);
            });
            //Julius解放
            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "Julius終了　JuliusManager が終わったら最初の状態に戻る ( Exit ) ");
            // Both this button and the next one call Exit.
            SetButton("Julis終了状態から初期化へ", isScroll.content, () =>
            {
                JuliusManager.Instance.Exit();
            });
            //Julius解放
            SetInputTitle(isScroll.content, "");
            SetInputTitle(isScroll.content, "Julius完全停止 ( Clear ) ");
            SetButton("Julis完全停止", isScroll.content, () =>
            {
                JuliusManager.Instance.Exit();
            });



            var isTestInfo = SetInputTitle(isScroll.content, "Juliusの状態：");
            // The label row's text child is named "title" by SetInputTitle. Update writes to these
            // four Text components, so they must exist before the first Update after SetDebug.
            isJuliusInfo = isTestInfo.transform.Find("title").gameObject.GetComponent<Text>();

            var isErrorText = SetInputTitle(isScroll.content, "エラー：");
            isErrorInfo = isErrorText.transform.Find("title").gameObject.GetComponent<Text>();

            var isVolumeText = SetInputTitle(isScroll.content, "ボリューム");
            isVolumeInfo = isVolumeText.transform.Find("title").gameObject.GetComponent<Text>();

            var isTestDebugText = SetInputTitle(isScroll.content, "パラメータ：");
            isDebugText = isTestDebugText.transform.Find("title").gameObject.GetComponent<Text>();
        }

        /// <summary>
        /// Creates a row of 480×40 in the layout with a white best-fit Text child named "title" and
        /// returns the row. DelDictText and the status labels find the text through that child
        /// name.
        /// </summary>
        private RectTransform SetInputTitle(RectTransform inCanvas, string inText)
        {
            var isTest = InterfaceUI.CreateUI(inCanvas, "text");

            var label = isTest.gameObject.AddComponent<LayoutElement>();
            label.preferredWidth = 480;
            label.preferredHeight = 40;
            var text = InterfaceUI.CreateText(isTest,"title", inText);
            text.color = Color.white;
            text.resizeTextForBestFit = true;

            // Applies offsets to the text's rect inside its row through the Free layout type.
            InterfaceRectTransform.SetType(text.rectTransform, InterfaceRectTransformType.Free, new Vector2(0, 0), new Vector2(-80.00f, 0.00f));

            return isTest;
        }

        /// <summary>
        /// Adds a row holding a field from the common InputField prefab, with the given starting
        /// text, and registers the field under its key.
        /// </summary>
        private void SetInputText(JuliusParameter inParameter, RectTransform inCanvas, string isStart)
        {
            var isTest = InterfaceUI.CreateUI(inCanvas, "label");

            var label = isTest.gameObject.AddComponent<LayoutElement>();
            label.preferredWidth = 480;
            label.preferredHeight = 40;

            var isWork = GameObject.Instantiate<InputField>(Resources.Load<InputField>("Prefabs/000_Common/UI/InputField"));
            // SetParent with true keeps the world position, and SetType right after places the
            // field at the row's centre at 270×40.
            isWork.transform.SetParent(isTest, true);
            InterfaceRectTransform.SetType(isWork.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(270.00f, 40.00f));
            isWork.text = isStart;

            isJuliusParameters.Add(inParameter, isWork);
        }

        /// <summary>
        /// Same as SetInputText but with the InputFieldChear prefab and a row 60 wider (540).
        /// </summary>
        private void SetInputTextChear(JuliusParameter inParameter, RectTransform inCanvas, string isStart)
        {
            var isTest = InterfaceUI.CreateUI(inCanvas, "label");

            var label = isTest.gameObject.AddComponent<LayoutElement>();
            label.preferredWidth = 480+60;
            label.preferredHeight = 40;

            var isWork = GameObject.Instantiate<InputField>(Resources.Load<InputField>("Prefabs/000_Common/UI/InputFieldChear"));
            isWork.transform.SetParent(isTest, true);
            InterfaceRectTransform.SetType(isWork.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(270.00f, 40.00f));
            isWork.text = isStart;

            isJuliusParameters.Add(inParameter, isWork);
        }


        //ボタン表示
        private void SetButton(string inTitle, RectTransform inCanvas, UnityAction inAction)
        {
            // The outer row takes the layout slot. The 300×40 button is attached with
            // SetParent(false), so it keeps its local placement inside the row.
            var isRectTransform = InterfaceUI.CreateUI(inCanvas, "Button");

            var isLayoutElement = isRectTransform.gameObject.AddComponent<LayoutElement>();
            isLayoutElement.preferredWidth = 480;
            isLayoutElement.preferredHeight = 40;

            var isButton = InterfaceButton.Make("Button", InterfaceRectTransformType.MiddleCenter, new Vector2(0.00f, 0.00f), new Vector2(300.00f, 40.00f), inTitle);
            isButton.SetParent(isRectTransform, false);

            // The click handler is the lambda supplied by the caller. Each call adds one listener
            // to the new button.
            isButton.gameObject.GetComponent<Button>().onClick.AddListener(inAction);
        }

        // 追加する辞書　有効にする辞書　無効にする辞書
        private void SetDropDown(JuliusDropDown inParameter, RectTransform inCanvas)
        {
            // Adds a row with a drop-down from the common prefab, fills it with the current
            // isDictAlls, and registers it under its key.
            var isTest = InterfaceUI.CreateUI(inCanvas, "Drop");

            var label = isTest.gameObject.AddComponent<LayoutElement>();
            label.preferredWidth = 480;
            label.preferredHeight = 40;

            var isWork = GameObject.Instantiate<Dropdown>(Resources.Load<Dropdown>("Prefabs/000_Common/UI/Dropdown"));
            isWork.transform.SetParent(isTest, true);
            InterfaceRectTransform.SetType(isWork.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2(0, 0), new Vector2(270.00f, 40.00f));

            // Clears the prefab's own options before the list is added.
            isWork.ClearOptions();
            isWork.AddOptions(isDictAlls);

            isJuliusDicts.Add(inParameter, isWork);
        }

        private void ReleseText(Text inText )
        {
            GameObject.Destroy(inText.gameObject);
        }




        /// <summary>
        /// 辞書の管理だお
        /// </summary>
        private void SetDictText(ScrollRect inScrollRect, string addText , List<RectTransform> inLists )
        {
            // Adds a label row to the given scroll view and stores it in the matching list, so
            // DelDictText can later find it by text.
            var isTest = SetInputTitle(inScrollRect.content, addText);
            inLists.Add(isTest);
        }

        /// <summary>
        /// Finds the first row in the list whose "title" text equals the name, then removes it from
        /// the list and destroys its GameObject.
        /// </summary>
        private void DelDictText(ScrollRect inScrollRect, string addText, List<RectTransform> inLists)
        {
            RectTransform isRect = null;

            for(int isNo = 0; isNo < inLists.Count; isNo++ )
            {
                var isTest = inLists[isNo];
                var isStr = isTest.transform.Find("title").gameObject.GetComponent<Text>().text;
                // Only the first match is taken. The add and enable checks keep names unique
                // within each list.
                if (isStr.Equals(addText) )
                {
                    isRect = isTest;
                    break;
                }
            }

            if(isRect != null)
            {
                inLists.Remove(isRect);
            }

            GameObject.Destroy(isRect.gameObject);
        }

        /// <summary>
        /// Destroys each row and then clears the list. Unity delays destruction until the end of
        /// the frame, so the loop can index the list safely.
        /// </summary>
        private void DelDictTextAll( List<RectTransform> inLists)
        {
            for (int isNo = 0; isNo < inLists.Count; isNo++)
            {
                var isData = inLists[isNo];
                GameObject.Destroy(isData.gameObject);
            }

            inLists.Clear();
        }

        // Update is called once per frame
        void Update()
        {
            // GetStatus is called as a static method. The label and the End handling run only on a
            // change, so each End fills the results once.
            if (isJuliusStatus != JuliusManager.GetStatus())
            {
                isJuliusStatus = JuliusManager.GetStatus();
                string isNemu = "";
                switch (isJuliusStatus)
                {
                    case JuliusManager.Status.Non:
                        isNemu = "Non : 停止状態";
                        break;
                    case JuliusManager.Status.Initialize:
                        isNemu = "Initialize : Julius初期化状態";
                        break;
                    case JuliusManager.Status.Start:
                        isNemu = "Start : Julius実行中";
                        break;
                    case JuliusManager.Status.End:
                        isNemu = "End : Julius 停止";
                        // Old result rows are removed before the new ones are added, so only the
                        // latest run is listed.
                        DelTextAll();
                        SetOutout();
                        break;
                    case JuliusManager.Status.ToEnd:
                        isNemu = "ToEnd : 停止待ち";
                        break;
                    default:
                        isNemu = "";
                        break;
                }
                isJuliusInfo.text = "Juliusの状態："+isNemu;
            }
            // Volume and the debug flag are refreshed every frame, with or without a status
            // change.
            isVolumeInfo.text = "ボリューム：" + JuliusManager.Instance.GetVolume().ToString();
            isDebugText.text = "パラメータ：" + JuliusManager.Instance.isDebug.ToString();
            // The error label is written only when isError is not null, so the last message stays
            // on screen after the error is cleared.
            if (JuliusManager.Instance.isError != null)
            {
                isErrorInfo.text = JuliusManager.Instance.isError;
            }
        }

        /// <summary>
        /// Writes the five event times, then four rows per candidate from pass 1 and pass 2. For
        /// example, two pass-1 candidates and one pass-2 candidate give 5 + 1 + 8 + 4 = 18 rows.
        /// </summary>
        private void SetOutout()
        {
            JuliusResult isWork = JuliusManager.Instance.GetResult();

            SetText("出力結果");
            SetText("聞き取り準備完了　　: "+isWork.GetEventTime(JuliusResult.EventTime.SpeechReady));
            SetText("入力音声処理が開始　: " + isWork.GetEventTime(JuliusResult.EventTime.SpeechStart));
            SetText("入力音声処理が終了　: " + isWork.GetEventTime(JuliusResult.EventTime.SpeechStop));
            SetText("音声認識開始　　　　: " + isWork.GetEventTime(JuliusResult.EventTime.RecStart));
            SetText("音声認識終了　　　　: " + isWork.GetEventTime(JuliusResult.EventTime.RecEnd));

            var isPasss1 = isWork.isPass1;
            // The pass lists are read in index order, so rows appear with the candidate index from
            // 0 upward.
            for (int isNo=0; isNo<isPasss1.Count; isNo++)
            {
                SetText("Pass1 - " + isNo );
                SetText("Pass1 - " + isNo + " 文字列　： " + isPasss1[isNo].GetStrResult());
                SetText("Pass1 - " + isNo + " 音素列　： " + isPasss1[isNo].GetPhonomeResult());
                SetText("Pass1 - " + isNo + " スコア　： " + isPasss1[isNo].GetConfidenceResult());
            }
            var isPasss2 = isWork.isPass2;
            for (int isNo = 0; isNo < isPasss2.Count; isNo++)
            {
                SetText("Pass2 - " + isNo);
                SetText("Pass2 - " + isNo + " 文字列　： " + isPasss2[isNo].GetStrResult());
                SetText("Pass2 - " + isNo + " 音素列　： " + isPasss2[isNo].GetPhonomeResult());
                SetText("Pass2 - " + isNo + " スコア　： " + isPasss2[isNo].GetConfidenceResult());
            }
        }

        /// <summary>
        /// Adds a row to the main scroll view through SetInputTitle and records it in isOutTexts so
        /// DelTextAll can remove it.
        /// </summary>
        private void SetText(string addText)
        {
            var isTest = SetInputTitle(isScrollrect.content, addText);
            isOutTexts.Add(isTest);
        }

        /// <summary>
        /// Destroys every result row and empties isOutTexts. The next SetOutout then starts from a
        /// clean list.
        /// </summary>
        private void DelTextAll()
        {
            for (int isNo = 0; isNo < isOutTexts.Count; isNo++)
            {
                var isData = isOutTexts[isNo];
                GameObject.Destroy(isData.gameObject);
            }

            isOutTexts.Clear();
        }
    }
}
