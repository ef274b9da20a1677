/*
 * Maps each home page type to the name of its layout prefab, then loads or clears page resources
 * through the ResourceAccessor base class by that name. GetPagePrefab looks the page up and hands
 * the name and parent transform to ResourceAccessor.GetPrefab. Clear removes the page's resource
 * by the same name and, for Inventory and Factory, some extra resources as well. Page types
 * without an entry are ignored by both methods.
 */
using Project.Home;
using System.Collections.Generic;
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// ページジャンプ用リソース取得用アクセサクラス
    /// </summary>
    public class ResourceAccessorForPageJump : ResourceAccessor
    {
        /// <summary>
        /// Built once when the class is first used; because the collection initializer calls Add,
        /// listing a page type twice would throw at that point. Many page types share one name, so
        /// loading any of them asks for the same prefab: every list page mapped to
        /// "oth_select_list_layout_root", Menu and Help, Option and MicSetting, Terms and License,
        /// View and FriendView.
        /// </summary>
        private static Dictionary<HomeManager.PageType, string> m_pageTypeDict = new Dictionary<HomeManager.PageType, string>
        {
            { HomeManager.PageType.Inventory, "root_inventory_layout_root" },

            { HomeManager.PageType.Factory, "oth_factory_select_layout_root" },
            { HomeManager.PageType.Study, "root_study_select_layout_root" },
            { HomeManager.PageType.Quest, "oth_common_select_layout_root" },
            { HomeManager.PageType.QuestSelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.SmallItemSelect, "oth_common_select_quest_layout_root" },
            { HomeManager.PageType.Story, "root_story_select_layout_root" },
            { HomeManager.PageType.EpisodeSelect, "root_episode_select_layout_root" },
            { HomeManager.PageType.Training, "root_training_select_layout_root" },
            { HomeManager.PageType.SayItSelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.SayItSelectPack, "oth_select_list_layout_root" },
            { HomeManager.PageType.SayItBookVocabulary, "root_sayit_book_layout_root" },
            { HomeManager.PageType.SayItBookSentence, "root_sayit_book_layout_root" },
            { HomeManager.PageType.SpeachTraining, "oth_select_list_layout_root" },
            { HomeManager.PageType.SpeachTrainingGenre, "oth_select_list_layout_root" },
            { HomeManager.PageType.SpeachTrainingSelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.SpeachTrainingTopic, "oth_select_list_layout_root" },
            { HomeManager.PageType.MiniLesson, "oth_select_list_layout_root" },
            { HomeManager.PageType.RolePlay, "oth_select_list_layout_root" },
            { HomeManager.PageType.RolePlaySelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.SpeakingCheck, "oth_select_list_layout_root" },
            { HomeManager.PageType.OPPT, "oth_select_list_layout_root" },
            { HomeManager.PageType.MiniGame, "root_minigame_select_layout_root" },
            { HomeManager.PageType.MiniGameSelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.MiniGameFGSelect, "oth_select_list_layout_root" },
            { HomeManager.PageType.MiniGameFGPattern, "oth_select_list_layout_root" },
            { HomeManager.PageType.MiniGameFGPack, "oth_select_list_layout_root" },
            { HomeManager.PageType.Special, "root_special_select_layout_root" },
            { HomeManager.PageType.SpecialSelect, "oth_select_list_layout_root" },

            { HomeManager.PageType.Menu, "root_menu_layout_root" },
            { HomeManager.PageType.Option, "root_setting_layout_root" },
            { HomeManager.PageType.MicSetting, "root_setting_layout_root" },
            { HomeManager.PageType.Contact, "root_common_input_layout_root" },
            { HomeManager.PageType.Terms, "root_common_text_layout_root" },
            { HomeManager.PageType.Help, "root_menu_layout_root" },
            { HomeManager.PageType.License, "root_common_text_layout_root" },
            { HomeManager.PageType.Purchase, "root_charges_layout_root" },
            { HomeManager.PageType.HandOverPassword, "root_handover_password_layout_root" },
            { HomeManager.PageType.Map, "root_map_layout_root" },

            { HomeManager.PageType.View, "oth_view_layout_root" },
            { HomeManager.PageType.FriendView, "oth_view_layout_root" },
            { HomeManager.PageType.Edit, "oth_edit_frame_layout_root" },
            { HomeManager.PageType.Mission, "root_mission_layout_root" },
            { HomeManager.PageType.Guild, "root_guild01_layout_root" },
            { HomeManager.PageType.GuildCreate, "root_guild_establish_layout_root" },
            { HomeManager.PageType.GuildCode, "root_guild_code_layout_root" },
            { HomeManager.PageType.OfficialGuild, "root_guild02_layout_root" },
            { HomeManager.PageType.GuildTop, "root_guild03_layout_root" },
            { HomeManager.PageType.GuildMember, "root_guild04_layout_root" },
            { HomeManager.PageType.GuildInfo, "root_guild_info_layout_root" },
            { HomeManager.PageType.GuildUnconfirm, "root_guild05_layout_root" },
            { HomeManager.PageType.GuildMission, "root_guild06_layout_root" },

            { HomeManager.PageType.News, "root_news_layout_root" },
            { HomeManager.PageType.Present, "root_presentbox_layout_root" },
            { HomeManager.PageType.Friend, "root_friend_layout_root" },
            { HomeManager.PageType.StudyChartMajor, "root_study_chart_layout_root" },
            { HomeManager.PageType.StudyChartMedium, "oth_select_list_layout_root" },
            { HomeManager.PageType.StudyChartSmall, "oth_select_list_layout_root" },
            { HomeManager.PageType.Record, "root_record_layout_root" },
            { HomeManager.PageType.History, "root_record_history_layout_root" },
            { HomeManager.PageType.Vocabulary, "root_vocabulary_book_layout_root" },
            { HomeManager.PageType.Sentence, "root_sentence_book_layout_root" },
            { HomeManager.PageType.Collections, "root_collections_layout_root" },
            { HomeManager.PageType.Profile, "root_profile_layout_root" },
        };

        /// <summary>
        /// Prefabの取得
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static GameObject GetPagePrefab(HomeManager.PageType key, Transform parentTran)
        {
            // A page type with no entry returns null instead of throwing, so callers have to
            // handle a null result.
            if(!m_pageTypeDict.ContainsKey(key)) {
                return null;
            }

            // The parent transform is passed through unchanged to ResourceAccessor.GetPrefab,
            // whose return value becomes the result.
            return ResourceAccessor.GetPrefab(m_pageTypeDict[key], parentTran);
        }

        //ページと共にデータをClear(Sprite対応)
        public static new void Clear(HomeManager.PageType key)
        {
            // Clearing goes by resource name, not by page, so clearing one page also clears the
            // name it shares with others; Clear(QuestSelect) passes the same
            // "oth_select_list_layout_root" as Clear(RolePlay).
            if(m_pageTypeDict.ContainsKey(key)) { //キーが存在するならClear実施
                ResourceAccessor.Clear(m_pageTypeDict[key]); //ページデータ削除

                //ページごとに追加削除
                switch (key)
                {
                    case HomeManager.PageType.Inventory:
                        ResourceAccessor.Clear("oth_edit_list_tab_layout_root"); //インベントリページの備考削除
                        break;

                    case HomeManager.PageType.Factory:
                        ResourceAccessor.Clear("root_factory_play_anim_layout_root"); //ラクガキのアニメページのデータ
                        ResourceAccessor.Clear("root_factory_play_res_layout_root"); //感想ページのデータ
                        break;
                }
            }
            else{
                // An unknown page type returns without clearing anything, including the extra
                // resources listed above.
                return ;
            }
        }
    }
}
