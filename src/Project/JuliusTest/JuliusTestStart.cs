/*
 * In debug builds only, this builds a scrolling test screen for the JuliusManager speech
 * recogniser. The screen holds option help text, editable option and scale fields, dictionary
 * controls, sequence buttons and live status lines. The Add, Delete, Enable and Disable dropdowns
 * all take their options from the isDictAlls name list. One button rebuilds that list by probing
 * for numbered dictionary files of a scenario. Added and enabled dictionaries are tracked twice:
 * as name lists, and as label rows in two small scroll views. Each button keeps both copies in
 * step with the calls it makes on JuliusManager. Update polls the recogniser every frame, and when
 * the status enters End it replaces the result rows in the main scroll view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Project.Common;
using System.Collections.Generic;

namespace Project.JuliusTest
{
    public class JuliusTestStart : MonoBehaviour
    {
        public Canvas               isCanvas;
        /// <summary>
        /// SetDebug adds each parameter key here once. Dictionary.Add throws on a repeated key, so
        /// SetDebug can run only once per instance. The button handlers read field text through
        /// these keys.
        /// </summary>
        Dictionary<JuliusParameter, InputField> isJuliusParameters = new Dictionary<JuliusParameter, InputField>();
        /// <summary>
        /// SetDropDown fills this dictionary. The button handlers read the selected option from the
        /// dropdown stored under their role.
        /// </summary>
        Dictionary<JuliusDropDown, Dropdown> isJuliusDicts = new Dictionary<JuliusDropDown, Dropdown>();
        /// <summary>
        /// isDictAdds and isDictEnables record the names that have already been added or enabled.
        /// Add and Enable use them to skip duplicates, and Delete and Disable use them to act only
        /// on names that are present. isDictAlls supplies every dropdown's options.
        /// </summary>
        List<string> isDictAdds = new List<string>();
        List<string> isDictEnables = new List<string>();
        List<string> isDictAlls = new List<string>();
        ScrollRect scrollRectAdds;
        /// <summary>
        /// There is one label row per name in isDictAdds. DelDictText finds a row by the text of
        /// its title child.
        /// </summary>
        List<RectTransform> isAddTexts = new List<RectTransform>();
        ScrollRect scrollRectEnables;
        /// <summary>
        /// There is one label row per name in isDictEnables, shown in scrollRectEnables. Rows are
        /// matched by the text of their title child, in the same way as the added rows.
        /// </summary>
        List<RectTransform> isEnableTexts = new List<RectTransform>();

        /// <summary>
        /// julis情報表示
        /// </summary>
        public Text isJuliusInfo;
        /// <summary>
        /// Holds the last status Update acted on. A change from this value refreshes the status
        /// label, and entering End also rewrites the result rows.
        /// </summary>
        private JuliusManager.Status    isJuliusStatus;
        /// <summary>
        /// SetText adds result rows to the main scroll view and records them here. DelTextAll can
        /// then destroy them before the next result is written.
        /// </summary>
        List<RectTransform> isOutTexts = new List<RectTransform>();

        /// <summary>
        /// エラー表示
        /// </summary>
        public Text isErrorInfo;
        public Text isVolumeInfo;
        public Text isDebugText;
        private ScrollRect              isScrollrect;

        /// <summary>
        /// パラメータ（監視）
        /// </summary>
        enum JuliusDropDown
        {
            Add,
            Enable,
            Disable,
            Delete,
        }
        enum JuliusParameter
        {
            option,
            lvScale,
            Scenario,
        }
        //--------------------------------------------------
        void Start()
        {
            if(PlayData.Instance.isDebugBuild == true)
            {
                SetDebug();
            }
        }
        //--------------------------------------------------
        void SetDebug()
        {
            // These names are seeded so the dropdowns have options before any scenario is read.
            // The read button replaces the whole list.
            isDictAlls.Add( "HamburgerShop01_Dict1" );
            isDictAlls.Add( "HamburgerShop01_Dict2" );
            isDictAlls.Add( "HamburgerShop01_Dict3" );
            isDictAlls.Add( "HamburgerShop01_Dict4" );

            var   canvasTransform = isCanvas.GetComponent<RectTransform>();
            InterfaceUI.CreateImage( canvasTransform, "debugBg", "Textures/000_Common/img_color" ).color = Color.clear;
            InterfaceRectTransform.SetType( canvasTransform, InterfaceRectTransformType.Free, new Vector2( 0, -50 ), new Vector2( 0, -100 ) );

            var   scaler = isCanvas.gameObject.GetComponent<CanvasScaler>();
            var   scrollArea = InterfaceUI.CreateUI( canvasTransform, "gameObject" );
            // The scroll area takes the scaler's reference resolution as its size, so the list
            // fills the screen size the canvas is designed for.
            InterfaceRectTransform.SetType( scrollArea, InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), scaler.referenceResolution );
            ScrollRect  rect = InterfaceUI.CreateScrollView( scrollArea, "scrollrect", true );
            isScrollrect = rect;
            // The content has a VerticalLayoutGroup, so every row added below stacks in the order
            // it is created. The order of calls in this method is therefore the order on screen.
            var   layout        = rect.content.gameObject.GetComponent<VerticalLayoutGroup>();
            layout.padding      = new RectOffset( 10, 10, 10, 10 );
            layout.spacing      = 10; 
            var   labelS  = InterfaceUI.CreateUI( rect.content, "Text" );
            var   layoutS = labelS.gameObject.AddComponent<LayoutElement>();
            layoutS.preferredWidth = 480;
            layoutS.preferredHeight = 40 ;
            Text  titleS           = InterfaceUI.CreateText( labelS, "title", "パラメータ説明" );
            titleS.color           = Color.white;
            titleS.resizeTextForBestFit = true;
            // Rows with empty text act as spacers of the standard 40 height.
            SetInputTitle( rect.content, "" );
            SetButton( "メニューに戻る", rect.content, () => SceneChanger.LoadScene( SceneChanger.Scene.Debug, SceneChanger.TransType.Base ) );
            SetInputTitle( rect.content, "" );
            // This value is passed to GetParameter and chooses which parameter string seeds the
            // option field.
            bool    isCTC   = true;
            // These rows are fixed help text, including the -lv range of 0 to 32767 and the
            // millisecond thresholds and margins. They are not linked to any field.
            SetInputTitle( rect.content, "● -lv" );
            SetInputTitle( rect.content, "    振幅レベルの閾値（０ー３２７６７）" );
            SetInputTitle( rect.content, "● -rejectShort" );
            SetInputTitle( rect.content, "    検出された区間長がmsec以下の入力を棄却する" );
            SetInputTitle( rect.content, "● -rejectLong" );
            SetInputTitle( rect.content, "    検出された区間長がmsec以上の入力を棄却する" );
            SetInputTitle( rect.content, "● -headMargin" );
            SetInputTitle( rect.content, "    音声区間開始のマージン　単位はミリ秒" );
            SetInputTitle( rect.content, "● -tailMargin" );
            SetInputTitle( rect.content, "    音声区間終了部のマージン　単位はミリ秒" );
            
            // The option field starts with the recognizer's current parameter string, so testers
            // edit the live values rather than typing them from scratch.
            // The parameters are in the speech engine's bundle, which only Initialize loads (and unloads).
            DataManager.Instance.LoadJuliusAssetBundle();
            SetInputTextChear( JuliusParameter.option, rect.content, JuliusManager.Instance.GetParameter( isCTC ) );
            SetInputTitle( rect.content, "● -lvscale" );
            SetInputTitle( rect.content, "    音声入力の振幅の事後スケーリング" );
            // The scale starts as the text "1". The apply button parses this text with
            // float.Parse, which throws on empty or non-numeric text. In that case SetDebugOptions
            // has already run, but isDebug is not set.
            SetInputText(  JuliusParameter.lvScale, rect.content, "1" );
            SetButton( "パラメータを上記デバックを有効にする　", rect.content, () =>{
                                                             // The option text is passed exactly as typed. The
                                                             // parsed scale follows, and then the debug flag is
                                                             // set; Update shows that flag on the parameter line.
                                                             JuliusManager.Instance.SetDebugOptions(isJuliusParameters[JuliusParameter.option].text);
                                                             JuliusManager.Instance.SetInputScale( float.Parse(isJuliusParameters[JuliusParameter.lvScale].text) );
                                                             JuliusManager.Instance.isDebug = true;
                                                             } );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "追加する辞書を生成するシナリオ名");
            // The default scenario name matches the seeded dictionary names, so the seeded list
            // and a read of this scenario give the same prefix.
            SetInputTextChear(  JuliusParameter.Scenario, rect.content, "HamburgerShop01" );
            SetButton( "シナリオから辞書ファイルを読み出す", rect.content, () =>{
                // The list is cleared first, so a scenario with no _Dict1 file leaves every
                // dropdown without options.
                isDictAlls.Clear();
                // Probes the files <scenario>_Dict1, _Dict2 and so on, and stops at the first
                // missing index. A gap ends the list: if Dict1, Dict2 and Dict4 exist, only the
                // first two are listed. The scenario text is read again on each pass.
                for(int i = 1;;++i)
                {
                    if(!JuliusManager.Instance.ExistsDictionaryFile( isJuliusParameters[JuliusParameter.Scenario].text, isJuliusParameters[JuliusParameter.Scenario].text +"_Dict"+ i.ToString(), DataManager.ScenarioType.Quest ))
                    {
                        break;
                    }
                    isDictAlls.Add( isJuliusParameters[JuliusParameter.Scenario].text +"_Dict"+ i.ToString() );
                }

                // All four dropdowns are refilled from the same list in the same order.
                // ClearOptions runs before AddOptions so the previous names do not remain.
                isJuliusDicts[JuliusDropDown.Add].ClearOptions();
                isJuliusDicts[JuliusDropDown.Add].AddOptions( isDictAlls );
                isJuliusDicts[JuliusDropDown.Delete].ClearOptions();
                isJuliusDicts[JuliusDropDown.Delete].AddOptions( isDictAlls );
                isJuliusDicts[JuliusDropDown.Disable].ClearOptions();
                isJuliusDicts[JuliusDropDown.Disable].AddOptions( isDictAlls );
                isJuliusDicts[JuliusDropDown.Enable].ClearOptions();
                isJuliusDicts[JuliusDropDown.Enable].AddOptions( isDictAlls );
                                                             } );
            SetInputTitle( rect.content, "追加する辞書" );  
            SetDropDown( JuliusDropDown.Add, rect.content );   
            SetButton( "追加", rect.content, () =>{
                                                            // value is the index of the selected option. The
                                                            // name is read back from that dropdown's own
                                                            // options.
                                                            int     dropNum      = isJuliusDicts[JuliusDropDown.Add].value;
                                                            string  dropText     = isJuliusDicts[JuliusDropDown.Add].options[dropNum].text;
                                                            // A name already in isDictAdds is ignored. Each
                                                            // dictionary therefore reaches SetDictionary at most
                                                            // once, until it is deleted or Initialize clears the
                                                            // lists.
                                                            if(isDictAdds.Contains( dropText ) == false)
                                                            {
                                                                isDictAdds.Add( dropText ); 
                                                                SetDictText( scrollRectAdds, dropText, isAddTexts );        
                                                                // The dictionary is loaded under the text currently
                                                                // in the scenario field.
                                                                JuliusManager.Instance.SetDictionary(isJuliusParameters[JuliusParameter.Scenario].text, dropText, DataManager.ScenarioType.Quest );
                                                            }
                                                            } );

          
            SetInputTitle( rect.content, "削除する辞書" );  
            SetDropDown( JuliusDropDown.Delete, rect.content );    
            SetButton( "削除", rect.content, () =>{
                                                            int     dropNum      = isJuliusDicts[JuliusDropDown.Delete].value;
                                                            string  dropText     = isJuliusDicts[JuliusDropDown.Delete].options[dropNum].text;
                                                            // The name is disabled first if it is enabled, and
                                                            // removed second if it is added. Each step runs only
                                                            // when the matching list holds the name, so a name
                                                            // in neither list changes nothing.
                                                            if(isDictEnables.Contains( dropText ))
                                                            {
                                                                isDictEnables.Remove( dropText ); 
                                                                DelDictText( scrollRectEnables, dropText, isEnableTexts );   
                                                                JuliusManager.Instance.DisableDictionary( dropText );
                                                            }  
                                                            if(isDictAdds.Contains( dropText ))
                                                            {
                                                                isDictAdds.Remove( dropText ); 
                                                                DelDictText( scrollRectAdds, dropText, isAddTexts );   
                                                                // DelDictionary receives the scenario field's text
                                                                // as it is now, not the text that was used when the
                                                                // name was added.
                                                                JuliusManager.Instance.DelDictionary( isJuliusParameters[JuliusParameter.Scenario].text, dropText );   
                                                            }                                                        
                                                            } );    
            SetInputTitle( rect.content, "追加した辞書一覧" ); 
            // This panel has a fixed height of 120 and holds a nested scroll view. Added names
            // scroll inside it instead of lengthening the main list.
            var   labelPanelAdds  = InterfaceUI.CreateUI( rect.content, "gameObject" );
            var   layoutPanelAdds = labelPanelAdds.gameObject.AddComponent<LayoutElement>();
            layoutPanelAdds.preferredWidth  = 500;
            layoutPanelAdds.preferredHeight = 120 ;  
            scrollRectAdds = InterfaceUI.CreateScrollView( labelPanelAdds, "scrollrect", true );
            var   layoutAdds        = scrollRectAdds.content.gameObject.GetComponent<VerticalLayoutGroup>();
            layoutAdds.padding      = new RectOffset( 10, 10, 10, 10 );
            layoutAdds.spacing      = 10; 

            SetInputTitle( rect.content, "有効にする辞書" );  
            SetDropDown( JuliusDropDown.Enable, rect.content );     
            SetButton( "有効", rect.content, () =>{
                                                            int     dropNum      = isJuliusDicts[JuliusDropDown.Enable].value;
                                                            string  dropText     = isJuliusDicts[JuliusDropDown.Enable].options[dropNum].text;
                                                            // Enable checks only isDictEnables and not
                                                            // isDictAdds. A name can therefore be enabled
                                                            // without having been added on this screen.
                                                            if(isDictEnables.Contains( dropText ) == false)
                                                            {
                                                                isDictEnables.Add( dropText ); 
                                                                SetDictText( scrollRectEnables, dropText, isEnableTexts );        
                                                                JuliusManager.Instance.EnableDictionary( dropText );
                                                            }
                                                            } );
            SetInputTitle( rect.content, "無効にする辞書" );  
            SetDropDown( JuliusDropDown.Disable, rect.content );    
            SetButton( "無効", rect.content, () =>{
                                                            int     dropNum      = isJuliusDicts[JuliusDropDown.Disable].value;
                                                            string  dropText     = isJuliusDicts[JuliusDropDown.Disable].options[dropNum].text;
                                                            // Disable acts only on enabled names. The name stays
                                                            // in isDictAdds, and its added row remains.
                                                            if(isDictEnables.Contains( dropText ))
                                                            {
                                                                isDictEnables.Remove( dropText ); 
                                                                DelDictText( scrollRectEnables, dropText, isEnableTexts );   
                                                                JuliusManager.Instance.DisableDictionary( dropText );
                                                            }                                                          
                                                            } );     
            SetInputTitle( rect.content, "有効な辞書一覧" ); 
            var   labelPanel  = InterfaceUI.CreateUI( rect.content, "gameObject" );
            var   layoutPanel = labelPanel.gameObject.AddComponent<LayoutElement>();
            layoutPanel.preferredWidth  = 480;
            layoutPanel.preferredHeight = 120 ;  
            scrollRectEnables = InterfaceUI.CreateScrollView( labelPanel, "scrollrect", true );
            var   layoutPanelEnales        = scrollRectEnables.content.gameObject.GetComponent<VerticalLayoutGroup>();
            layoutPanelEnales.padding      = new RectOffset( 10, 10, 10, 10 );
            layoutPanelEnales.spacing      = 10; 
            SetInputTitle( rect.content, "以下、Juliusのシーケンスコントローラ" );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "JuliusManagerを初期化する( init )" ); 
            SetButton( "Julius 初期化", rect.content, () =>{
                                                             // After the manager is reset, both name lists and
                                                             // both row lists are emptied to match. The rows are
                                                             // destroyed, so none of the old names stay on
                                                             // screen.
                                                             JuliusManager.Instance.Initialize();
                                                             isDictEnables.Clear();
                                                             isDictAdds.Clear();
                                                            DelDictTextAll( isEnableTexts );
                                                            DelDictTextAll( isAddTexts );
                                                             } );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "認識開始　Juliusに開始指令を送る ( Start )" ); 
            SetButton( "認識開始", rect.content, () => JuliusManager.Instance.StartJulius(false) );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "認識停止　Juliusに停止指令を送る ( Stop ) " ); 
            SetButton( "認識停止", rect.content, () => JuliusManager.Instance.Stop(false) );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "Julius終了　JuliusManager が終わったら最初の状態に戻る ( Exit ) " ); 
            SetButton( "Julis終了状態から初期化へ", rect.content, () => JuliusManager.Instance.Exit() );
            SetInputTitle( rect.content, "" );
            SetInputTitle( rect.content, "Julius完全停止 ( Clear ) " ); 
            SetButton( "Julis完全停止", rect.content, () => JuliusManager.Instance.Exit() );

            // SetInputTitle returns the row, so each Text is reached through its "title" child.
            // Update replaces these captions: the status only on a change, volume and parameter
            // every frame, and the error only while one is set.
            RectTransform playerInfo                    = SetInputTitle( rect.content, "Juliusの状態：" );
            Transform titleT                            = playerInfo.transform.Find( "title" );
            isJuliusInfo                                = titleT.gameObject.GetComponent<Text>();   

            RectTransform errorInfo                     = SetInputTitle( rect.content, "エラー：" );
            Transform titleE                            = errorInfo.transform.Find( "title" );
            isErrorInfo                                 = titleE.gameObject.GetComponent<Text>();

            RectTransform isVolume                      = SetInputTitle( rect.content, "ボリューム" );
            Transform titleV                            = isVolume.transform.Find( "title" );
            isVolumeInfo                                = titleV.gameObject.GetComponent<Text>();

            RectTransform isDebugTr                      = SetInputTitle( rect.content, "パラメータ：" );
            Transform titleD                            = isDebugTr.transform.Find( "title" );
            isDebugText                                 = titleD.gameObject.GetComponent<Text>();
        }
 
        //--------------------------------------------------
        RectTransform SetInputTitle( RectTransform inCanvas, string inText )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "text" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 480;
            layout.preferredHeight = 40 ;
            Text  title           = InterfaceUI.CreateText( label, "title", inText );
            title.color           = Color.white;
            title.resizeTextForBestFit = true;
            InterfaceRectTransform.SetType( title.rectTransform, InterfaceRectTransformType.Free, new Vector2( 0, 0 ), new Vector2( -80, 0 ) );

            return label;
    } 

        //--------------------------------------------------
        void SetInputText( JuliusParameter inParameter, RectTransform inCanvas, string isStart )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "label" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 480;
            layout.preferredHeight = 40 ;
            var emailInput       = GameObject.Instantiate( Resources.Load<InputField>( "Prefabs/000_Common/UI/InputField" ) );
            // With worldPositionStays set to true the instance keeps its world placement. SetType
            // then re-anchors it, centred at 270x40.
            emailInput.transform.SetParent( label, true );
            InterfaceRectTransform.SetType( emailInput.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), new Vector2( 270, 40) );
            emailInput.text      = isStart;
            isJuliusParameters.Add( inParameter, emailInput );
      }
        //--------------------------------------------------
        void SetInputTextChear( JuliusParameter inParameter, RectTransform inCanvas, string isStart )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "label" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 540;
            layout.preferredHeight = 40 ;
            var emailInput       = GameObject.Instantiate( Resources.Load<InputField>( "Prefabs/000_Common/UI/InputFieldChear" ) );
            emailInput.transform.SetParent( label, true );
            InterfaceRectTransform.SetType( emailInput.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), new Vector2( 270, 40) );
            emailInput.text      = isStart;
            isJuliusParameters.Add( inParameter, emailInput );
      }

         //--------------------------------------------------
        void SetButton( string inTitle, RectTransform inCanvas, UnityEngine.Events.UnityAction inAction )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "Button" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 480;
            layout.preferredHeight = 40 ;

            var   item       = InterfaceButton.Make( "Button", InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), new Vector2( 300, 40), inTitle );
            item.SetParent( label, false );
            item.gameObject.GetComponent<Button>().onClick.AddListener( inAction );
        }

        //--------------------------------------------------
        void SetDropDown( JuliusDropDown inParameter, RectTransform inCanvas )
        {
            var   label  = InterfaceUI.CreateUI( inCanvas, "Drop" );
            var   layout = label.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = 480;
            layout.preferredHeight = 40 ;
            var emailInput       = GameObject.Instantiate( Resources.Load<Dropdown>( "Prefabs/000_Common/UI/Dropdown" ) );
            emailInput.transform.SetParent( label, true );
            InterfaceRectTransform.SetType( emailInput.gameObject.GetComponent<RectTransform>(), InterfaceRectTransformType.MiddleCenter, new Vector2( 0, 0 ), new Vector2( 270, 40) );
             // The prefab's own options are removed, and the current isDictAlls is added. Every
             // dropdown starts with the same names in the same order.
             emailInput.ClearOptions();
             emailInput.AddOptions(isDictAlls);
             isJuliusDicts.Add( inParameter, emailInput );
      }
        //--------------------------------------------------
        void  ReleseText( Text inText )
        {
            Destroy( inText.gameObject );
        }
        //--------------------------------------------------
        void  SetDictText( ScrollRect inScrollRect, string addText, List<RectTransform> inLists )
        {
            // Adds a row to the given scroll view and records it in the matching list, so
            // DelDictText can find it later by its title text.
            RectTransform label = SetInputTitle( inScrollRect.content, addText );
            inLists.Add( label );
        }
        //--------------------------------------------------
        void  DelDictText( ScrollRect inScrollRect, string addText, List<RectTransform> inLists )
        {
            RectTransform  rectTransform = null;
            // Searches for the first row whose title text equals the name exactly; the comparison
            // is ordinal and case-sensitive. Only one row is removed per call. The guards in Add
            // and Enable keep names unique within each list.
            for(int i = 0; i < inLists.Count; ++i)
            {
                var   labelA                            = inLists[i];
                Transform titleT                        = labelA.transform.Find( "title" );
                Text  titleA                            = titleT.gameObject.GetComponent<Text>();
                if(titleA.text.Equals( addText ) == true)
                {
                    rectTransform = labelA;
                    break;
                }
            }
            if(rectTransform != null)
            {
                inLists             .Remove( rectTransform );
            }
            Destroy( rectTransform.gameObject );
        }
        //--------------------------------------------------------------------------------
        private void DelDictTextAll( List<RectTransform> inLists )
        {
            // The list is not changed during the loop, and Unity defers Destroy to the end of the
            // frame. The list is cleared afterwards, so it holds no destroyed rows.
            for( int n = 0; n < inLists.Count; n++ )
            {
                Destroy(inLists[n].gameObject);
            }
            inLists.Clear();
        }

        void Update()
        {
            // Polls GetStatus every frame, but rebuilds the text only when the status changes.
            // While End persists over many frames, the results are output only once.
            if(isJuliusStatus != JuliusManager.GetStatus())
            {
                isJuliusStatus = JuliusManager.GetStatus();
                string  outputStatus = "";
                switch(isJuliusStatus)
                {
                case JuliusManager.Status.Non:
                    outputStatus = ( "Non : 停止状態" );
                    break;
                case JuliusManager.Status.Initialize:
                    outputStatus = ( "Initialize : Julius初期化状態" );
                    break;
                case JuliusManager.Status.Start:
                    outputStatus = ( "Start : Julius実行中" );
                    break;
                case JuliusManager.Status.End:
                    outputStatus = ( "End : Julius 停止" );
                    // The previous result rows are removed before the new ones are written, so the
                    // main list shows only the latest run.
                    DelTextAll();
                    SetOutout();
                    break;
                case JuliusManager.Status.ToEnd:
                    outputStatus = ( "ToEnd : 停止待ち" );
                    break;
                default:
                    outputStatus = ( "" );
                    break;
                }
                isJuliusInfo.text = "Juliusの状態："+ outputStatus;
            }
            // The volume and debug-flag lines are written every frame, whatever the status.
            isVolumeInfo.text = "ボリューム："+ JuliusManager.Instance.GetVolume().ToString();
            isDebugText.text = "パラメータ："+ JuliusManager.Instance.isDebug.ToString();
            // The error text changes only when isError is not null. A null error leaves the last
            // message on screen.
            if(JuliusManager.Instance.isError != null)
            {
                isErrorInfo.text = JuliusManager.Instance.isError;
            }                                                     
        }
        void SetOutout()
        {
            // Writes a header, the five event times, and then four rows for each pass-1 entry and
            // each pass-2 entry. For example, two pass-1 entries and one pass-2 entry give 1 + 5 +
            // 8 + 4 = 18 rows.
            JuliusResult    isResult = JuliusManager.Instance.GetResult();
            SetText("出力結果");
            SetText("聞き取り準備完了　　: "+ isResult.GetEventTime(JuliusResult.EventTime.SpeechReady) .ToString());
            SetText( "入力音声処理が開始　: "+ isResult.GetEventTime(JuliusResult.EventTime.SpeechStart) .ToString());
            SetText( "入力音声処理が終了　: "+ isResult.GetEventTime(JuliusResult.EventTime.SpeechStop) .ToString());
            SetText( "音声認識開始　　　　: "+ isResult.GetEventTime(JuliusResult.EventTime.RecStart) .ToString());
            SetText( "音声認識終了　　　　: "+ isResult.GetEventTime(JuliusResult.EventTime.RecEnd) .ToString());  
            List<JuliusResult.PassData>  pass1Result = isResult.isPass1;
            for(int n = 0; n < pass1Result.Count; n++)
            {
                SetText("Pass1 - "+ n.ToString());
                SetText("Pass1 - "+ n.ToString() +" 文字列　： "   + pass1Result[n].GetStrResult());
                SetText("Pass1 - "+ n.ToString() +" 音素列　： "   + pass1Result[n].GetPhonomeResult());
                SetText("Pass1 - "+ n.ToString() +" スコア　： "   + pass1Result[n].GetConfidenceResult());
            }
            List<JuliusResult.PassData>  pass2Result = isResult.isPass2;
            for(int n = 0; n < pass2Result.Count; n++)
            {
                SetText("Pass2 - "+ n.ToString());
                SetText("Pass2 - "+ n.ToString() +" 文字列　： "   + pass2Result[n].GetStrResult());
                SetText("Pass2 - "+ n.ToString() +" 音素列　： "   + pass2Result[n].GetPhonomeResult());
                SetText("Pass2 - "+ n.ToString() +" スコア　： "   + pass2Result[n].GetConfidenceResult());
            }
        }

        void SetText( string addText )
        {
            // Rows go into the main scroll view's content, below all the controls that SetDebug
            // built.
            RectTransform label = SetInputTitle( isScrollrect.content, addText );
            isOutTexts.Add( label );
        }
        void DelTextAll()
        {
            for( int n = 0; n < isOutTexts.Count; n++ )
            {
                Destroy(isOutTexts[n].gameObject);
            }
            isOutTexts.Clear();
        }
    }
}
