/*
 * Builds a scrollable debug menu at startup that reads and edits settings held on the shared
 * PlayData singleton. Start calls SetDebug once, and SetDebug stacks text rows, buttons, an input
 * field and a dropdown into one vertical scroll view through the AddText, AddSeparator, AddButton
 * and AddDropButton helpers. Nearly every button's click handler writes PlayData fields directly
 * and then refreshes the connection-URL text or the login-ID field, which are kept in fields for
 * that purpose. The purchase-dialog test pairs the dropdown's labels with a serialized prefab list
 * by index. Most changes take effect only after the reboot button reloads the boot scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.DebugScene
{
	/// <summary>
	/// デバック画面スタートシーン(ボタン表示）
	/// </summary>
	public class DebugMenuTitleStart : MonoBehaviour
	{
		/// <summary>
		/// Dialog prefabs matched by index to m_messageLists, so entry i is spawned when label i is
		/// chosen; every label the dropdown can show needs a prefab at the same index, ten in all.
		/// </summary>
		[SerializeField]
		List<GameObject> m_objPurchaseSupportDialogs = new List<GameObject>();

		/// <summary>
		/// Dropdown labels for the forced dialog test; indices 0 to 7 set isIAP to true and indices
		/// 8 and 9 set it to false before the matching prefab is spawned.
		/// </summary>
		List<string>	m_messageLists = new List<string>() {
			"契約中(Android)", "契約中・期間未取得(Android)",
			"契約中(iOS)", "契約中・期間未取得(iOS)",
			"解約直前",
			"団体モード時",
			"アカウントエラー(Android)", "アカウントエラー(iOS)",
			"未契約状態(Android)", "未契約状態(iOS)",
		};

		/// <summary>
		/// Preferred width and height for every button and dropdown row; the height also sizes each
		/// dropdown item and its list template.
		/// </summary>
		protected int BUTTON_COMMON_WIDTH = 700;
		protected int BUTTON_COMMON_HEIGHT = 60;

		/// <summary>
		/// Preferred size for text rows and the login-ID input field.
		/// </summary>
		protected int TEXT_COMMON_WIDTH = 700;
		protected int TEXT_COMMON_HEIGHT = 40;

		//テキスト参照
		[HeaderAttribute("Path")]
		public Canvas isCanvas;                 // 複製元UIテンプレート

		/// <summary>
		/// Assigned during SetDebug and rewritten by click handlers; handlers only run after
		/// SetDebug has returned, so they never see these fields unset.
		/// </summary>
		private Text isTextConnectionType;      // 現在の接続先表示
		private InputField isInputField;        // テスト用ログインID表示
		private Text isAndroidAudioBufferSize;		// Androidのオーディオバッファサイズ

		/// <summary>
		/// Indexed by Convert.ToInt32 of a bool, so false shows "OFF" and true shows "ON".
		/// </summary>
		static readonly string[] strSwitch= new string[]{ "OFF", "ON" };

		/// <summary>
		/// 開始
		/// </summary>
		void Start()
		{
			// The whole menu is built once here; nothing rebuilds it later, so labels that are not
			// refreshed by a handler keep the value read at this time.
			SetDebug();
		}

		/// <summary>
		/// 情報表示追加
		/// </summary>
		/// <param name="scrollRect"></param>
		/// <param name="textString"></param>
		/// <param name="isBestFit"></param>
		void AddText( ScrollRect scrollRect, string textString, bool isBestFit=true )
		{
			//テキスト名作成
			Text textComponent = InterfaceUI.CreateText( scrollRect.content, "text", textString);
			// White text with best fit on, so long lines shrink to fit the fixed 700 by 40 row
			// instead of spilling over.
			textComponent.color = Color.white;
			textComponent.resizeTextForBestFit = isBestFit;
			// The LayoutElement gives the scroll content's VerticalLayoutGroup a preferred size
			// for this row.
			LayoutElement layoutElement = textComponent.gameObject.AddComponent<LayoutElement>();
			layoutElement.preferredWidth  = TEXT_COMMON_WIDTH;
			layoutElement.preferredHeight = TEXT_COMMON_HEIGHT;
		}

		/// <summary>
		/// 区切り線追加
		/// </summary>
		/// <param name="scrollRect"></param>
		void AddSeparator( ScrollRect scrollRect )
		{
			// A separator is just a row of dashes added as an ordinary best-fit text row.
			AddText( scrollRect, "------------------------------------------", true);
		}

		/// <summary>
		/// ボタン追加
		/// </summary>
		RectTransform AddButton( ScrollRect scrollRect, string name,  string buttonString = null )
		{
			// The button is created with an empty label; its size also goes into a LayoutElement
			// below so the layout group keeps it.
			RectTransform button = InterfaceButton.Make( name, InterfaceRectTransformType.MiddleCenter, new Vector2( 0.0f, 0.0f ), new Vector2(BUTTON_COMMON_WIDTH, BUTTON_COMMON_HEIGHT), "");
			button.SetParent( scrollRect.content, false );
			// With a null buttonString the label stays empty; otherwise the child named "Text"
			// gets the string.
			if (buttonString != null) {
				button.gameObject.transform.Find( "Text" ).GetComponent<Text>().text = buttonString;
			}
			//レイアウト設定
			LayoutElement layoutElement = button.gameObject.AddComponent<LayoutElement>();
			layoutElement.preferredWidth  = BUTTON_COMMON_WIDTH;
			layoutElement.preferredHeight = BUTTON_COMMON_HEIGHT;
			return button;
		}

		/// <summary>
		/// 列挙登録ドロップ式ダウンボタン追加
		/// </summary>
		/// <param name="scrollRect"></param>
		/// <param name="name"></param>
		/// <param name="optionList"></param>
		/// <returns></returns>
		RectTransform AddDropButton(ScrollRect scrollRect, string name, List<string> optionList)
		{
			// Each call instantiates a new dropdown from a prefab loaded out of Resources and
			// parents it to the scroll content.
			GameObject teamplateObj = Instantiate(Resources.Load("Prefabs/000_Common/UI/Dropdown")) as GameObject;
			teamplateObj.transform.SetParent(scrollRect.content, false);
			Dropdown dropButtonComponent = teamplateObj.gameObject.GetComponent<Dropdown>();
			// The list template is sized for all options plus one row, e.g. 10 labels give 60 × 11
			// = 660 units of height.
			dropButtonComponent.template.sizeDelta = new Vector2(0, BUTTON_COMMON_HEIGHT * (optionList.Count + 1));
			dropButtonComponent.template.transform.Find( "Viewport/Content/Item" ).GetComponent<RectTransform>().sizeDelta = new Vector2(0, BUTTON_COMMON_HEIGHT);
			Debug.Log("1" + teamplateObj.name);
			Debug.Log("2" + dropButtonComponent.name);
			// Existing prefab options are cleared first, so the dropdown holds exactly optionList;
			// RefreshShownValue then updates the caption to the selected entry.
			dropButtonComponent.ClearOptions();
			dropButtonComponent.AddOptions(optionList);
			dropButtonComponent.RefreshShownValue();
			//レイアウト設定
			LayoutElement layoutElement = teamplateObj.gameObject.AddComponent<LayoutElement>();
			layoutElement.preferredWidth = BUTTON_COMMON_WIDTH;
			layoutElement.preferredHeight = BUTTON_COMMON_HEIGHT;
			// The RectTransform is returned so callers can fetch the Dropdown component from it.
			return teamplateObj.GetComponent<RectTransform>();
		}


		/// <summary>
		/// デバッグ設定の画面表示
		/// </summary>
		private void SetDebug()
		{
			// ベースオブジェクト
			RectTransform parentRect = isCanvas.GetComponent<RectTransform>();

			// 背景を透明にする
			InterfaceUI.CreateImage( parentRect, "debugBg", "Textures/000_Common/img_color").color = Color.clear;
			// Makes the canvas rect free-stretched with the given offsets, using the button height
			// as part of its margin.
			InterfaceRectTransform.SetType( parentRect, InterfaceRectTransformType.Free, new Vector2( 0.0f, -50.0f ), new Vector2(0.0f, -BUTTON_COMMON_HEIGHT));

			CanvasScaler canvasScaler	= isCanvas.gameObject.GetComponent<CanvasScaler>();
			// Container sized to the CanvasScaler's reference resolution, so the scroll view
			// matches the design resolution rather than the screen.
			RectTransform parent = InterfaceUI.CreateUI( parentRect, "gameObject" );
			InterfaceRectTransform.SetType( parent, InterfaceRectTransformType.MiddleCenter, new Vector2( 0.0f, 0.0f ), canvasScaler.referenceResolution);
			ScrollRect scrollRect = InterfaceUI.CreateScrollView(parent, "scrollrect");
			VerticalLayoutGroup verticalLayoutGroup = scrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
			// Padding and spacing apply to every row added below, in the order they are added.
			verticalLayoutGroup.padding = new RectOffset(10, 50, 50, 50);
			verticalLayoutGroup.spacing = 30;

			//--------------------
			// 一度戻ってください
			//--------------------
			// テスト用再起動ボタン
			{
				// Reloads the Boot scene; the note under it says the settings below only take
				// effect after this reload.
				RectTransform reboot = AddButton(scrollRect, "reboot", "再起動" );
				reboot.gameObject.GetComponent<Button>().onClick.AddListener( () => { SceneChanger.LoadScene( SceneChanger.Scene.Boot, SceneChanger.TransType.Base ); } );
				AddText( scrollRect, "＜注意＞「再起動」ボタンを押すと以下の設定が反映されます。", true);
			}
			// 解説			
			AddSeparator(scrollRect);
			AddText( scrollRect, "【現在の接続先】（ボタンを押すごとに変更）", true);
			// 接続先切り替えボタン
			{
				// The button label comes from the label table indexed by the current connection
				// type.
				string teemString = WebApiManager.dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
				RectTransform button = AddButton(scrollRect, "connecionTarget", teemString);
				button.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					int convert = (int)PlayData.Instance.isConnectionType;
					convert++;
					// Cycles through eight connection types: 7 + 1 = 8, and 8 % 8 = 0 wraps back
					// to the first.
					PlayData.Instance.isConnectionType = (WebApiManager.ConnectionType)(convert % 8);
					button.gameObject.transform.Find( "Text" ).GetComponent<Text>().text = WebApiManager.dbgStringConnectionType[(int)PlayData.Instance.isConnectionType];
					// After the type changes, the URL text and the login-ID field are both
					// refreshed from current data.
					isTextConnectionType.text = WebApiManager.SwitchUrl();
					isInputField.text = PlayData.Instance.LoginId;
				});
			}

			// 現在の接続先
			isTextConnectionType = InterfaceUI.CreateText(scrollRect.content, "text", WebApiManager.SwitchUrl());
			isTextConnectionType.color = Color.white;
			isTextConnectionType.resizeTextForBestFit = true;
			LayoutElement layoutElement = isTextConnectionType.gameObject.AddComponent<LayoutElement>();
			layoutElement.preferredWidth  = TEXT_COMMON_WIDTH;
			layoutElement.preferredHeight = TEXT_COMMON_HEIGHT;

			// ユーザー情報
			AddSeparator(scrollRect);
			AddText( scrollRect, "【ユーザー情報】", true);

			// 団体コード
			string orgCode = "団体:";
			// Null and empty organization codes both show as "なし".
			if (String.IsNullOrEmpty(PlayData.Instance.OrganizationCode))
			{
				orgCode += "なし";
			}
			else
			{
				orgCode += PlayData.Instance.OrganizationCode;
			}
			AddText(scrollRect, orgCode, true);

			AddText(scrollRect, "Login ID（タッチで変更可能/基本は触らない事）", true);
			// テスト用アカウントID表示
			isInputField = Instantiate(Resources.Load<InputField>("Prefabs/000_Common/UI/InputFieldChear"));
			// Passing true keeps the instance's world position, rotation and scale while it is
			// reparented, unlike the other rows, which pass false.
			isInputField.transform.SetParent(scrollRect.content, true);
			isInputField.text = PlayData.Instance.LoginId;
			LayoutElement layoutElementIsInputField = isInputField.gameObject.AddComponent<LayoutElement>();
			layoutElementIsInputField.preferredWidth = TEXT_COMMON_WIDTH;
			layoutElementIsInputField.preferredHeight = TEXT_COMMON_HEIGHT;

			// 操作設定
			AddSeparator(scrollRect);
			AddText(scrollRect, "【デバッグ機能】", true);

			// SKIP設定
			{
				// The label shows the flag's current state as ON or OFF.
				RectTransform button = AddButton(scrollRect, "dbgSkipVoice", "タッチでボイス再生スキップ:" + strSwitch[System.Convert.ToInt32(PlayData.Instance.isDebugEnableTouchToSkipVoice)] );
				button.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					// Flips the bool through ints: true becomes 1, 1 + 1 = 2, 2 % 2 = 0, which is
					// false; false becomes 1, which is true.
					PlayData.Instance.isDebugEnableTouchToSkipVoice = System.Convert.ToBoolean((System.Convert.ToInt32(PlayData.Instance.isDebugEnableTouchToSkipVoice) + 1) % 2);
					button.gameObject.transform.Find( "Text" ).GetComponent<Text>().text = "タッチでボイス再生スキップ:" + strSwitch[System.Convert.ToInt32(PlayData.Instance.isDebugEnableTouchToSkipVoice)];
				});
			}

			// メモリ表示
			{
				// Same ON/OFF toggle pattern as the voice skip button, applied to the memory
				// display flag.
				RectTransform button = AddButton(scrollRect, "dbgShowMem", "メモリ表示:" + strSwitch[System.Convert.ToInt32(PlayData.Instance.isDebugMemory)] );
				button.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					PlayData.Instance.isDebugMemory = System.Convert.ToBoolean((System.Convert.ToInt32(PlayData.Instance.isDebugMemory) + 1) % 2);
					button.gameObject.transform.Find( "Text" ).GetComponent<Text>().text = "メモリ表示:" + strSwitch[System.Convert.ToInt32(PlayData.Instance.isDebugMemory)];
				});
			}

			// インストールしたときのようにする
			{
				// 永続データ削除
				AddSeparator(scrollRect);
				AddText(scrollRect, "【設定リセット】", true);

				// 選択しているログイン環境を永続データ含めて削除
				RectTransform button01 = AddButton(scrollRect, "Clear", "選択しているログイン環境を永続データ含めて削除する");
				// Resets login, account, organization, saved credentials and in-app purchase
				// state, then refreshes both displays.
				button01.gameObject.GetComponent<Button>().onClick.AddListener( () => {
                    PlayData.Instance.GeneralModeControlFlag     = false;
					PlayData.Instance.IsLoginAccountType        = PlayData.LoginAccountType.None.ToString();
					PlayData.Instance.LoginId                   = "";
					PlayData.Instance.LoginStatus               = false;
					PlayData.Instance.UserCode                  = "";
					PlayData.Instance.OrganizationCode          = "";
					PlayData.Instance.SaveAccountID				= "";
					PlayData.Instance.SaveAccountPW				= "";
					PlayData.Instance.IsLoginID_PW              = false;

					PlayData.Instance.isIAP						= false;	// ギャレット判定用
					PlayData.Instance.isIAPInitRun				= false;	// 初期化成功
					PlayData.Instance.isIAPRun					= PlayData.IAPRunStatus.non;	//ステータス
					PlayData.Instance.isIAPSignature			= "";		// ステータス
					PlayData.Instance.isIAPPayload				= "";		// ステータス


					isTextConnectionType.text  =  WebApiManager.SwitchUrl();
					isInputField.text           =  PlayData.Instance.LoginId;
				});

                // This assignment runs while the menu is being built, not when a button is
                // clicked.
                PlayData.Instance.isStoreNo = 1;

				// 団体コードのみ削除
				AddSeparator(scrollRect);
				// Clears only the organization code; no display is refreshed afterward.
				RectTransform button02 = AddButton(scrollRect, "Clear", "団体コード、所属コードのみ削除する");
				button02.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					PlayData.Instance.OrganizationCode = "";
				});

				// 永続データを削除して、団体コードだけ適当にしたものセットする
				RectTransform button03 = AddButton(scrollRect, "Clear", "永続データを削除して、団体コード、所属コードを適当に入れる");
				// Same reset as the first button except saved ID and password are left alone;
				// OrganizationCode is cleared and then set to "000000" last, so "000000" is its
				// final value.
				button03.gameObject.GetComponent<Button>().onClick.AddListener( () => {
                    PlayData.Instance.GeneralModeControlFlag    = false;
					PlayData.Instance.IsLoginAccountType        = PlayData.LoginAccountType.None.ToString();
					PlayData.Instance.LoginId                   = "";
					PlayData.Instance.LoginStatus               = false;
					PlayData.Instance.UserCode                  = "";
					PlayData.Instance.OrganizationCode          = "";

					PlayData.Instance.isIAP						= false;	// ギャレット判定用
					PlayData.Instance.isIAPInitRun				= false;	// 初期化成功
					PlayData.Instance.isIAPRun					= PlayData.IAPRunStatus.non;	//ステータス
					PlayData.Instance.isIAPSignature			= "";		// ステータス
					PlayData.Instance.isIAPPayload				= "";		// ステータス

					// Unlike the first reset, this rebuilds the text with a heading and the enum
					// name before the URL.
					isTextConnectionType.text  =  "現在の接続先：\n" + PlayData.Instance.isConnectionType.ToString() + "\n" + WebApiManager.SwitchUrl();
					isInputField.text           =  PlayData.Instance.LoginId;
					PlayData.Instance.OrganizationCode	=	"000000";
				});

				// 永続データを削除して、団体コード、ログインIDを適当にしたものセットする
				PlayData.Instance.isStoreNo = 1;
				RectTransform button04 = AddButton(scrollRect, "Clear", "永続データを削除して、団体コード、ログインIDを適当に入れる");
				button04.gameObject.GetComponent<Button>().onClick.AddListener( () => {
                    PlayData.Instance.GeneralModeControlFlag    = false;
					PlayData.Instance.IsLoginAccountType        = PlayData.LoginAccountType.None.ToString();
					// Here LoginId is set to "000000" rather than cleared, and the input field
					// below shows it.
					PlayData.Instance.LoginId                   = "000000";
					PlayData.Instance.LoginStatus               = false;
					PlayData.Instance.UserCode                  = "";
					PlayData.Instance.OrganizationCode          = "";

					PlayData.Instance.isIAP						= false;	// ギャレット判定用
					PlayData.Instance.isIAPInitRun				= false;	// 初期化成功
					PlayData.Instance.isIAPRun					= PlayData.IAPRunStatus.non;	//ステータス
					PlayData.Instance.isIAPSignature			= "";		// ステータス
					PlayData.Instance.isIAPPayload				= "";		// ステータス

					isTextConnectionType.text  =  "現在の接続先：\n" + PlayData.Instance.isConnectionType.ToString() + "\n" + WebApiManager.SwitchUrl();
					isInputField.text           =  PlayData.Instance.LoginId;
					PlayData.Instance.OrganizationCode	=	"000000";
				});

				// 永続データを削除して、団体コード、所属コード、ログインIDを適当にしたものセットする
				PlayData.Instance.isStoreNo = 1;
				// Its handler performs the same steps as button04's.
				RectTransform button05 = AddButton(scrollRect, "Clear", "永続データを削除して、団体コード、所属コード、ログインIDを適当に入れる");
				button05.gameObject.GetComponent<Button>().onClick.AddListener( () => {
                    PlayData.Instance.GeneralModeControlFlag    = false;
					PlayData.Instance.IsLoginAccountType        = PlayData.LoginAccountType.None.ToString();
					PlayData.Instance.LoginId                   = "000000";
					PlayData.Instance.LoginStatus               = false;
					PlayData.Instance.UserCode                  = "";
					PlayData.Instance.OrganizationCode          = "";

					PlayData.Instance.isIAP						= false;	// ギャレット判定用
					PlayData.Instance.isIAPInitRun				= false;	// 初期化成功
					PlayData.Instance.isIAPRun					= PlayData.IAPRunStatus.non;	//ステータス
					PlayData.Instance.isIAPSignature			= "";		// ステータス
					PlayData.Instance.isIAPPayload				= "";		// ステータス

					isTextConnectionType.text  =  "現在の接続先：\n" + PlayData.Instance.isConnectionType.ToString() + "\n" + WebApiManager.SwitchUrl();
					isInputField.text           =  PlayData.Instance.LoginId;
					PlayData.Instance.OrganizationCode	=	"000000";
				});
				PlayData.Instance.isStoreNo = 1;

				AddSeparator(scrollRect);
				// 選択しているログイン環境を永続データのうち、名前入力完了フラグを削除
				RectTransform button10 = AddButton(scrollRect, "Clear", "選択しているログイン環境を永続データのうち、名前入力完了フラグを削除する");
				// Clears LoginStatus only and leaves all other login data as it is.
				button10.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					PlayData.Instance.LoginStatus               = false;
					isTextConnectionType.text  =  "現在の接続先：\n" + PlayData.Instance.isConnectionType.ToString() + "\n" + WebApiManager.SwitchUrl();
				});

				// The label shows the LoginId read at build time; clicking clears the ID but does
				// not relabel the button.
				RectTransform button06 = AddButton(scrollRect, "Clear", "LoginID削除：" + PlayData.Instance.LoginId);
				button06.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					PlayData.Instance.LoginId					= "";
					isTextConnectionType.text  =  "現在の接続先：\n" + PlayData.Instance.isConnectionType.ToString() + "\n" + WebApiManager.SwitchUrl();
				});

				AddSeparator(scrollRect);
				// 利用規約を表示する
				RectTransform button09 = AddButton(scrollRect, "termdialog", "規約ダイアログ再表示");
				button09.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					// Each click lowers ContractVersion by one, so repeated clicks keep lowering
					// it.
					PlayData.Instance.ContractVersion--;
				});
			}

			AddSeparator(scrollRect);
			AddText(scrollRect, "【その他情報】", true);

			AddSeparator( scrollRect );
			AddText( scrollRect, "【その他デバッグ】", true);

			{

				// 解約案内ダイアログ強制表示
				AddText( scrollRect, "解約案内ダイアログ強制表示", true);
				// The dropdown lists m_messageLists; the button below reads its caption to choose
				// a dialog.
				RectTransform dropButton = AddDropButton( scrollRect, "PurchaseDialogTarget", m_messageLists);
				Dropdown dropButtonComponent = dropButton.gameObject.GetComponent<Dropdown>();
				RectTransform button = AddButton( scrollRect, "PurchaseDialogOpen", "解約案内ダイアログ強制表示" );
				button.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					for (int i= 0; i <m_messageLists.Count; i++) {
						// The choice is matched by caption text, not by the dropdown's value
						// index.
						if(dropButtonComponent.captionText.text == m_messageLists[i]) {
							if (i <= 7) {
								PlayData.Instance.isIAP = true;
							}
							if (8 == i ||i == 9) {
								PlayData.Instance.isIAP = false;
							}
							// ダイアログ接続
							GameObject teamplateObj = Instantiate(m_objPurchaseSupportDialogs[i]);
							// The dialog is parented to the object named "uGuiCanvas" with
							// worldPositionStays false, so it takes that canvas's local layout.
							teamplateObj.transform.SetParent(GameObject.Find("uGuiCanvas").transform, false);
						}
					} 
				});
				RectTransform buttonChangeAccountType01 = AddButton( scrollRect, "アカウント切り替え", "Solvitra用アカウントに切り替え" );
				buttonChangeAccountType01.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					// These two buttons set or clear IsDebugSolvitraFlag and change nothing else.
					PlayData.Instance.IsDebugSolvitraFlag			= true;
				});
				RectTransform buttonChangeAccountType02 = AddButton( scrollRect, "アカウント切り替え", "通常用アカウントに切り替え" );
				buttonChangeAccountType02.gameObject.GetComponent<Button>().onClick.AddListener( () => {
					PlayData.Instance.IsDebugSolvitraFlag			= false;
				});
			}
		}
	}
}
