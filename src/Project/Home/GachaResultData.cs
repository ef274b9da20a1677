/*
 * Shows one drawn interior item, either in a lineup (LineupSetup) or as a draw result
 * (ResultSetup). Both methods take the star rank from the ten-thousands digit of the interior ID
 * and play matching animation labels on the star, background and thumbnail views. LineupSetup only
 * redraws when the ID changes, and it destroys the previous thumbnail sprite before loading a new
 * one. ResultSetup also adds a NEW marker, fixes the panel position and starts a looping effect
 * for ranks 3 to 5.
 */
namespace Project.Home
{
    using UnityEngine;
    using ToolSystem.Gfx;

    /// <summary>
    /// 抽選リザルトデータシーン
    /// </summary>
    public class GachaResultData : Common.PrefabObjectBase
    {
        /// <summary>
        /// レアリティ星表示コンポネント
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_rareStar;

        /// <summary>
        /// 獲得内装のレアリティによる背景コンポネント
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_rareBg;

        /// <summary>
        /// 獲得内装のレアリティによる演出コンポネント
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_effectParent;

        /// <summary>
        /// 獲得内装のレアリティによる演出画像コンポネント
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_effectMask;

        /// <summary>
        /// 獲得内装のレアリティによる演出画像コンポネント
        /// </summary>
        [SerializeField]
        public UguiInfoComponent m_effectMain;

        /// <summary>
        /// サムネイルイメージコンポネント
        /// </summary>
        [SerializeField]
        public ImageEx m_thumbnail;

        /// <summary>
        /// 表示中の内装ID
        /// </summary>
        private int m_interiorID = 0;

        /// <summary>
        /// NEW表示オブジェクト
        /// </summary>
        [SerializeField]
        public GameObject m_newPartsObject;

        /// <summary>
        /// ラインナップセットアップ
        /// </summary>
        /// <param name="interiorID">獲得内装ID</param>
        public void LineupSetup(int interiorID)
        {
            // m_interiorID starts at 0, so a call with ID 0 does nothing, and a repeated call with
            // the same ID skips the reload.
            if(m_interiorID != interiorID) {
                m_interiorID = interiorID;
                // The operands are ints, so the division truncates before the modulo. For example,
                // ID 1234567 gives 1234567 / 10000 = 123, and 123 % 10 = 3 stars.
                int star = Mathf.FloorToInt((interiorID / 10000) % 10);

                // 星数による星表示変更
                AbsoluteLayout starChild = m_rareStar.View as AbsoluteLayout;
                // Every child of the star layout gets the same two-digit label, for example "03"
                // for 3 stars.
                for (int i = 0; i < starChild.viewCount; i++) {
                    starChild[i].StartAnimGoStop((star).ToString("00"));
                }

                // 星数による背景変更
                m_rareBg.View.StartAnimGoStop(star >= 3 ? (star + 3).ToString("00") : star.ToString("00"));

                // 内装サムネイル
                if (m_thumbnail.sprite != null) {
                    // The previous thumbnail's texture and sprite are destroyed before they are
                    // replaced, so each reload releases the last one.
                    if (m_thumbnail.sprite.texture != null) {
                        Destroy(m_thumbnail.sprite.texture);
                    }
                    Destroy(m_thumbnail.sprite);
                    m_thumbnail.sprite = null;
                }
                // The thumbnail is looked up with the decimal text of the ID.
                m_thumbnail.sprite = Common.DataManager.Instance.GetInteriorTn(m_interiorID.ToString(), true);
            }
        }

        /// <summary>
        /// データをセットアップして表示します
        /// </summary>
        /// <param name="item">アイテム</param>
        public void ResultSetup(Common.WebApiManager.GachaPlayResponse.Item item)
        {
            int itemID = item.ID; // リスト上のタップしたID
            // The NEW marker prefab is created as a child of m_newPartsObject.
            if (item.newFlg == true) // New
            {
                Common.ResourceAccessor.GetCommonPrefab("oth_tbl_new_layout_root", m_newPartsObject.transform);
            }

            // 星数の算出
            int star = Mathf.FloorToInt((itemID / 10000) % 10);
            // 表示位置
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 100.0f);

            // 星数による星表示変更
            AbsoluteLayout starChild = m_rareStar.View as AbsoluteLayout;
            // Unlike LineupSetup, the background below uses the star count directly. A 4-star item
            // shows "04" here but "07" in the lineup.
            for (int i = 0; i < starChild.viewCount; i++) {
                starChild[i].StartAnimGoStop((star).ToString("00"));
            }

            // 星数による背景変更
            m_rareBg.View.StartAnimGoStop(star.ToString ("00"));

            // 内装サムネイル
            m_thumbnail.sprite = Common.DataManager.Instance.GetInteriorTn(itemID.ToString(), true);

            // The effect parent takes the star label for every rank, but the switch below only
            // starts the mask and main loops for ranks 3, 4 and 5. Any other rank leaves those two
            // views as they were.
            m_effectParent.View.StartAnimGoStop(star.ToString ("00"));
            switch (star) {
                case 3:
                    m_effectMask.View.StartAnimLoop("logo_k01", "loen_k01");
                    m_effectMain.View.StartAnimLoop("logo_k01", "loen_k01");
                    break;
                case 4:
                    m_effectMask.View.StartAnimLoop("logo_k02", "loen_k02");
                    m_effectMain.View.StartAnimLoop("logo_k02", "loen_k02");
                    break;
                case 5:
                    m_effectMask.View.StartAnimLoop("logo_k03", "loen_k03");
                    m_effectMain.View.StartAnimLoop("logo_k03", "loen_k03");
                    break;
                    default:break;
            }
        }
    }
}
