/*
 * Loads UI prefabs by name from the Resources folder under Prefabs/UI/ and keeps the scene
 * instances in two static dictionaries. Each key is both the name callers pass in and the prefab's
 * file name. Screens and popups in m_prefabsDict are created on the first GetPrefab call and
 * handed back on later calls until Clear, PopupClear or AllClear empties their entry. List items
 * in m_commonPrefabsDict are created afresh on every GetCommonPrefab call, and only the newest
 * copy per key is kept for ListClear to destroy. All of this state is static, so every caller
 * shares one cache, and a key missing from the relevant dictionary yields null, false or no
 * action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

namespace Project.Common {
	/// <summary>
	/// リソースアクセサークラス
	/// </summary>
	public class ResourceAccessor : MonoBehaviour {
		// リソースディレクトリパス

		private const string RESOURCE_PATH = "Prefabs/UI/";
		
		/////////////d////////////< ログイン カテゴリ >/////////////////////////
		protected static GameObject root_group_login_layout_root = null;    // 団体ログイン
		/// <summary>
		/// These static fields are read when the dictionaries below are built, and each supplies
		/// its entry's starting value of null. GetPrefab and the clear methods write to the
		/// dictionary entries, not back to the fields, so the methods of this class never change a
		/// field's value.
		/// </summary>
		protected static GameObject root_group_login_class_layout_root = null; // 団体ログイン・クラス選択
		/////////////////////////////////////////////////////////////////////////
		//////////////d///////////< ログイン  リスト カテゴリ >/////////////////////
		protected static GameObject oth_code_layout_root = null;          // 団体ログイン・団体ID入力
		/// <summary>
		/// This entry sits in m_prefabsDict under a key spelled the same as the field.
		/// GetPrefab("oth_code_check_layout_root") therefore loads
		/// Prefabs/UI/oth_code_check_layout_root.
		/// </summary>
		protected static GameObject oth_code_check_layout_root = null;    // 団体ログイン・ログインID確認
		/////////////////////////////////////////////////////////////////////////
		/////////////////////////< 各メニュー カテゴリ >/////////////////////////
		protected static GameObject root_home_2_layout_root = null;     // ホーム2
		protected static GameObject root_group_result_layout_root = null;   // ミッション結果(団体版)
		
		/// <summary>
		/// Field names and dictionary keys don't always match. The key string is what callers must
		/// pass and what becomes the resource path; the field name plays no part in lookups.
		/// </summary>
		protected static GameObject root_solvitra_home_layout_root = null;		//  エンビション　ホーム
		/// <summary>
		/// This is stored under "root_group_result_Solvitra_layout_root". GetPrefab must be called
		/// with that string, and it loads Prefabs/UI/root_group_result_Solvitra_layout_root.
		/// </summary>
		protected static GameObject root_ENVSION_result_layout_root = null;		// ミッション結果(団体版Solvitra)
		/// <summary>
		/// This is stored under "root_solvitra_quest_conv_log_layout_root", which is the name to
		/// pass to GetPrefab, Exist and Clear.
		/// </summary>
		protected static GameObject root_ENVSION_talkLog_layout_root = null;		// 属性選択するクリア後にNPCとの対話ログ確認
		////////////////////////////////////////////////////////////////////////
		////////////////////////////d////< 保護者、端末側共通POPUP カテゴリ>/////////////////////////
		// 保護者、端末側共通POPUP
		protected static GameObject root_LoginPopup = null; // ログインPOPUP
		/// <summary>
		/// This is registered under "solvitra_PW_forgotl_popup" rather than under the field name,
		/// so that is the file loaded from Prefabs/UI/.
		/// </summary>
		protected static GameObject root_PW_forgotl_popup = null; // PW忘れた方メールPOPup
		protected static GameObject changeAccount_popup = null; // アカウント変更POPup
		/// <summary>
		/// This is registered under "LogOutPopup". Passing the field name instead would hit
		/// GetPrefab's not-found branch and return null.
		/// </summary>
		protected static GameObject logOut_popup = null; // ログアウトPOPup
		/// <summary>
		/// This is registered under "OrganizationUserInputPopUp". Lookups are case-sensitive, so
		/// this exact capitalisation is required.
		/// </summary>
		protected static GameObject organizationUserInput_popUp = null; // OrganizationID入力POPup
		/// <summary>
		/// This is registered under "solvitra_organizationregistconfirm", without the _popUp ending
		/// the field carries.
		/// </summary>
		protected static GameObject solvitra_organizationregistconfirm_popUp = null;	// solvitra_組織確認ポップアップ
		protected static GameObject solvitra_registconfirm_popup = null;	// solvitra_登録確認ポップアップ
		protected static GameObject root_material_add_layout_root = null;	//  教材追加表示
		////////////////////////////////////////////////////////////////////////////////////
		protected static GameObject root_loginbonus_layout_root = null;	// エンビジョン_ロングインボーナス
		/// <summary>
		/// Fields from here go into one of the two dictionaries. Most go into m_prefabsDict.
		/// oth_factory_select_list_layout_root, and everything from oth_item_list_layout_root down
		/// to root_playvoice_layout_root, go into m_commonPrefabsDict, which decides whether
		/// GetPrefab or GetCommonPrefab accepts the key.
		/// </summary>
		protected static GameObject root_home_layout_root = null;    // ホーム
		protected static GameObject root_header_layout_root = null;  // ヘッダー
		protected static GameObject root_common_bg_layout_root = null;
		protected static GameObject root_inventory_layout_root = null;
		protected static GameObject oth_edit_list_tab_layout_root = null;
		protected static GameObject oth_factory_select_layout_root = null;
		/// <summary>
		/// This entry is registered in m_commonPrefabsDict, so it must be fetched with
		/// GetCommonPrefab. GetPrefab logs it as not found and returns null, and Exist reports
		/// false for it.
		/// </summary>
		protected static GameObject oth_factory_select_list_layout_root = null;
		protected static GameObject root_factory_play_anim_layout_root = null;
		protected static GameObject root_study_select_layout_root = null;
		protected static GameObject oth_common_select_layout_root = null;
		protected static GameObject root_story_select_layout_root = null;
		protected static GameObject root_episode_select_layout_root = null;
		protected static GameObject root_training_select_layout_root = null;
		protected static GameObject root_minigame_select_layout_root = null;
		protected static GameObject root_special_select_layout_root = null;
		protected static GameObject oth_select_list_layout_root = null;
		protected static GameObject oth_common_select_quest_layout_root = null;
		/// <summary>
		/// oth_study_select_list00 through 07 are eight separate keys, each loading its own prefab
		/// file. For example, 03 loads Prefabs/UI/oth_study_select_list03_layout_root. GetPrefab
		/// keeps at most one instance for each of them.
		/// </summary>
		protected static GameObject oth_study_select_list00_layout_root = null;
		protected static GameObject oth_study_select_list01_layout_root = null;
		protected static GameObject oth_study_select_list02_layout_root = null;
		protected static GameObject oth_study_select_list03_layout_root = null;
		protected static GameObject oth_study_select_list04_layout_root = null;
		protected static GameObject oth_study_select_list05_layout_root = null;
		protected static GameObject oth_study_select_list06_layout_root = null;
		protected static GameObject oth_study_select_list07_layout_root = null;
		protected static GameObject root_sayit_book_layout_root = null;
		
		protected static GameObject root_menu_layout_root = null;
		protected static GameObject root_setting_layout_root = null;
		protected static GameObject root_common_input_layout_root = null;
		protected static GameObject root_common_text_layout_root = null;
		protected static GameObject root_charges_layout_root = null;
		protected static GameObject root_handover_password_layout_root = null;
		protected static GameObject root_map_layout_root = null;

		protected static GameObject oth_view_layout_root = null;
		protected static GameObject oth_edit_frame_layout_root = null;
		protected static GameObject oth_edit_detail_layout_root = null;
		protected static GameObject oth_edit_footer_layout_root = null;
		protected static GameObject root_edit_base_layout_root = null;
		protected static GameObject root_mission_layout_root = null;
		protected static GameObject root_guild01_layout_root = null;
		protected static GameObject root_guild_establish_layout_root = null;		// ギルド設立
		protected static GameObject root_guild_code_layout_root = null;				// ギルド参加コード作成
		protected static GameObject root_guild02_layout_root = null;
		protected static GameObject root_guild03_layout_root = null;					// ギルド参加コード入力
		protected static GameObject root_guild04_layout_root = null;
		protected static GameObject root_guild_info_layout_root = null;			// ギルド情報（参加）
		protected static GameObject root_guild05_layout_root = null;
		protected static GameObject root_guild06_layout_root = null;
		protected static GameObject root_news_layout_root = null;
		protected static GameObject root_presentbox_layout_root = null;

		protected static GameObject root_friend_layout_root = null;
		protected static GameObject root_study_chart_layout_root = null;
		protected static GameObject root_record_layout_root = null;
		protected static GameObject root_record_history_layout_root = null;
		protected static GameObject root_vocabulary_book_layout_root = null;
		protected static GameObject root_sentence_book_layout_root = null;
		protected static GameObject root_collections_layout_root = null;
		protected static GameObject root_profile_layout_root = null;

		/// <summary>
		/// Loading, result and title layouts below all live in m_prefabsDict. Each key therefore
		/// maps to one shared instance that stays alive until one of the clear methods is called
		/// with that key.
		/// </summary>
		protected static GameObject root_loading_trans_layout_root = null;
		protected static GameObject root_loading_mini_layout_root = null;
		protected static GameObject root_place_title_layout_root = null;
		protected static GameObject root_sayit_layout_root = null;
		protected static GameObject root_touch_to_start_layout_root = null;
		protected static GameObject oth_common_tex_mic_layout_root = null;
		/// <summary>
		/// This is a separate key from oth_common_tex_mic_layout_root. Both can exist at once as
		/// two distinct cached instances, each loaded from its own prefab file.
		/// </summary>
		protected static GameObject oth_common_tex_mic_layout_root2 = null;
		protected static GameObject root_quest_conv_log_layout_root = null;
		protected static GameObject oth_message_layout_root = null;
		protected static GameObject root_quest_end_anim_layout_root = null;
		protected static GameObject root_quest_result_layout_root = null;
		protected static GameObject root_guild_result_layout_root = null;
		protected static GameObject root_oppt_result_layout_root = null;
		protected static GameObject root_minigame_result_layout_root = null;
		protected static GameObject root_minigame_result2_layout_root = null;
		protected static GameObject root_q_answer_layout_root = null;
		protected static GameObject root_grid_light_layout_root = null;
		protected static GameObject oth_menu_bt_list_layout_root = null;
		protected static GameObject root_title_layout_root = null;
		protected static GameObject oth_record_list_all_layout_root = null;
		protected static GameObject oth_r_history_list_layout_root = null;
		protected static GameObject root_popup_support_layout_root = null;

		protected static GameObject oth_pic_book_set_layout_root = null;
		protected static GameObject oth_quest_result_oppt_list_layout_root = null;
		protected static GameObject oth_mission_list_layout_root = null;
		protected static GameObject oth_charges_info_layout_root = null;
		protected static GameObject root_q_board_layout_root = null;
		protected static GameObject root_quest_select_layout_root = null;
		protected static GameObject root_sentence_pop_layout_root = null;
		protected static GameObject root_popup_support_cont04_layout_root = null;
		protected static GameObject root_popup_support_cont01_layout_root = null;
		protected static GameObject root_story_layout_root = null;
		protected static GameObject root_loading_layout_root = null;

		protected static GameObject oth_sound_layout_root = null;
		protected static GameObject oth_voice_layout_root = null;
		protected static GameObject oth_other_layout_root = null;
		protected static GameObject oth_mic_layout_root = null;
		protected static GameObject oth_moji_select_list_layout_root = null;
		protected static GameObject oth_g_l_quest00_layout_root = null;
		protected static GameObject oth_g_l_mission00_layout_root = null;
		protected static GameObject oth_g_l_guild00_layout_root = null;
		protected static GameObject oth_g_l_quest01_layout_root = null;
		protected static GameObject root_factory_play_res_layout_root = null;
		protected static GameObject oth_factory_interior_list_set_layout_root = null;
		protected static GameObject root_00_01_00_layout_root = null;

		protected static GameObject root_minichara_layout_root = null;
		protected static GameObject root_00_02_00_layout_root = null;
		protected static GameObject root_balloon_00_layout_root = null;
		protected static GameObject root_00_02_01_layout_root = null;

		protected static GameObject root_01_01_00_layout_root = null;
		protected static GameObject root_00_01_01_layout_root = null;
		protected static GameObject oth_presentbox_list_layout_root = null;

		protected static GameObject root_popup_support_cont02_layout_root = null;

		protected static GameObject oth_handover_check_layout_root = null;
		protected static GameObject oth_contact_layout_root = null;//  連絡先
		protected static GameObject oth_handover_input_layout_root = null;
		protected static GameObject item_get_base_list_layout_root = null;
		protected static GameObject root_popup_support_cont03_layout_root = null;

		protected static GameObject oth_sentence_pop_list_l_layout_root = null;
		protected static GameObject oth_sentence_pop_list_layout_root = null;
		protected static GameObject oth_edit_myset_list_layout_root = null;

		protected static GameObject root_training_layout_root = null;

		/// <summary>
		/// From here to oth_time_limit_layout_root every field belongs to m_commonPrefabsDict. Each
		/// GetCommonPrefab call with one of these keys instantiates a new copy rather than reusing
		/// the stored one.
		/// </summary>
		protected static GameObject oth_item_list_layout_root = null;
		protected static GameObject oth_inventory_item_list_layout_root = null;
		protected static GameObject oth_inventory_icon_list_layout_root = null;
		protected static GameObject oth_bt_tab_s_list_layout_root = null;

		protected static GameObject oth_friend_list_layout_root = null;
		protected static GameObject oth_friend_list_activity_layout_root = null;
		protected static GameObject oth_training_list_layout_root = null;
		protected static GameObject oth_role_play_list_layout_root = null;
		protected static GameObject oth_scene_list_layout_root = null;
		protected static GameObject oth_topic_list_layout_root = null;
		protected static GameObject oth_news_list_layout_root = null;
		protected static GameObject oth_g_l_member00_layout_root = null;
		protected static GameObject oth_study_chart_list_m_layout_root = null;
		protected static GameObject oth_study_chart_list_s_layout_root = null;
		protected static GameObject oth_record_list_mode_layout_root = null;
		protected static GameObject oth_record_list_btn_layout_root = null;
		protected static GameObject oth_tbl_new_layout_root = null;
		protected static GameObject oth_tbl_lock_layout_root = null;
		protected static GameObject oth_tbl_badge_layout_root = null;
		protected static GameObject oth_top_btn_layout_root = null;
		protected static GameObject oth_list_ctrl_layout_root = null;
		protected static GameObject oth_time_limit_layout_root = null;

		/// <summary>
		/// Despite the root_ prefix, this one is in m_commonPrefabsDict. Each GetCommonPrefab call
		/// makes a new copy, and GetPrefab rejects the key.
		/// </summary>
		protected static GameObject root_playvoice_layout_root = null;


		/// <summary>
		/// These popup sizes are distinct keys in m_prefabsDict. Showing the small and the large
		/// popup at the same time means two cached instances, each cleared separately.
		/// </summary>
		protected static GameObject root_popup_s_layout_root = null;
		protected static GameObject root_popup_m_layout_root = null;
		protected static GameObject root_popup_l_layout_root = null;
		protected static GameObject root_popup_num_layout_root = null;
		protected static GameObject root_popup_quest_detail_layout_root = null;
		protected static GameObject root_popup_quest_detail_group_layout_root = null;
		protected static GameObject root_popup_quest_detail_guild_layout_root = null;
		protected static GameObject root_charge_layout_root = null;
		protected static GameObject root_popup_item_detail_layout_root = null;
		protected static GameObject root_popup_store_select_layout_root = null;
		protected static GameObject root_popup_full_layout_root = null;


		protected static GameObject root_popup_s_Download_layout_root = null;  // Dounloadショートポップアップ
		/// <summary>
		/// The four error and empty popup fields are registered under keys that differ from their
		/// names. For example, this one is stored under "solvitra_error_small_popup", which is the
		/// file loaded from Prefabs/UI/.
		/// </summary>
		protected static GameObject root_popup_solvitra_error_small = null;
		protected static GameObject root_popup_solvitra_error_large = null;
		protected static GameObject root_popup_solvitra_empty_small_popup = null;
		protected static GameObject root_popup_solvitra_empty_midium_popup = null;
		////////////////////////////////////////////////////////////////////////////////////
		/// 保護者、端末側　  Solvitra　専⽤　POPUP
		protected static GameObject solvitra_blackfilter = null; // 保護者、端末側　  Solvitra　専⽤　背景pop　
		/// <summary>
		/// The Solvitra popups from here are registered under keys identical to their field names,
		/// except solvitra_BeforeLogin_ok at the end of this block.
		/// </summary>
		protected static GameObject solvitra_download_start_popup = null; // danloudpopup
		protected static GameObject solvitra_home_inquiry = null;
		protected static GameObject solvitra_home_normallogin_privacypolicy = null;
		protected static GameObject solvitra_home_ok_medium = null; //  保護者、端末側　  Solvitra　専⽤　OKpop
		protected static GameObject solvitra_home_ok_medium2 = null; //OKpop2
		protected static GameObject solvitra_home_ok_small = null;
		protected static GameObject solvitra_home_ok_variable = null;
		protected static GameObject solvitra_home_okcancel_large = null;
		protected static GameObject solvitra_home_okcancel_medium = null;
		protected static GameObject solvitra_home_okcancel_small = null;
		protected static GameObject solvitra_home_okcancel_small2 = null;
		protected static GameObject solvitra_home_purchase = null;
		protected static GameObject solvitra_home_purchase_restore = null;
		protected static GameObject solvitra_home_support = null;
		protected static GameObject solvitra_home_transition = null;
		protected static GameObject solvitra_home_transition_handovercheck = null;
		protected static GameObject solvitra_home_userregistration = null;
		protected static GameObject solvitra_teachingmaterial_list = null;
		protected static GameObject solvitra_mypage_studentcodechange = null;		// 団体コード認証
		protected static GameObject solvitra_mypage_usernamechange = null;			// ユーザーネーム編集のポップアップ
		protected static GameObject solvitra_loading_fade = null;
		protected static GameObject solvitra_loading_nowloading = null;
		protected static GameObject solvitra_news = null;  // ニュース
		protected static GameObject solvitra_ok_medium = null;  //ミディアム->新OKpop
		protected static GameObject solvitra_okcancel_small = null; //スモールsmall->新ポップ
		protected static GameObject solvitra_okcancel_blue_small = null;
		protected static GameObject okcancel_materialadd = null;	// 教材追加意味判定
		protected static GameObject class_change_popup = null;		//  クラス切り替え
		protected static GameObject solvitra_org_camerasetting = null;	// カメラ修正
		protected static GameObject solvitra_study_portal = null;		// 学習ポータル
		protected static GameObject solvitra_study_retire = null;		// 退会
		protected static GameObject solvitra_speech_okcancel_small = null;		// 注意
		protected static GameObject solvitra_AIConversation_end = null;			// AI会話終了
		/// <summary>
		/// This is registered under "solvitra_group_login_before_popup". Callers must use that
		/// string; the field's name is not a valid key.
		/// </summary>
		protected static GameObject solvitra_BeforeLogin_ok = null;			// ログインOKポップアップ
		////////////////////////////////////////////////////////////////////////
		////Dictionaryリソース変数
		protected static Dictionary<string, GameObject> m_prefabsDict = new Dictionary<string, GameObject>() {
		{ "root_loginbonus_layout_root",	root_loginbonus_layout_root }, //ログインボーナス
		{ "root_group_login_layout_root",	root_group_login_layout_root }, //グループログイン
		{ "root_group_login_class_layout_root",	root_group_login_class_layout_root }, //グループログイン・クラス選択
		{ "oth_code_layout_root",	oth_code_layout_root }, // ログイン団体コード入力
		{ "oth_code_check_layout_root",	oth_code_check_layout_root }, // ログインID確認
		{ "root_home_layout_root",	root_home_layout_root }, //ホーム
		{ "root_header_layout_root",	root_header_layout_root }, //ヘッダー
		{ "root_common_bg_layout_root",	root_common_bg_layout_root }, //共通背景
		{ "root_inventory_layout_root",	root_inventory_layout_root }, //インべンドリー
		{ "oth_edit_list_tab_layout_root",	oth_edit_list_tab_layout_root }, //エデットリスト
		{ "oth_factory_select_layout_root",	oth_factory_select_layout_root }, //ファクトリーセレク
		{ "root_factory_play_anim_layout_root",	root_factory_play_anim_layout_root }, //アニメー
		{ "root_factory_play_res_layout_root",	root_factory_play_res_layout_root }, //プレイーリス
		{ "root_study_select_layout_root",	root_study_select_layout_root }, //スタデースレ
		{ "oth_common_select_layout_root",	oth_common_select_layout_root }, //共通セレク
		{ "root_story_select_layout_root",	root_story_select_layout_root }, //ストーリー
		{ "root_episode_select_layout_root",	root_episode_select_layout_root }, //エピソードセレ
		{ "root_training_select_layout_root",	root_training_select_layout_root }, //トレーニング
		{ "root_minigame_select_layout_root",	root_minigame_select_layout_root }, //ミニゲームセ
		{ "root_special_select_layout_root",	root_special_select_layout_root }, //スペシャルセ
		{ "oth_study_select_list00_layout_root",	oth_study_select_list00_layout_root }, //研究室セレクトリス00
		{ "oth_study_select_list01_layout_root",	oth_study_select_list01_layout_root }, //研究室セレクトリス01
		{ "oth_study_select_list02_layout_root",	oth_study_select_list02_layout_root }, //研究室セレクトリス02
		{ "oth_study_select_list03_layout_root",	oth_study_select_list03_layout_root }, //研究室セレクトリス03
		{ "oth_study_select_list04_layout_root",	oth_study_select_list04_layout_root }, //研究室セレクトリス04
		{ "oth_study_select_list05_layout_root",	oth_study_select_list05_layout_root }, //研究室セレクトリス05
		{ "oth_study_select_list06_layout_root",	oth_study_select_list06_layout_root }, //研究室セレクトリス06
		{ "oth_study_select_list07_layout_root",	oth_study_select_list07_layout_root }, //研究室セレクトリス07
		{ "oth_select_list_layout_root",	oth_select_list_layout_root }, //セレクトリス
		{ "oth_common_select_quest_layout_root",	oth_common_select_quest_layout_root }, //共通クエストセレ
		{ "root_sayit_book_layout_root",	root_sayit_book_layout_root }, //言い回しブ
		{ "root_menu_layout_root",	root_menu_layout_root }, //メニュ
		{ "root_setting_layout_root",	root_setting_layout_root }, //設定
		{ "root_common_input_layout_root",	root_common_input_layout_root }, //共通インプッ
		{ "root_common_text_layout_root",	root_common_text_layout_root }, //共通テキス
		{ "root_charges_layout_root",	root_charges_layout_root }, //チャージ
		{ "root_handover_password_layout_root",	root_handover_password_layout_root }, //引引継ぎ
		{ "root_map_layout_root",	root_map_layout_root }, //マッ
		{ "oth_view_layout_root",	oth_view_layout_root }, //ビュ
		{ "oth_edit_frame_layout_root",	oth_edit_frame_layout_root }, //編集フレ
		{ "oth_edit_detail_layout_root",	oth_edit_detail_layout_root }, //編集詳
		{ "oth_edit_footer_layout_root",	oth_edit_footer_layout_root }, //編集
		{ "root_edit_base_layout_root",	root_edit_base_layout_root }, //編集ベー
		{ "root_mission_layout_root",	root_mission_layout_root }, //ミッ
		{ "root_guild01_layout_root",	root_guild01_layout_root }, //ギルド01
		{ "root_guild_establish_layout_root",	root_guild_establish_layout_root }, //ギルド設立
		{ "root_guild_code_layout_root",	root_guild_code_layout_root }, //ギルドコード発行
		{ "root_guild02_layout_root",	root_guild02_layout_root }, //ギル
		{ "root_guild03_layout_root",	root_guild03_layout_root }, //ギル
		{ "root_guild04_layout_root",	root_guild04_layout_root }, //ギル
		{ "root_guild_info_layout_root",	root_guild_info_layout_root }, //ギル
		{ "root_guild05_layout_root",	root_guild05_layout_root }, //ギル
		{ "root_guild06_layout_root",	root_guild06_layout_root }, //ギル
		{ "root_news_layout_root",	root_news_layout_root }, //ニュー
		{ "root_presentbox_layout_root",	root_presentbox_layout_root }, //プレゼントボック
		{ "root_friend_layout_root",	root_friend_layout_root }, //フレン
		{ "root_study_chart_layout_root",	root_study_chart_layout_root }, //研究室チャー
		{ "root_record_layout_root",	root_record_layout_root }, //記
		{ "root_record_history_layout_root",	root_record_history_layout_root }, //記録ヒストリ
		{ "root_vocabulary_book_layout_root",	root_vocabulary_book_layout_root }, //単語ブッ
		{ "root_sentence_book_layout_root",	root_sentence_book_layout_root }, //文章ブッ
		{ "root_collections_layout_root",	root_collections_layout_root }, //コレクショ
		{ "root_profile_layout_root",	root_profile_layout_root }, //プロフィー
		{ "root_popup_s_layout_root",	root_popup_s_layout_root }, //ポップアップ（小)
		{ "root_popup_m_layout_root",	root_popup_m_layout_root }, //ポップアップ（中)
		{ "root_popup_l_layout_root",	root_popup_l_layout_root }, //ポップアップ（大)
		{ "solvitra_error_small_popup",	root_popup_solvitra_error_small }, //ポップアップSolvitraError
		{ "solvitra_error_large_popup",	root_popup_solvitra_error_large }, //外国人向け
		{ "solvitra_empty_small_popup",	root_popup_solvitra_empty_small_popup }, //空白ポップアップ
		{ "solvitra_empty_midium_popup",	root_popup_solvitra_empty_midium_popup }, // ポップアップ_空白中
		{ "root_popup_num_layout_root",	root_popup_num_layout_root }, // ポップアップ_番号
		{ "root_popup_quest_detail_layout_root",	root_popup_quest_detail_layout_root }, //クエ
		{ "root_popup_quest_detail_group_layout_root",	root_popup_quest_detail_group_layout_root }, //クエ
		{ "root_popup_quest_detail_guild_layout_root",	root_popup_quest_detail_guild_layout_root }, // クエ
		{ "root_charge_layout_root",	root_charge_layout_root }, //チャ
		{ "root_popup_item_detail_layout_root",	root_popup_item_detail_layout_root }, // ポップ
		{ "root_popup_store_select_layout_root",	root_popup_store_select_layout_root }, //ポップア
		{ "root_popup_full_layout_root",	root_popup_full_layout_root }, //真っ
		{ "solvitra_download_start_popup",	solvitra_download_start_popup }, // ダウンロードスタート
		{ "solvitra_blackfilter",	solvitra_blackfilter }, // 保護者、端末側　  Solvitra　専⽤　背景pop　
		{ "solvitra_home_inquiry",	solvitra_home_inquiry }, // 保護者、端末側　  Solvitra　専⽤　pop
		{ "solvitra_home_normallogin_privacypolicy",	solvitra_home_normallogin_privacypolicy }, // pop
		{ "solvitra_home_ok_medium",	solvitra_home_ok_medium }, // 保護者、端末側　  Solvitra　専⽤　okpop
		{ "solvitra_home_ok_medium2",	solvitra_home_ok_medium2 }, //  保護者、端末側　  Solvitra　専⽤　 okpop2
		{ "solvitra_home_ok_small",	solvitra_home_ok_small }, // okpop3
		{ "solvitra_home_ok_variable",	solvitra_home_ok_variable }, // okpop4
		{ "solvitra_home_okcancel_large",	solvitra_home_okcancel_large }, // okpop
		{ "solvitra_home_okcancel_medium",	solvitra_home_okcancel_medium }, // okpop
		{ "solvitra_home_okcancel_small",	solvitra_home_okcancel_small }, // okpop
		{ "solvitra_home_okcancel_small2",	solvitra_home_okcancel_small2 }, // okpop
		{ "solvitra_home_purchase",	solvitra_home_purchase }, // 保護者、端末側　  Solvitra　専⽤　
		{ "solvitra_home_purchase_restore",	solvitra_home_purchase_restore }, // 保護者、端末側　  Solvitra　専⽤　
		{ "solvitra_home_support",	solvitra_home_support }, // 保護者、端末側　  Solvitra　専⽤　
		{ "solvitra_home_transition",	solvitra_home_transition }, // 保護者、端末側　  Solvitra　専⽤　
		{ "solvitra_home_transition_handovercheck",	solvitra_home_transition_handovercheck }, 
		{ "solvitra_home_userregistration",	solvitra_home_userregistration }, 
		{ "solvitra_teachingmaterial_list",	solvitra_teachingmaterial_list }, // 保護者、端末側　  Solvitra　専⽤　
		{ "solvitra_mypage_studentcodechange",	solvitra_mypage_studentcodechange }, // 保護者、端末側　  Solvitra　専⽤　団体コード変更
		{ "solvitra_mypage_usernamechange",	solvitra_mypage_usernamechange }, // 保護者、端末側　  Solvitra　専⽤　ユーザーネーム編集
		{ "solvitra_loading_fade",	solvitra_loading_fade }, // 保護者、端末側　  Solvitra　専⽤　lo
		{ "solvitra_loading_nowloading",	solvitra_loading_nowloading }, // noloading
		{ "solvitra_news",	solvitra_news }, // ニュースの
		{ "solvitra_ok_medium",	solvitra_ok_medium }, // 新OKpop
		{ "solvitra_okcancel_small",	solvitra_okcancel_small }, // オケポップ
		{ "solvitra_okcancel_blue_small",	solvitra_okcancel_blue_small },
		{ "okcancel_materialadd",	okcancel_materialadd },	// 教材追加ポップアップ
		{ "class_change_popup",	class_change_popup }, // クラス
		{ "solvitra_org_camerasetting",	solvitra_org_camerasetting }, // カメラ修正
		{ "solvitra_study_portal",	solvitra_study_portal }, // 学習ポータル
		{ "solvitra_study_retire",	solvitra_study_retire }, // 退会
		{ "solvitra_speech_okcancel_small",	solvitra_speech_okcancel_small }, // 注意
		{ "solvitra_AIConversation_end",	solvitra_AIConversation_end }, // AI会話終了
		{ "solvitra_group_login_before_popup",	solvitra_BeforeLogin_ok }, // ログインOKポップアップ
		{ "root_popup_s_Download_layout_root",	root_popup_s_Download_layout_root }, //download（ポップアップ）
		{ "root_sayit_layout_root",	root_sayit_layout_root }, //スロースクロ
		{ "root_touch_to_start_layout_root",	root_touch_to_start_layout_root }, // タッチトティスター
		{ "oth_common_tex_mic_layout_root",	oth_common_tex_mic_layout_root }, //コモンテクスマイ
		{ "oth_common_tex_mic_layout_root2",	oth_common_tex_mic_layout_root2 }, //コモンテクスマイ2
		{ "root_place_title_layout_root",	root_place_title_layout_root }, //プレスタイト
		{ "root_quest_conv_log_layout_root",	root_quest_conv_log_layout_root }, //クエストコンバー
		{ "oth_message_layout_root",	oth_message_layout_root }, //メッセー
		{ "root_quest_end_anim_layout_root",	root_quest_end_anim_layout_root }, //クエストエン
		{ "root_quest_result_layout_root",	root_quest_result_layout_root }, // ミッション結果確認(個人版)
		{ "root_guild_result_layout_root",	root_guild_result_layout_root }, //ギルド結
		{ "root_oppt_result_layout_root",	root_oppt_result_layout_root }, //対戦相手結果
		{ "root_minigame_result_layout_root",	root_minigame_result_layout_root }, //ミニゲームリザル
		{ "root_minigame_result2_layout_root",	root_minigame_result2_layout_root }, //ミニゲームリザル
		{ "root_loading_trans_layout_root",	root_loading_trans_layout_root }, //ロデティング
		{ "root_loading_mini_layout_root",	root_loading_mini_layout_root }, //ロデティングミ
		{ "root_q_answer_layout_root",	root_q_answer_layout_root }, //クエ
		{ "root_home_2_layout_root",	root_home_2_layout_root }, // ホーム2
		{ "root_group_result_layout_root",	root_group_result_layout_root }, // ミッション結果(団体版)
		{ "root_solvitra_home_layout_root",	root_solvitra_home_layout_root }, // エンビジョン　ホーム
		{ "root_group_result_Solvitra_layout_root",	root_ENVSION_result_layout_root }, // ミッション結果(団体版Solvitra)
		{ "root_solvitra_quest_conv_log_layout_root",	root_ENVSION_talkLog_layout_root }, // 属性選択するクリア後にNPCとの対話ログ確認
		{ "LoginPopup",	root_LoginPopup }, // ログインPOPUP
		{ "solvitra_PW_forgotl_popup",	root_PW_forgotl_popup }, // PW忘れた方メールPOPup
		{ "changeAccount_popup",	changeAccount_popup }, // アカウント変更POPup
		{ "LogOutPopup",	logOut_popup }, // ログアウトPOPup
		{ "OrganizationUserInputPopUp",	organizationUserInput_popUp }, // OrganizationID入力POPup
		{ "solvitra_organizationregistconfirm",	solvitra_organizationregistconfirm_popUp }, // solvitra_組織確認ポップアップ
		{ "solvitra_registconfirm_popup",	solvitra_registconfirm_popup }, // solvitra_登録確認ポップアップ
		{ "root_material_add_layout_root",	root_material_add_layout_root }, //  教材追加表示
		{ "root_grid_light_layout_root",	root_grid_light_layout_root }, //グリッ
		{ "oth_menu_bt_list_layout_root",	oth_menu_bt_list_layout_root }, //メニ
		{ "root_title_layout_root",	root_title_layout_root }, //タイ
		{ "oth_record_list_all_layout_root",	oth_record_list_all_layout_root }, //記録リス
		{ "oth_r_history_list_layout_root",	oth_r_history_list_layout_root }, //記録ヒストリ
		{ "root_popup_support_layout_root",	root_popup_support_layout_root }, //ポップ
		{ "oth_pic_book_set_layout_root",	oth_pic_book_set_layout_root }, //ピチブ
		{ "oth_quest_result_oppt_list_layout_root",	oth_quest_result_oppt_list_layout_root }, //クエスト
		{ "oth_mission_list_layout_root",	oth_mission_list_layout_root }, //ミッ
		{ "oth_charges_info_layout_root",	oth_charges_info_layout_root }, //チャ
		{ "root_q_board_layout_root",	root_q_board_layout_root }, //クエ
		{ "root_quest_select_layout_root",	root_quest_select_layout_root }, //クエ
		{ "root_sentence_pop_layout_root",	root_sentence_pop_layout_root }, //センテ
		{ "root_popup_support_cont04_layout_root",	root_popup_support_cont04_layout_root }, //ポップ
		{ "root_popup_support_cont01_layout_root",	root_popup_support_cont01_layout_root }, //ポップポッ
		{ "root_story_layout_root",	root_story_layout_root }, //ストー
		{ "root_loading_layout_root",	root_loading_layout_root }, //ロデ
		{ "oth_sound_layout_root",	oth_sound_layout_root }, //サウ
		{ "oth_voice_layout_root",	oth_voice_layout_root }, //ボイ
		{ "oth_other_layout_root",	oth_other_layout_root }, //その他
		{ "oth_mic_layout_root",	oth_mic_layout_root }, //マイク
		{ "oth_moji_select_list_layout_root",	oth_moji_select_list_layout_root }, //文字セ
		{ "oth_g_l_quest00_layout_root",	oth_g_l_quest00_layout_root }, //クエストグレー
		{ "oth_g_l_mission00_layout_root",	oth_g_l_mission00_layout_root }, //ミッショングレー
		{ "oth_g_l_guild00_layout_root",	oth_g_l_guild00_layout_root }, //ギルドグレー
		{ "oth_g_l_quest01_layout_root",	oth_g_l_quest01_layout_root }, //クエストグレー
		{ "oth_factory_interior_list_set_layout_root",	oth_factory_interior_list_set_layout_root }, //ファクトリーイン
		{ "root_00_01_00_layout_root",	root_00_01_00_layout_root }, //ミニ
		{ "root_minichara_layout_root",	root_minichara_layout_root }, //ミニ
		{ "root_00_02_00_layout_root",	root_00_02_00_layout_root }, //家具
		{ "root_balloon_00_layout_root",	root_balloon_00_layout_root }, //バルー
		{ "root_00_02_01_layout_root",	root_00_02_01_layout_root }, //家具
		{ "root_01_01_00_layout_root",	root_01_01_00_layout_root }, //パレット
		{ "root_00_01_01_layout_root",	root_00_01_01_layout_root }, //ミニ
		{ "oth_presentbox_list_layout_root",	oth_presentbox_list_layout_root }, //プレゼントボックスリスト
		{ "root_popup_support_cont02_layout_root",	root_popup_support_cont02_layout_root }, //ポップアップ
		{ "oth_handover_check_layout_root",	oth_handover_check_layout_root }, //引継確
		{ "oth_contact_layout_root",	oth_contact_layout_root }, //  連絡先
		{ "oth_handover_input_layout_root",	oth_handover_input_layout_root }, //引継入
		{ "item_get_base_list_layout_root",	item_get_base_list_layout_root }, //商品
		{ "root_popup_support_cont03_layout_root",	root_popup_support_cont03_layout_root }, //ポップアップを
		{ "oth_sentence_pop_list_l_layout_root",	oth_sentence_pop_list_l_layout_root }, //書き込み編
		{ "oth_sentence_pop_list_layout_root",	oth_sentence_pop_list_layout_root }, //センテ
		{ "oth_edit_myset_list_layout_root",	oth_edit_myset_list_layout_root }, //マイセット旗
		{ "root_training_layout_root",	root_training_layout_root }	//トレーニング
				
		};
		/// <summary>
		/// A collection initializer expands to Add calls, so each key may appear only once. A
		/// repeated key here or in m_prefabsDict throws when the class's static fields are first
		/// initialized, which makes the whole type unusable. Entries here are overwritten on every
		/// GetCommonPrefab call, unlike the create-once entries of m_prefabsDict.
		/// </summary>
		protected static Dictionary<string, GameObject> m_commonPrefabsDict = new Dictionary<string, GameObject>() {
				{ "oth_item_list_layout_root",	oth_item_list_layout_root }, //アイテム
				{ "oth_inventory_item_list_layout_root",	oth_inventory_item_list_layout_root }, //インベントリー
				{ "oth_inventory_icon_list_layout_root",	oth_inventory_icon_list_layout_root }, //アイテム
				{ "oth_bt_tab_s_list_layout_root",	oth_bt_tab_s_list_layout_root }, //タブボタンスモール
				{ "oth_factory_select_list_layout_root",	oth_factory_select_list_layout_root }, // 工場セレ
				{ "oth_friend_list_layout_root",	oth_friend_list_layout_root }, //フレンドリスト
				{ "oth_friend_list_activity_layout_root",	oth_friend_list_activity_layout_root }, //フレンドリストアクティ
				{ "oth_training_list_layout_root",	oth_training_list_layout_root }, //トレーニングリスト
				{ "oth_role_play_list_layout_root",	oth_role_play_list_layout_root }, // ロールプレイ
				{ "oth_scene_list_layout_root",	oth_scene_list_layout_root }, // シーンリスト
				{ "oth_topic_list_layout_root",	oth_topic_list_layout_root }, //トピックリスト
				{ "oth_g_l_member00_layout_root",	oth_g_l_member00_layout_root }, //団体メンバーリスト
				{ "oth_news_list_layout_root",	oth_news_list_layout_root }, //ニュー
				{ "oth_study_chart_list_m_layout_root",	oth_study_chart_list_m_layout_root }, //研究室チャー
				{ "oth_study_chart_list_s_layout_root",	oth_study_chart_list_s_layout_root }, //研究室チャー
				{ "oth_record_list_mode_layout_root",	oth_record_list_mode_layout_root }, //記録リストモー
				{ "oth_record_list_btn_layout_root",	oth_record_list_btn_layout_root }, //記録
				{ "oth_tbl_new_layout_root",	oth_tbl_new_layout_root }, //テーブル
				{ "oth_tbl_lock_layout_root",	oth_tbl_lock_layout_root }, //テーブル
				{ "oth_tbl_badge_layout_root",	oth_tbl_badge_layout_root }, //テーブル
				{ "oth_top_btn_layout_root",	oth_top_btn_layout_root }, //トップボタン
				{ "oth_list_ctrl_layout_root",	oth_list_ctrl_layout_root }, //リストコント
				{ "oth_time_limit_layout_root",	oth_time_limit_layout_root }, //タ

				{ "root_playvoice_layout_root",	root_playvoice_layout_root }  // プレイボイスリスト

		};




		/// <summary>
		/// プレハブをゲームオブジェクトに加えて返す。
		/// </summary>
		public static GameObject GetPrefab(string key, Transform parentTran = null) {

			// Only keys already listed in m_prefabsDict can be used. An unlisted name falls
			// through to the log and a null result, so a new screen needs its entry added above
			// before it can be loaded.
			if (m_prefabsDict.ContainsKey(key)) {
				// Unity's overloaded == also treats an instance destroyed elsewhere as null. Such
				// an entry is reloaded here rather than returned as a dead object.
				if (m_prefabsDict[key] == null) {
					// Resources.Load takes the path without extension, so key
					// root_home_layout_root loads Prefabs/UI/root_home_layout_root. If no such
					// prefab exists, Load returns null, Instantiate throws and the entry stays
					// null. The new instance starts at the scene root until reparented below.
					m_prefabsDict[key] = Instantiate(Resources.Load<GameObject>(RESOURCE_PATH + key));
				} else {
					// A repeat call for the same key returns the same instance, not a copy. Two
					// callers asking for one key therefore share and both modify one object.
					Debug.Log("既にある " + key + " を返す");
				}

				// This also runs for cached instances, so every call that passes a parent moves
				// the shared object under it. With worldPositionStays false, the object keeps its
				// current local position, rotation and scale instead of its world placement.
				if (parentTran != null) {
					m_prefabsDict[key].transform.SetParent(parentTran, false);
				}

				// The returned object stays registered in the cache. Destroying it directly,
				// rather than through Clear, leaves an entry that Unity's == reports as null, and
				// that entry is refilled on the next call.
				return m_prefabsDict[key];
			} else {

				// Only an unknown key reaches this branch. A missing prefab file throws in
				// Instantiate above instead of ending up here.
				Debug.Log("["+key+"] のプレハブが見つからない");
			}

			return null;
		}


		/// <summary>
		/// プレハブをゲームオブジェクトに加えて返す(リストのアイテム専用)。
		/// </summary>
		public static GameObject GetCommonPrefab(string key, Transform parentTran = null) {

			// Unlike GetPrefab, this never reuses the entry: each call instantiates a new copy and
			// overwrites the stored reference. After three calls for oth_item_list_layout_root the
			// dictionary holds only the third copy, and the first two remain in the scene
			// unreferenced by this cache.
			if (m_commonPrefabsDict.ContainsKey(key)) {
				// As in GetPrefab, a missing prefab makes Instantiate throw, so a null return from
				// this method only ever means an unknown key.
				m_commonPrefabsDict[key] = Instantiate(Resources.Load<GameObject>(RESOURCE_PATH + key));
				// Without a parent, the copy is left at the scene root, where ListClear can still
				// destroy it if it is the newest for its key.
				if (parentTran != null) {
					m_commonPrefabsDict[key].transform.SetParent(parentTran, false);
				}
				return m_commonPrefabsDict[key];
			}
			return null;
		}

		//オリジナルを返す
		public static GameObject GetOriginalPrefab(string key) {
			// The same key list as GetCommonPrefab gates this, so keys from m_prefabsDict return
			// null here even if a prefab file with that name exists.
			if (m_commonPrefabsDict.ContainsKey(key)) {
				// This returns the loaded asset itself, not an instance, and leaves the dictionary
				// untouched; Resources.Load yields null when the file is missing. Changes made to
				// the result alter the in-memory asset rather than a scene object.
				return Resources.Load<GameObject>(RESOURCE_PATH + key);
			}
			return null;
		}



		/// <summary>
		/// 現存確認して結果をtrue/falseで返す。
		/// </summary>
		public static bool Exist(string key) {
			// Only m_prefabsDict is checked, so a key found only in m_commonPrefabsDict reports
			// false even while copies of it are in the scene.
			bool isExist = false;
			// Unity's == null also holds for a destroyed object. An instance destroyed outside
			// Clear therefore reports false here, matching GetPrefab's decision to reload it.
			if (m_prefabsDict.ContainsKey(key) && m_prefabsDict[key] != null) {
				isExist = true;
			}
			return isExist;
		}


		/// <summary>
		/// プレハブアイテムの消去
		/// </summary>
		public static void Clear(string key) {
			// Unknown keys and empty entries are ignored, so a second Clear for the same key does
			// nothing.
			if (m_prefabsDict.ContainsKey(key) && m_prefabsDict[key] != null) {

				// Destroy takes effect at the end of the current frame. The object is still
				// reachable by code running later in this frame, even though its entry is already
				// null.
				Destroy(m_prefabsDict[key].gameObject);
				// Emptying the entry makes the next GetPrefab for this key load and instantiate a
				// fresh copy instead of returning the destroyed one.
				m_prefabsDict[key] = null;
				//アセットアンロード
				Resources.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// ポップアップアイテムの消去
		/// </summary>
		public static void PopupClear(string key) {
			// The same guard as Clear applies: unknown keys and entries that are already null or
			// destroyed cause no Release calls and no asset unload.
			if (m_prefabsDict.ContainsKey(key) && m_prefabsDict[key] != null) {

				// A popup may carry PopupBase, Solvitra_PopupController, both or neither. Each one
				// found gets its Release call, PopupBase first.
				PopupBase pb;
				if (m_prefabsDict[key].TryGetComponent(out pb)) {
					pb.Release();
				}

				Solvitra_PopupController epb;
				if (m_prefabsDict[key].TryGetComponent(out epb)) {
					epb.Release();
				}

				// The entry is emptied whether or not either component was found. This method
				// never calls Destroy itself, so removing the object is left to the Release calls,
				// and the next GetPrefab for the key creates a new instance.
				m_prefabsDict[key] = null;

				//アセットアンロード
				Resources.UnloadUnusedAssets();
			}
		}

		/// <summary>
		/// 現存アイテム消去
		/// </summary>
		public static void AllClear() {
			// Iterating a copy of the keys means the loop doesn't enumerate the dictionary whose
			// entries it is reassigning.
			List<string> keys = new List<string>(m_prefabsDict.Keys);
			foreach (string key in keys) {
				// Entries already null, or destroyed elsewhere (which Unity's == treats as null),
				// are skipped, so no destroyed object is destroyed again.
				if (m_prefabsDict[key] != null) {
					Destroy(m_prefabsDict[key].gameObject);
					m_prefabsDict[key] = null;
				}
			}

			// List items are cleared before the single unload call below. ListClear itself never
			// calls Resources.UnloadUnusedAssets, so one call covers both caches.
			ListClear();

			//アセットアンロード
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// 現存リストアイテムの消去
		/// </summary>
		public static void ListClear() {
			
			// Only the newest copy per key is referenced here. Copies made by earlier
			// GetCommonPrefab calls for the same key are not destroyed by this loop.
			List<string> keys = new List<string>(m_commonPrefabsDict.Keys);
			foreach (string key in keys) {
				if (m_commonPrefabsDict[key] != null) {
					// As in Clear, destruction happens at the end of the frame, while the entry is
					// set to null immediately.
					Destroy(m_commonPrefabsDict[key].gameObject);
					m_commonPrefabsDict[key] = null;
				}
			}
		}

	}
}
