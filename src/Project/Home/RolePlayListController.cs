/*
 * One node in the role-play list. Setup stores the role-play type and ids, then Start finds child
 * components by hierarchy path, hooks the click handler and plays a per-type animation on each
 * view. Setup has to run before Start, because Setting reads m_nodeType there; without it the
 * default Non is used. A click writes the choice into PlayData and jumps to a page: a subcategory
 * id of 0 leads to category selection, and any other value leads to SpeakingCheck or OPPT
 * depending on the type.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Home
{
    /// <summary>
    /// アレスタ：ロールプレイ一覧 コントローラークラス
    /// </summary>
    public class RolePlayListController : PrefabObjectBase
    {
        private LayoutUGUIButton m_nodeButton;
        private UguiInfoComponent m_rolePlayViewTable;
        private PlayData.RolePlayType m_nodeType = PlayData.RolePlayType.Non;
        private int m_categoryId = 0;
        private int m_subCategoryId = 0;

        private void Start()
        {
            //アタッチしているコンポーネントを取得
            m_nodeButton = transform.Find("bt_list_role_play (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            m_rolePlayViewTable = transform.Find("bt_list_role_play (AbsoluteLayout)/oth_role_play_list (AbsoluteLayout)/tbl_role_play_fnt (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            //ボタンクリック時のイベントリスナーを登録
            m_nodeButton.onClick.AddListener(NodeButton_OnClick);

            Setting();
        }

        /// <summary>
        /// 背景色のセット
        /// </summary>
        private void Setting()
        {
            //種別からアニメーション番号を求める
            int idx = (int)m_nodeType;
            // The animation number is the enum value minus one; for example, a type whose value is
            // 1 plays "00".
            idx--;

            var layout = (m_rolePlayViewTable.View as AbsoluteLayout);
            for (int i = 0; i < layout.viewCount; i++)
            {
                // The same animation is applied to every view inside the absolute layout.
                layout[i].StartAnimGoStop(idx.ToString("00"));
            }
        }

        /// <summary>
        /// ノードデータからインスタンスのデータセット
        /// </summary>
        /// <param name="type">ロールプレイ種別</param>
        /// <param name="categoryId">カテゴリーID</param>
        /// <param name="subCategoryId">サブカテゴリーID</param>
        public void Setup(PlayData.RolePlayType type, int categoryId, int subCategoryId)
        {
            m_nodeType = type;
            m_categoryId = categoryId;
            m_subCategoryId = subCategoryId;
        }


        /// <summary>
        /// ボタン押した時の動き
        /// </summary>
        private void NodeButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect,false);
            Debug.Log(m_nodeType);

            // Both ids are cleared first, so after the click only the one this node sets is
            // nonzero.
            PlayData.Instance.SelectRolePlayCategoryId = 0;
            PlayData.Instance.SelectRolePlaySubCategoryId = 0;

            PlayData.Instance.SelectedRolePlayType = m_nodeType;

            // カテゴリーに遷移
            if (m_subCategoryId == 0)
            {
                // With no subcategory, the node stands for a category, and the next page lists
                // that category's contents.
                PlayData.Instance.SelectRolePlayCategoryId = m_categoryId;
                HomeManager.Instance().PageJump(HomeManager.PageType.RolePlaySelect);
            }
            // サブカテゴリーに遷移
            else if (m_subCategoryId != 0)
            {
                // With a subcategory, only the subcategory id is stored; the category id stays 0.
                PlayData.Instance.SelectRolePlaySubCategoryId = m_subCategoryId;

                //スピーキングチェックモードの時はスピーキングチェックに遷移
                if(PlayData.Instance.SelectedRolePlayType == PlayData.RolePlayType.SpeakingCheck)
                    HomeManager.Instance().PageJump(HomeManager.PageType.SpeakingCheck);
                else
                    HomeManager.Instance().PageJump(HomeManager.PageType.OPPT);
            }
        }

        /// <summary>
        /// ボタン有効無効セット
        /// </summary>
        /// <param name="value"></param>
        public void ButtonSetValid(bool value)
        {
            // This works only after Start has assigned m_nodeButton; before that the field is
            // null.
            m_nodeButton.GetComponent<LayoutUGUIButton>().SetValid(value, true);
        }
    }
}
