/*
 * Displays one present entry in the present box list. Setup fills the title, a name with a
 * formatted count and a thumbnail from a PresentData, stores the entry's cell and page numbers,
 * and runs the base VisibleCheck against the viewport rect it is given. Start wires the receive
 * button and outlines the name text in the text's own color. A receive tap finds the present box
 * control in the scene by its hierarchy path and passes it the stored numbers.
 */
using Project.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Home
{
    public class PresentCell : PrefabObjectBase
    {
        /// <summary>
        /// アイテム名のアウトラインサイズ
        /// </summary>
        private const float TEXT_OUTLINE_SIZE = 0.5f;

        /// <summary>
        /// プレゼントアイテム名
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_presentItemName = null;

        /// <summary>
        /// お知らせ文（タイトル）
        /// </summary>
        [SerializeField]
        Text m_listTitle = null;

        /// <summary>
        /// サムネイル
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.ImageEx m_image = null;

        /// <summary>
        /// 受け取るボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_receiveButton = null;


        /// <summary>
        /// セル
        /// </summary>
        int m_cellNo = 0;

        /// <summary>
        /// ページ
        /// </summary>
        int m_pageNo = 0;

        // Start is called before the first frame update
        private void Start()
        {
            m_receiveButton.onClick.AddListener(this.ReceiveButton_OnClick);

            // 位置調整
            transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localRotation.z);

            Outline outline = m_presentItemName.gameObject.GetComponent<Outline>();
            // An outline already on the prefab is reused; one is added only when none exists.
            if (outline == null)
            {
                Debug.Log("新規で Outline を付与");
                outline = m_presentItemName.gameObject.AddComponent<Outline>();
            }

            Debug.Log("Outline の設定");
            // アウトラインカラーの設定
            outline.effectColor = m_presentItemName.color;
            // An offset of 0.5 right and 0.5 down, in the text's own color, draws a slightly
            // heavier name rather than a contrasting border.
            outline.effectDistance = new Vector2(TEXT_OUTLINE_SIZE, -TEXT_OUTLINE_SIZE);
        }

        /// <summary>
        /// プレゼントデータからセルの表示を設定
        /// </summary>
        /// <param name="presentData"></param>
        /// <param name="rect"></param>
        public void Setup(PresentData presentData, Rect rect)
        {
            // お知らせ文をリストタイトル
            m_listTitle.text = presentData.presentTitle;

            // itemType 1 is points, 2 interior and 3 item; any other value leaves the name text as
            // it was. Example: itemType 1, pointType 2 and pointNum 5000 give the gold label
            // followed by ×5,000 with no spaces, while types 2 and 3 add a spaced count with a
            // unit.
            switch (presentData.itemType)
            {
                case 1: // ポイント
                    // A pointType other than 1 or 2 keeps the existing text and appends the count
                    // to it.
                    if (presentData.pointType == 1)
                    {
                        m_presentItemName.text = "マテリアル";
                    }
                    else if (presentData.pointType == 2)
                    {
                        m_presentItemName.text = "ゴールド";
                    }
                    m_presentItemName.text += string.Format("×{0}", presentData.pointNum.ToString("N0"));
                    break;
                case 2: // インテリア
                    // The item id is turned into a string for the interior lookup, and the
                    // result's name is read straight away, so the lookup has to find a match.
                    InteriorData.InteriorFormat interiorFormat = InteriorManager.Instance.FindForItemID(presentData.itemId.ToString());
                    m_presentItemName.text = interiorFormat.interiorName_jpn;
                    m_presentItemName.text += string.Format(" × {0}個", presentData.itemNum.ToString("N0"));
                    break;
                case 3: // アイテム
                    m_presentItemName.text = DataManager.Instance.GetItemName(presentData.itemId);
                    m_presentItemName.text += string.Format(" × {0}個", presentData.itemNum.ToString("N0"));
                    break;
            }

            // 設定
            m_cellNo = presentData.cellNo;
            // Kept for the receive tap, which sends both numbers back to the present box control.
            m_pageNo = presentData.pageNo;

            // サムネイル取得
            m_image.sprite = DataManager.Instance.GetThumbnail(presentData.itemType, presentData.itemId, presentData.pointType);
            
            // Visibility is checked once here; later scrolls rerun VisibleCheck through the
            // present box control.
            base.VisibleCheck(rect);
        }

        /// <summary>
        /// 受け取るボタン
        /// </summary>
        public void ReceiveButton_OnClick()
        {
            // The control is found by its full hierarchy path, so the present box prefab has to
            // sit under uGuiCanvas/Main with its default Clone name.
            GameObject.Find("uGuiCanvas/Main/root_presentbox_layout_root(Clone)").GetComponent<PresentBoxButtonControl>().OnceReceiveButton_OnClick(m_cellNo, m_pageNo);
        }
    }
}
