/*
 * Wires the home screen's footer tabs, sub-menu buttons, side-menu buttons, premium button and
 * store-name editor to page changes, and plays their enter and exit animations. Start registers
 * each button's click handler, fills the button lists the animation loops walk, attaches badges
 * and plays the opening animation. A click goes through HomeButton_OnClick to PageJump, which
 * locks the buttons, sets the footer highlight, queues fade actions on HomeManager based on the
 * page being left, and then asks HomeManager to change page. The side menu is open when m_menuTgl
 * is off, and opening it adds a dimming filter that closes it again when tapped. Update re-enables
 * the cached EventSystem once it has been disabled for 3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine.Events;
using Project.Home;
using UnityEngine.EventSystems;

namespace Project.Home 
{
	/// <summary>
	///	    統合機能：共通制御【スタディ】
	/// </summary>
	public class HomeButtonController : PrefabObjectBase 
	{
		//======================== クラス　等 ========================//
		
		// フッターボタンリスト
		List<UguiInfoComponent> m_footerButtons = new List<UguiInfoComponent>();	
		// サブメニューボタンリスト
		List<UguiInfoComponent> m_subButtons = new List<UguiInfoComponent>();	
		// サブメニューパーツリスト
		List<UguiInfoComponent> m_subButtonsParts = new List<UguiInfoComponent>();
		#region シリアライズ項目

		// 店舗名入力欄
		[SerializeField]
		public UguiInfoComponent m_storeNameEdit;

		// プレミアム会員補助ボタン
		[SerializeField]
		public UguiInfoComponent m_premiumObj;

		// ホームボタン
		[SerializeField]
		public UguiInfoComponent m_homeButton;

		// アイテムボタン
		[SerializeField]
		public UguiInfoComponent m_itemButton;

		// ガチャボタン
		[SerializeField]
		public UguiInfoComponent m_gachaButton;

		// スタディボタン
		[SerializeField]
		public UguiInfoComponent m_studyButton;

		// オプションボタン
		[SerializeField]
		public UguiInfoComponent m_optionButton;

		// 地図ボタン
		[SerializeField]
		public UguiInfoComponent m_mapButton;

		// Myキャラボタン
		[SerializeField]
		public UguiInfoComponent m_viewButton;

		// コレクションボタン
		[SerializeField]
		public UguiInfoComponent m_designButton;

		// ミッションボタン
		[SerializeField]
		public UguiInfoComponent m_missionButton;

		// ギルドボタン
		[SerializeField]
		public UguiInfoComponent m_guildButton;

		// ボタン退避位置枠
		[SerializeField]
		public UguiInfoComponent m_maskBase;

		// プレミアム会員補助ボタン(タップ判定)
		[SerializeField]
		public LayoutUGUIButton m_premiumButton;

		// メニューボタン
		[SerializeField]
		public Toggle m_menuTgl;

		// 履歴ボタン
		[SerializeField]
		public UguiInfoComponent m_recordButton;

		// 友達ボタン
		[SerializeField]
		public UguiInfoComponent m_friendButton;

		// お知らせボタン
		[SerializeField]
		public UguiInfoComponent m_newsButton;

		// プレゼントボタン
		[SerializeField]
		public UguiInfoComponent m_presentButton;

		// プロフィールボタン
		[SerializeField]
		public UguiInfoComponent m_profileButton;

		// 単語帳ボタン
		[SerializeField]
		public UguiInfoComponent m_vocabularyBookButton;

		// 例文帳ボタン
		[SerializeField]
		public UguiInfoComponent m_sentenceBookButton;

		// 熟語帳ボタン
		[SerializeField]
		public UguiInfoComponent m_designBookButton;

		// 学習ボタン
		[SerializeField]
		public UguiInfoComponent m_studyChartButton;

		/// <summary>
		/// Button whose click starts StoreNameEditCoroutine through StoreNameEditButton_OnClick.
		/// </summary>
		[SerializeField]
		public UguiInfoComponent m_storenameEditButton;

		// 店舗名テキスト
		[SerializeField]
		public Text	m_storeName;

		// 店舗番号テキスト
		[SerializeField]
		public UguiInfoImageComponent	m_storeNo;
		
		// メニューボタン未読差し込み点
		[SerializeField]
		public UguiInfoComponent m_menuBadge;
		
		// 友達ボタン未読差し込み点
		[SerializeField]
		public UguiInfoComponent m_friendBadge;
		
		// お知らせボタン未読差し込み点
		[SerializeField]
		public UguiInfoComponent m_newsBadge;
		
		// プレゼントボタン未読差し込み点
		[SerializeField]
		public UguiInfoComponent m_presentBadge;
		
		// 例文帳ボタン未読差し込み点
		[SerializeField]
		public UguiInfoComponent m_sentenceBadge;

		#endregion

		// サブメニュー背景用のフィルタゲームオブジェクト
		GameObject m_blackFilter;
		// ホームのボタンが出現しているかどうか
		bool isHomeButtonEntry = false;
		// 遷移元ページタイプ
		HomeManager.PageType m_beforePage;
		// フッターからジャンプしてきたかどうか
		bool isFooterButton = false;

		// イベントシステム
		private EventSystem m_eventSystem;
		// イベント止まってるカウント
		float stopCount = 0;

		//======================= ｵｰﾊﾞｰﾗｲﾄﾞ ==========================//

		/// <summary>
		///	オプション設定処理
		/// </summary>
		public override void OptionSetting(){
			// Update, SetEventEnable and HomeButton_OnClick all use this cached EventSystem, so
			// this must run before they do; Update skips its check while the field is null.
			m_eventSystem = FindObjectOfType<EventSystem>();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			// ======================================== OnClick実行箇所 ========================================== //
			// ホーム
			foreach (Transform n in m_homeButton.transform)
			{ 
				// Every direct child of a footer button needs a LayoutUGUIButton, because
				// GetComponent is used here without a null check, and all children of one footer
				// button lead to the same page.
				n.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
				{
					HomeButton_OnClick(HomeManager.PageType.Home);
				});
			}

			// インベントリ
			foreach (Transform n in m_itemButton.transform)
			{ 
				n.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
				{
					HomeButton_OnClick(HomeManager.PageType.Inventory);
				});
			}

			// ファクトリー
			foreach (Transform n in m_gachaButton.transform)
			{ 
				n.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
				{
					HomeButton_OnClick(HomeManager.PageType.Factory);
				});
			}

			// スタディ
			foreach (Transform n in m_studyButton.transform)
			{ 
				n.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
				{
					HomeButton_OnClick(HomeManager.PageType.Study);
				});
			}

			// メニュー
			foreach (Transform n in m_optionButton.transform)
			{ 
				n.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
				{
					HomeButton_OnClick(HomeManager.PageType.Menu);
				});
			}

			// マップ
			m_mapButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Map);
			});

			// Myキャラ
			m_viewButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.View);
			});

			// コレクション
			m_designButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Edit);
			});

			// ミッション
			m_missionButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				HomeButton_OnClick(HomeManager.PageType.Mission);
			});
			// ギルド
			m_guildButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				HomeButton_OnClick(HomeManager.PageType.Guild);
			});

			// メニュー開閉
			m_menuTgl.GetComponent<LayoutUGUIToggle>().onClick.AddListener(MenuButton_OnClick);
			// The toggle is on when the side menu is closed (see IsMenuOpen), so this starts with
			// the menu closed.
			m_menuTgl.isOn = true;

			// 履歴
			m_recordButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Record);
			});

			// 友達
			m_friendButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Friend);
			});

			// お知らせ
			m_newsButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.News);
			});

			// プレゼント
			m_presentButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				HomeButton_OnClick(HomeManager.PageType.Present);
			});

			// プロフィール
			m_profileButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Profile);
			});

			// 単語帳
			m_vocabularyBookButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Vocabulary);
			});

			// 例文帳
			m_sentenceBookButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Sentence);
			});

			// 熟語帳
			m_designBookButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.Collections);
			});

			// 学習
			m_studyChartButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(()=>
			{
				 HomeButton_OnClick(HomeManager.PageType.StudyChartMajor);
			});

			// プレミアムボタン
			m_premiumButton.onClick.AddListener(PremiunButton_OnClick);
			
			// 店舗名編集ボタン
			m_storenameEditButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(StoreNameEditButton_OnClick);
			
			// ========================================= 項目追加処理 ========================================== //
			// フッターボタン
			m_footerButtons.Add(m_homeButton);
			m_footerButtons.Add(m_itemButton);
			m_footerButtons.Add(m_gachaButton);
			m_footerButtons.Add(m_studyButton);
			m_footerButtons.Add(m_optionButton);

			// 各アイコンをリストに追加
			// サブメニューボタン
			m_subButtons.Add(m_mapButton);
			m_subButtons.Add(m_viewButton);
			m_subButtons.Add(m_designButton);
			m_subButtons.Add(m_missionButton);
			m_subButtons.Add(m_guildButton);

			// サブメニューアイコン
			m_subButtonsParts.Add(gameObject.transform.Find("menu_line (AbsoluteLayout)").GetComponent<UguiInfoComponent>());
			// These children, and the one added just above, are found by exact child name through
			// transform.Find, so a renamed child gives null here and a failure on this line.
			m_subButtonsParts.Add(gameObject.transform.Find("h_menu2_dot (AbsoluteLayout)").GetComponent<UguiInfoComponent>());
			m_subButtonsParts.Add(gameObject.transform.Find("oth_base_mask (MaskView)").GetComponent<UguiInfoComponent>());
			m_subButtonsParts.Add(gameObject.transform.Find("oth_base (AbsoluteLayout)").GetComponent<UguiInfoComponent>());
			
			// バッジ設定
			ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", m_menuBadge.gameObject.transform);
			// The same common badge prefab goes under each of the five badge points, and NewsCheck
			// then sets which of them show.
			ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", m_friendBadge.gameObject.transform);
			ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", m_newsBadge.gameObject.transform);
			ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", m_presentBadge.gameObject.transform);
			ResourceAccessor.GetCommonPrefab("oth_tbl_badge_layout_root", m_sentenceBadge.gameObject.transform);
			// The menu starts closed because isOn was set to true above, so this lights
			// m_menuBadge when there is new news or a present.
			NewsCheck();
			
			// ========================================== 演出処理 ============================================ //
			// メインメニューボタン演出開始
			((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("01");
			
			// isHomeButtonEntry starts false, so this first call always plays the sub-menu and
			// footer entry animations and sets the flag.
			EntryHomeButton();
			
			// 右のページから戻って来た時の調整
			if(PlayData.Instance.isPageTop != PlayData.Category.Non){
				// When returning from a page that set isPageTop, the side menu and sub menu exit
				// animations are started in the same frame, after the entry ones started above.
				ExitSideMenu();
				ExitSubMenu();
				
				// For every value other than Guild, the footer highlight moves to the Study tab;
				// Guild keeps the Home highlight set earlier in Start.
				if(PlayData.Instance.isPageTop != PlayData.Category.Guild){
					// スタディ側にボタンを合わせる
					FooterButtonStateChange(HomeManager.PageType.Study);
				}
				
				// Setting SceneJump means this adjustment does not run again on a later Start
				// until isPageTop is set back to some other value.
				PlayData.Instance.isPageTop = PlayData.Category.SceneJump;
			}
			
			// Runs last, after the badge and animation setup, so the store number and name reflect
			// PlayData as it is at the end of Start.
			SetStoreInfo();
		}
		
		/// <summary>
		/// Acts as a watchdog for the EventSystem. While it is disabled, stopCount gathers frame
		/// time, and at 3 seconds it is switched back on. If something else re-enables it first,
		/// the pause length is logged and the count reset; for example, a 1.2 second pause logs
		/// 1.2.
		/// </summary>
		public void Update(){
			if(m_eventSystem != null ){
				if(m_eventSystem.enabled == false){
					// Time.deltaTime is in seconds, so the threshold below is three seconds of
					// game time whatever the frame rate.
					stopCount += Time.deltaTime;
					if(stopCount >= 3){
						// 止まっていたら、とりあえず止まったという事実を表示
						Debug.Log("イベント停止を強制解除");
						m_eventSystem.enabled = true;
						stopCount = 0;
					}
				}
				else if(stopCount > 0){
					// 止まったという事実を表示
					Debug.Log(stopCount.ToString() + "秒、イベントを停止した");
					// Resetting here means each pause is measured from zero, so short pauses do
					// not add up to the forced re-enable.
					stopCount = 0;
				}
			}
		}
		
		/// <summary>
		/// イベントストップ設定
		/// </summary>
		/// <param name="value"></param>
		public void SetEventEnable(bool value){
			// Uses the EventSystem cached by OptionSetting, so it depends on that having run
			// first.
			m_eventSystem.enabled = value;
		}
		
		/// <summary>
		/// 新規データチェック処理
		/// </summary>
		public void NewDataCheck(){
			//友達はサーバー通信しないと判断できない
			m_friendBadge.View.enabled = false;
			// Only news and present badges follow server flags; friend, sentence and menu badges
			// are cleared, and the menu badge stays off while the side menu is open.
			m_newsBadge.View.enabled = HomeManager.Instance().isHomeApiControer.isNewNews;
			m_presentBadge.View.enabled = HomeManager.Instance().isHomeApiControer.isPresent;
			m_sentenceBadge.View.enabled = false;
			m_menuBadge.View.enabled = false;
		}

		#region ボタンアニメーション開始処理

		/// <summary>
		/// ホームボタンの演出を行います
		/// 遷移先がホーム以外のホームボタン系のページで使用可能
		/// </summary>
		public void EntryHomeButton()
		{
			// エントリー状態ではなかったら
			if(!isHomeButtonEntry)
			{
				// The flag guard makes repeated calls do nothing until ExitHomeButton clears it,
				// so entry animations are not restarted over themselves.
				EntrySubMenu();
				EntryFooterButton();
				isHomeButtonEntry = true;
			}
		}

		/// <summary>
		/// ホームボタンの退場演出を行います
		/// 遷移先がホーム以外のホームボタン系のページで使用可能
		/// </summary>
		public void ExitHomeButton()
		{
			// エントリー状態だったら
			if(isHomeButtonEntry)
			{
				// Uses the waiting variant so HomeManager sees isFadeOutWait while the sub-menu
				// exit animation plays.
				ExitSubMenuWait();
				ExitFooterButton();
				isHomeButtonEntry = false;
			}
		}

		#endregion

		#region ボタン演出開始

		/// <summary>
		/// サブメニューボタンの進入演出をスタートします
		/// </summary>
		private void EntrySubMenu()
		{
			StartCoroutine( SubMenuAnimation(true ) );
		}

		/// <summary>
		/// サブメニューボタンの退場演出をスタートします
		/// </summary>
		private void ExitSubMenu()
		{
			StartCoroutine( SubMenuAnimation( false ) );
		}

		/// <summary>
		/// サブボタンの退場が終わってから
		/// フェードアウト終了できるようにする
		/// </summary>
		private void ExitSubMenuWait()
		{
			StartCoroutine(ExitSubMenuCoroutine());
		}
		
		/// <summary>
		/// Holds HomeManager.isFadeOutWait true for as long as the sub-menu exit coroutine runs.
		/// Yielding the IEnumerator makes Unity run SubMenuAnimation as a nested coroutine and
		/// resume here only when it ends.
		/// </summary>
		private IEnumerator ExitSubMenuCoroutine()
		{
			HomeManager.Instance().isFadeOutWait = true;
			// The wait covers the toggle's frame animation. The premium animation runs in its own
			// coroutine and is not part of it.
			yield return SubMenuAnimation( false );
			HomeManager.Instance().isFadeOutWait = false;
		}

		/// <summary>
		/// サブメニューボタンアニメーションのコルーチン処理
		/// </summary>
		private IEnumerator SubMenuAnimation(bool isEntry)
		{
			// アニメーションラベル設定
			string fromLabel = "";
			string toLabel = "";
			// Entry and exit share one body; only the from and to animation labels differ between
			// the two cases.
			if(isEntry)
			{
				fromLabel = "st_wait";
				toLabel = "st_stop_k01";
			}
			else
			{
				fromLabel = "go_out_k01";
				toLabel = "st_out_k01";
			}

			// Started as a separate coroutine, so its own wait for the premium animations never
			// delays the steps below.
			StartCoroutine(PremiumObjectAnimation(isEntry));

			// サブメニューボタン出現
			if(!isEntry)
			{
				// On exit, the menu toggle plays a fixed frame range first and the sub buttons
				// wait until it stops. On entry, the toggle and the sub buttons start together.
				m_menuTgl.GetComponent<UguiInfoComponent>().View.StartAnimGoStopFrame( 26, 28 );
				while( m_menuTgl.GetComponent<UguiInfoComponent>().View.IsPlaying() ) yield return null;
			}
			else
			{
				m_menuTgl.GetComponent<UguiInfoComponent>().View.StartAnimGoStop( fromLabel, toLabel );
			}
			// m_subButtons and m_subButtonsParts are filled in Start, so animations started before
			// Start leave these loops empty.
			foreach(UguiInfoComponent n in m_subButtons)
			{
				n.View.StartAnimGoStop(fromLabel, toLabel);
			}
			
			foreach(UguiInfoComponent n in m_subButtonsParts)
			{
				n.View.StartAnimGoStop(fromLabel, toLabel);
			}
			((AbsoluteLayout)m_maskBase.View).StartAllAnimGoStop(fromLabel, toLabel);
			m_storeNameEdit.View.StartAnimGoStop(fromLabel, toLabel);
		}

		/// <summary>
		/// フッターボタン出現
		/// </summary>
		private void EntryFooterButton()
		{
			FooterButtonAnimation(true);
		}


		private void ExitFooterButton()
		{
			FooterButtonAnimation(false);
		}


		/// <summary>
		/// Plays the same from/to labels on every footer tab and on the footer base and its shadow,
		/// which are found by child name on each call.
		/// </summary>
		private void FooterButtonAnimation(bool isEntry){
			// アニメーションラベル設定
			string fromLabel = "";
			string toLabel = "";
			if(isEntry)
			{
				fromLabel = "st_wait";
				toLabel = "st_stop_k01";
			}
			else
			{
				fromLabel = "go_out_k01";
				toLabel = "st_out_k01";
			}
			foreach(UguiInfoComponent n in m_footerButtons)
			{
				n.View.StartAnimGoStop(fromLabel, toLabel);
			}
			// transform.Find returns null when no child has this exact name, which would fail on
			// GetComponent here.
			gameObject.transform.Find("footer_base (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(fromLabel, toLabel);
			gameObject.transform.Find("footer_base_shadow (AbsoluteLayout)").GetComponent<UguiInfoComponent>().View.StartAnimGoStop(fromLabel, toLabel);
		}
		
		private IEnumerator PremiumObjectAnimation(bool isEntry)
		{
			// With isIAP set, every premium child jumps to the "non" label and the premium view is
			// disabled, so the method returns without waiting.
			if(PlayData.Instance.isIAP)
			{
				var layout = (AbsoluteLayout)m_premiumObj.View;
				for(int i = 0; i < layout.viewCount; i++)
				{
					// Every child of the premium layout gets the same label, by index over
					// viewCount.
					layout[i].StartAnimGoStop("non");
				}
				m_premiumObj.View.enabled =false;
			}
			else
			{
				var layout = (AbsoluteLayout)m_premiumObj.View;
				for(int i = 0; i < layout.viewCount; i++)
				{
					var v = layout[i];
					if(isEntry)
					{
						v.StartAnimGoStop("st_wait", "st_stop_k01");
					}
					else
					{
						v.StartAnimGoStop("go_out_k01", "st_out_k01"); 
					}
				}

				// Without IAP, this waits until all premium children stop; its caller started it
				// separately, so only this coroutine waits.
				var layout2 = (AbsoluteLayout)m_premiumObj.View;
				while(layout2.IsPlayingAll()) yield return null;
			}
		}

		#endregion
		
		/// <summary>
		/// ホームへ遷移
		/// </summary>
		public void GoToHome()
		{
			PageJump(HomeManager.PageType.Home);
		}

		/// <summary>
		/// ショップ情報設定
		/// </summary>
		public void SetStoreInfo(){
			// The store number, less one, is formatted as two digits and used as an animation
			// label; for example store 5 gives "04" and store 12 gives "11".
			var wstr = string.Format("{0:00}",PlayData.Instance.isStoreNo -1);
			m_storeNo.View.StartAnimGoStop(wstr);
			m_storeName.text = PlayData.Instance.isStoreName;
		}

		#region ボタン　OnClick 処理
		
		/// <summary>
		/// ホームボタンクリック時の処理
		/// </summary>
		public void HomeButton_OnClick(HomeManager.PageType type)
		{
			// ボタン音
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			
			// The click sound plays before the busy check, so taps that are ignored still make a
			// sound.
			Debug.Log(type.ToString()+" ボタンが押されました");
			// 他処理中はボタン処理を出来なくする
			if(HomeManager.Instance().isClick)
			{
				// isClick is set by SetValidHomeButton during PageJump, so further taps are
				// dropped from then until that flag is cleared.
				Debug.Log("他でまだ処理中！");
				return;
			}

			// 現在位置が「ホーム」、「ガシャ他」だったら
			if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Home || HomeManager.Instance().GetNowPage() == HomeManager.PageType.Inventory || HomeManager.Instance().GetNowPage() == HomeManager.PageType.Factory || HomeManager.Instance().GetNowPage() == HomeManager.PageType.Study || HomeManager.Instance().GetNowPage() == HomeManager.PageType.Menu)
			{
				// A tap on the footer tab of the page already shown does nothing, but only when
				// the current page is one of the five footer pages.
				if(HomeManager.Instance().GetNowPage() == type)
				{
					return;
				}
			}
			// フッターページから飛んできたかどうか
			isFooterButton = false;

			// Footer pages disable input for the transition; if nothing turns it back on, Update
			// re-enables it after three seconds.
			if(type == HomeManager.PageType.Home || type == HomeManager.PageType.Inventory || type == HomeManager.PageType.Factory || type == HomeManager.PageType.Study || type == HomeManager.PageType.Menu)
			{
				isFooterButton = true;

				// 止まったら死ぬからオフにする
				m_eventSystem.enabled = false;
			}

			// ホームにいるかつ、メニューがクリックされていたら
			if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Home && IsMenuOpen() )
			{
				// Leaving Home with the side menu open sets the toggle back on, which marks the
				// menu as closed for the next return.
				m_menuTgl.isOn = true ;
			}

			// Any dimming filter is removed before the jump so it does not stay over the next
			// page.
			RemoveFilter();
			PageJump(type);
		}

		/// <summary>
		/// ホームボタンからジャンプしてきたかどうかを取得する
		/// true = ホームボタンから
		/// false = 違います
		/// </summary>
		/// <returns></returns>
		public bool IsFooterButton()
		{
			return isFooterButton;
		}

		/// <summary>
		/// ホームボタン情報をリセットする
		/// </summary>
		public void ResetIsFooterButton(){
			if(isFooterButton){
				isFooterButton = false;
			}
		}

		/// <summary>
		/// ひとつ前のページを取得する
		/// </summary>
		/// <returns></returns>
		public HomeManager.PageType GetBeforePage(){
			return m_beforePage;
		}

		/// <summary>
		/// 指定のページへ遷移する
		/// </summary>
		public void PageJump(HomeManager.PageType pageType)
		{
			// 遷移元を受け取っておく
			m_beforePage = HomeManager.Instance().GetNowPage();
			// The source page is saved first because SubButtonsStateChange and FadeInSubButton
			// branch on HomeManager's current page and on m_beforePage. ChangePage must come last,
			// after all fade actions are queued.
			Debug.Log("遷移元:" +m_beforePage.ToString() +" → 遷移先:" + pageType.ToString());
			// 押したボタンのホームボタン制御を許可しない
			SetValidHomeButton(pageType, false);
			// フッターボタン　押したボタンの場所へ
			FooterButtonStateChange(pageType);
			// サブボタン　ボタン演出
			SubButtonsStateChange(pageType);
			// 遷移先がホームだったら
			if(pageType == HomeManager.PageType.Home)
			{
				// Only a jump to Home queues FadeInSubButton; other targets get an empty action,
				// which replaces any action set before.
				HomeManager.Instance().SetFadeInAction(FadeInSubButton);
			}
			else
			{
				// 実行アクション設定
				HomeManager.Instance().SetFadeInAction(()=> {});
			}
			// フェードアウト完了後、ページ遷移再生
			HomeManager.Instance().ChangePage(pageType);
		}


		/// <summary>
		/// メニューボタンクリック時の処理
		/// </summary>
		public void MenuButton_OnClick()
		{
			// ボタン音
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			
			Debug.Log("メニューボタンが押されました");
			// The toggle has already switched on this tap, so it shows the state asked for.
			if(!IsMenuOpen())
			{
				CloseMenu();
			}
			else
			{
				OpenMenu();
			}
			
		}
		#endregion ボタン　OnClick 処理
		/// <summary>
		/// フッターボタン演出
		/// </summary>
		public void FooterButtonStateChange(HomeManager.PageType pageType)
		{
			// Highlights one footer tab with label "01" and sets the other four to "00". Page
			// types not listed, such as Map, leave the highlight unchanged.
			switch(pageType)
			{
				case HomeManager.PageType.Home:
					((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("01");
					((AbsoluteLayout)m_itemButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_gachaButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_studyButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_optionButton.View).StartAllAnimGoStop("00");
					break;
				case HomeManager.PageType.Inventory:
					((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_itemButton.View).StartAllAnimGoStop("01");
					((AbsoluteLayout)m_gachaButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_studyButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_optionButton.View).StartAllAnimGoStop("00");
					break;
				case HomeManager.PageType.Factory:
					((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_itemButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_gachaButton.View).StartAllAnimGoStop("01");
					((AbsoluteLayout)m_studyButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_optionButton.View).StartAllAnimGoStop("00");
					break;
				// All study-related pages share the Study tab highlight.
				case HomeManager.PageType.Study:
				case HomeManager.PageType.Quest:
				case HomeManager.PageType.SayItSelect:
				case HomeManager.PageType.SpeachTraining:
				case HomeManager.PageType.RolePlay:
				case HomeManager.PageType.MiniLesson:
				case HomeManager.PageType.MiniGame:
				case HomeManager.PageType.Story:
					((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_itemButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_gachaButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_studyButton.View).StartAllAnimGoStop("01");
					((AbsoluteLayout)m_optionButton.View).StartAllAnimGoStop("00");
					break;
				case HomeManager.PageType.Menu:
					((AbsoluteLayout)m_homeButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_itemButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_gachaButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_studyButton.View).StartAllAnimGoStop("00");
					((AbsoluteLayout)m_optionButton.View).StartAllAnimGoStop("01");
					break;
				default:
					// 条件に入らなかった場合の対応
					break;
			}
		}

		/// <summary>
		/// ページ遷移時のサブボタンの演出切り替え
		/// 主に遷移元の演出設定
		/// </summary>
		public void SubButtonsStateChange(HomeManager.PageType type)
		{
			// ホーム→サブメニュー
			if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Home)
			{
				// ミドルオープンページなら
				if(type == HomeManager.PageType.Map)
				{
					// Queued as a fade-out action, so the exit animation runs when HomeManager
					// reaches fade out rather than straight away.
					HomeManager.Instance().SetFadeOutAction(ExitHomeButton);
				}
				// *かつてのツリーページ時移行・・・・現在は該当ページなし*
				else if(type == HomeManager.PageType.View || type == HomeManager.PageType.Edit)
				{
					// ホームボタン演出終了
					HomeManager.Instance().SetFadeOutAction(ExitHomeButton);
					// ホームヘッダー演出終了
					HomeManager.Instance().SetBehindAction(HomeManager.Instance().CloseHeader);
				}
				else
				{
					// その他のページ
					var layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
					// Every AbsoluteLayout directly under the layout root gets the "st_out_k02"
					// label; views of other layout types are skipped.
					for(int i = 0; i < layout.viewCount; i++)
					{
						var v = layout[i];
						if(v is AbsoluteLayout)
						{
							v.StartAnimGoStop("st_out_k02");
						}
					}
					HomeManager.Instance().SetFadeOutAction(ExitSubMenuWait);
				}
			}
			// マップ→ギルドか宝物庫へ
			else if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Map)
			{
				// Leaving Map for Guild or Purchase brings the footer back and marks the buttons
				// entered, so a later ExitHomeButton will play their exit.
				if(type == HomeManager.PageType.Guild || type == HomeManager.PageType.Purchase)
				{
					EntryFooterButton();
					isHomeButtonEntry = true;
				}
			}
			// ファクトリー→エディットページ
			else if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Factory)
			{
				if(type == HomeManager.PageType.Edit)
				{
					// Going from Factory to Edit hides the header and the footer, and clears the
					// flag so EntryHomeButton can bring them back later.
					HomeManager.Instance().CloseHeader();
					ExitFooterButton();
					isHomeButtonEntry = false;
				}
			}
			// 友達→各ページ　遷移
			else if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Friend 
				|| HomeManager.Instance().GetNowPage() == HomeManager.PageType.GuildMember
				|| HomeManager.Instance().GetNowPage() == HomeManager.PageType.FriendView)
			{
				// 友達/友達詳細→友達詳細へ
				if(type == HomeManager.PageType.FriendView)
				{
					// Moving between friend and guild member views hides the header and footer for
					// the detail page and shows them again on return; isHomeButtonEntry is left
					// unchanged in both cases.
					HomeManager.Instance().CloseHeader();
					ExitFooterButton();
				}
				// 友達詳細→友達/ギルドメンバーへ
				else if(type == HomeManager.PageType.Friend || type == HomeManager.PageType.GuildMember)
				{
					HomeManager.Instance().OpenHeader();
					EntryFooterButton();
				}
			}
			else if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.Mission){
				// From Mission to Edit only the header closes and the flag is cleared; no footer
				// exit is started here.
				if(type == HomeManager.PageType.Edit)
				{
					HomeManager.Instance().CloseHeader();
					isHomeButtonEntry = false;
				}
			}
		}

		/// <summary>
		/// サブメニューページからのボタンを演出開始
		/// </summary>
		public void FadeInSubButton()
		{
			// 右から出現
			if(m_beforePage == HomeManager.PageType.Record || 
				m_beforePage == HomeManager.PageType.Friend || 
				m_beforePage == HomeManager.PageType.News || 
				m_beforePage == HomeManager.PageType.Present || 
				m_beforePage == HomeManager.PageType.Profile || 
				m_beforePage == HomeManager.PageType.Vocabulary || 
				m_beforePage == HomeManager.PageType.Sentence ||
				m_beforePage == HomeManager.PageType.Collections || 
				m_beforePage == HomeManager.PageType.StudyChartMajor)
			{
				// Returning from a side-menu page reopens the side menu and sets the toggle off,
				// which IsMenuOpen reads as open, then refreshes the badges.
				EntrySideMenu();
				m_menuTgl.isOn = false;
				NewDataCheck();
			}
			// ボタン類が一度で出現
			else if(m_beforePage == HomeManager.PageType.Map)
			{
				// EntryHomeButton only animates if isHomeButtonEntry is false, so pages that left
				// the buttons entered get no animation here.
				EntryHomeButton();
			}
			// *かつてのツリーページ用・・・現在は該当ページなし*
			else if(m_beforePage == HomeManager.PageType.View || m_beforePage == HomeManager.PageType.FriendView || m_beforePage == HomeManager.PageType.Edit)
			{
				HomeManager.Instance().OpenHeader();
				EntryHomeButton();
			}
			// その他ページ
			else
			{
				// Any other source page gets the sub-menu entry and the toggle set on, so the side
				// menu counts as closed.
				EntrySubMenu();
				m_menuTgl.isOn = true;
			}
		}

		/// <summary>
		/// サブメニュー開楽
		/// </summary>
		public void OpenMenu()
		{
			// The menu badge is cleared because the individual badges become visible once the menu
			// is open.
			m_menuBadge.View.enabled = false;
			NewDataCheck();
			EntrySideMenu();
		}

		/// <summary>
		/// フィルター系閉楽
		/// </summary>
		private void CloseFilter()
		{
			// Setting the toggle on marks the menu as closed before the close animation, so a
			// filter tap leaves the toggle and the menu in agreement.
			m_menuTgl.isOn = true;
			CloseMenu();
		}
		
		/// <summary>
		/// サブメニュー閉楽
		/// </summary>
		public void CloseMenu()
		{
			// The closed menu shows one summary badge when either news or a present is waiting.
			m_menuBadge.View.enabled = HomeManager.Instance().isHomeApiControer.isNewNews || HomeManager.Instance().isHomeApiControer.isPresent;
			ExitSideMenu();
			RemoveFilter();
		}

		/// <summary>
		/// サイドメニューの進入演出処理
		/// </summary>
		private void EntrySideMenu()
		{
			// Plays the side-menu entry labels on every AbsoluteLayout directly under the root,
			// then puts the mask-base children, the store-name editor and the premium children
			// into their stopped state.
			var layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
			for(int i = 0; i < layout.viewCount; i++)
			{
				var v = layout[i];
				if(v is AbsoluteLayout)
				{
					v.StartAnimGoStop("go_in_k02","st_stop_k02");
				}
			}
			
			// The cast assumes m_maskBase's view is an AbsoluteLayout; the cast throws for any
			// other view type.
			var l = (AbsoluteLayout)m_maskBase.View;
			for(int i = 0; i < l.viewCount; i++)
			{
				var v = l[i];
				v.StartAnimGoStop("st_stop_k01");
			}
			
			// The filter's click closes the menu through CloseFilter; if a filter already exists,
			// no new one is made and its first action stays.
			CreateFilter(CloseFilter);
			m_storeNameEdit.View.StartAnimGoStop("st_stop_k01");
			// Premium children are only snapped to the stop label when IAP is off and none of them
			// is still animating, so a running premium animation is not cut short.
			if(!PlayData.Instance.isIAP && !((AbsoluteLayout)m_premiumObj.View).IsPlayingAll() ){
				var layout2 = (AbsoluteLayout)m_premiumObj.View;
				for(int i = 0; i < layout2.viewCount; i++)
				{
					var v = layout2[i];
					v.StartAnimGoStop("st_stop_k01");
				}
			}
		}
		
		private void ExitSideMenu()
		{
			// Only root-level AbsoluteLayouts get the exit labels; the filter is left in place
			// here, and CloseMenu removes it.
			var layout = GetComponent<LayoutUGUIRuntime>().Layout.Root;
			for(int i = 0; i < layout.viewCount; i++)
			{
				var v = layout[i];
				if(v is AbsoluteLayout)
				{
					v.StartAnimGoStop("go_out_k02", "st_out_k02");
				}
			}
		}

		/// <summary>
		/// Refreshes badges for the current menu state: the full check when open, only the summary
		/// menu badge when closed.
		/// </summary>
		public void NewsCheck(){
			if(IsMenuOpen()){
				NewDataCheck();
			}
			else{
				m_menuBadge.View.enabled = HomeManager.Instance().isHomeApiControer.isNewNews || HomeManager.Instance().isHomeApiControer.isPresent;
			}
		}
		/// <summary>
		/// The toggle is inverted: isOn true means the side menu is closed.
		/// </summary>
		public bool IsMenuOpen(){
			return !m_menuTgl.isOn;
		}

		/// <summary>
		/// ホームボタンの有効無効設定処理
		/// </summary>
		public void SetValidHomeButton(HomeManager.PageType type, bool value)
		{
			// ボタンを選択させなくする
			HomeManager.Instance().isClick = !value;

			// 現在位置のボタンは基本的に無効にする
			// 移動の場合は全無効でいい

			// マップボタン
			m_mapButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// MYキャラボタン
			m_viewButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// コレクションボタン
			m_designButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// ミッションボタン
			m_missionButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// ギルドボタン
			m_guildButton.GetComponent<LayoutUGUIButton>().SetValid(value);

			// 履歴ボタン
			m_recordButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// 友達ボタン
			m_friendButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// お知らせボタン
			m_newsButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// プレゼントボタン
			m_presentButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// プロフィールボタン
			m_profileButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// 単語帳ボタン
			m_vocabularyBookButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// 例文帳ボタン
			m_sentenceBookButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// コレクションボタン
			m_designBookButton.GetComponent<LayoutUGUIButton>().SetValid(value);
			// 学習ボタン
			m_studyChartButton.GetComponent<LayoutUGUIButton>().SetValid(value);
		}
		
		/// <summary>
		/// プレミアム会員ボタン
		/// </summary>
		private void PremiunButton_OnClick()
		{
			// ボタン音
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			
			// This jump goes through HomeManager.PageJump, not this class's PageJump, so none of
			// the lock, footer or fade steps in this class run for it.
			HomeManager.Instance().PageJump(HomeManager.PageType.Purchase);
		}

		/// <summary>
		/// 店舗名編集ボタン
		/// </summary>
		private void StoreNameEditButton_OnClick()
		{
			// ボタン音
			SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
			
			// Runs as a coroutine so the popup and the server call can wait across frames without
			// blocking the click handler.
			StartCoroutine(StoreNameEditCoroutine());
		}

		/// <summary>
		/// 店舗名編集コルーチン処理
		/// 変更に失敗した場合は再度入力させる
		/// </summary>
		private IEnumerator StoreNameEditCoroutine()
		{	
			// Each pass opens a fresh popup and ends only on cancel or on a successful rename; a
			// failed rename opens the popup again.
			while(true)
			{
				var isButtonOnClick = false;
				var storeName = string.Empty;
				var isCancal = false;
				
				GameObject popup = HomeManager.Instance().GetPopupSmall();
				// The OK callback reads the input text before releasing the popup, since the text
				// comes from that popup's controller.
				popup.GetComponent<PopupS_Controller>().StoreNameEditPopup(()=>{
					isButtonOnClick = true;
					storeName = popup.GetComponent<PopupS_Controller>().GetInputFieldText();
					HomeManager.Instance().ReleasePopupS();
				},()=>{
					isButtonOnClick = true;
					isCancal = true;
					HomeManager.Instance().ReleasePopupS();
				});
				
				while(!isButtonOnClick) yield return null;
				
				// Cancel leaves without any server call, and the store name stays as it was.
				if(isCancal)
				{
					yield break;
				}
				
				// The coroutine waits for the shop-name request, then reads its result from
				// isSuccess on the same API controller.
				yield return HomeManager.Instance().isHomeApiControer.HomeShopName(storeName);
				
				// On success the stored name and the on-screen text are both updated, so
				// SetStoreInfo later shows the same name.
				if (HomeManager.Instance().isHomeApiControer.isSuccess)
			    {
					PlayData.Instance.isStoreName = storeName;
					m_storeName.text = storeName;
					HomeManager.Instance().ShowOkPopup("店舗名を変更しました。", HomeManager.Instance().ReleasePopupS,false,false);
					yield break;
			    }
			}
		}
		
		/// <summary>
		/// フィルター作成
		/// </summary>
		private void CreateFilter(UnityAction action)
		{
			// ボタンアクション追加
			if (m_blackFilter == null)
			{
				// A new GameObject starts with a plain Transform; adding the Image below turns it
				// into a RectTransform, which the next lines depend on.
				m_blackFilter = new GameObject();
				m_blackFilter.name = "blackFilter";
				// Black at 25 percent opacity dims the screen behind the open menu.
				m_blackFilter.AddComponent<Image>().color = new Color(0, 0, 0, 0.25f);

				// Anchors from zero to one with zero offsets stretch the filter over its whole
				// parent.
				RectTransform fRtf = m_blackFilter.GetComponent<RectTransform>();
				fRtf.anchorMin = Vector2.zero;
				fRtf.anchorMax = Vector2.one;
				fRtf.offsetMin = Vector2.zero;
				fRtf.offsetMax = Vector2.zero;
				
				// The Button makes the filter catch taps, so a tap outside the menu runs the given
				// action.
				Button myButtonAction = m_blackFilter.AddComponent<Button>();
				myButtonAction.onClick.AddListener(action);
				
				// Passing false for worldPositionStays keeps the local stretch settings above when
				// it is parented.
				m_blackFilter.transform.SetParent(this.transform, false);
				// Taking the toggle's sibling index places the filter just before the toggle in
				// draw order, so the toggle draws over the filter while earlier siblings are
				// dimmed.
				m_blackFilter.transform.SetSiblingIndex(m_menuTgl.transform.GetSiblingIndex());
			}
		}

		/// <summary>
		/// フィルター削除
		/// </summary>
		private void RemoveFilter()
		{
			if (m_blackFilter != null)
			{
				// Destroy takes effect at the end of the frame, so the field is cleared at once to
				// let CreateFilter make a new filter right away.
				GameObject.Destroy(m_blackFilter.gameObject);
				m_blackFilter = null;
			}
		}
	}
}
