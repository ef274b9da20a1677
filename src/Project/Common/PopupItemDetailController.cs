/*
 * Item detail popup that shows an item's English and Japanese names, thumbnail and rarity, and
 * lets the user sell the item or close the popup. SetUp fills the UI from the item and the
 * interior master data, and it must be called before the buttons are used because both handlers
 * read the stored item and sell action. Selling opens PopupManager's number popup with that item
 * and action. Cancelling plays the close animation and releases the popup when the animation ends.
 * Update keeps the sell button disabled while the item count is zero or less.
 */
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using UnityEngine.Events;

namespace Project.Common
{
    public class PopupItemDetailController : PopupBase
    {
        // アイテム名（英語）
        [SerializeField] public Text m_itemNameEN;
        // アイテム名（日本語）
        [SerializeField] public Text m_itemNameJP;
        // 売るボタン
        [SerializeField] public LayoutUGUIButton m_sellButton;
        // キャンセルボタン
        [SerializeField] public LayoutUGUIButton m_cancelButton;
        // レアリティ
        [SerializeField] public UguiInfoComponent m_rareTbl;
        // サムネイル
        [SerializeField] public Transform m_thumbnail;

        // アイテムデータ
        private Item m_item;
        // 売る時に実行するアクション
        private UnityAction<int> m_sellAction;
        // アイテムサムネイル
        private GameObject m_itemObj;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Called from PopupBase.Start, so the handlers are attached once per popup.
            m_sellButton.onClick.AddListener(SellButton_OnClick);
            m_cancelButton.onClick.AddListener(CancelButton_OnClick);
        }

        /// <summary>
        /// 売るボタンの有効判定
        /// </summary>
        private void Update()
        {
            if (m_item != null)
            {
                // Checked every frame so that a count falling to 0 after SetUp still disables the
                // button; the IsValidTouch test keeps SetValid(false) from being called again on
                // every frame.
                if (m_item.num <= 0 && m_sellButton.IsValidTouch)
                {
                    m_sellButton.SetValid(false);
                }
            }
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="sellAction"></param>
        public void SetUp(Item item, UnityAction<int> sellAction)
        {
            // データを引き継いでおく
            m_item = item;
            m_sellAction = sellAction;

            if (m_item.num <= 0)
            {
                m_sellButton.SetValid(false);
            }
            
            // マスターデータをもとに、アイテムの情報を各UIにセットする
            var interior = InteriorManager.Instance.FindForItemID(item.itemId.ToString());
            if (interior == null)
            {
                // プロト用デバック
                Debug.LogWarning("マスターにデータが存在していません");
            }
            else
            {
                m_itemNameEN.text = interior.interiorName_eng;
                m_itemNameJP.text = interior.interiorName_jpn;
            }
            
            // サムネイル画像
            ImageEx image = null;
            RectTransform rectTransform = null;
            // The thumbnail object is built on the first SetUp and reused by later calls, which
            // only replace its sprite, size and scale.
            if (m_itemObj == null)
            {
                m_itemObj = new GameObject();
                m_itemObj.name = "DetailImage";
                image = m_itemObj.AddComponent<ImageEx>();
                rectTransform = m_itemObj.transform as RectTransform;
                rectTransform.localScale = new Vector3(1, 1, 1);
                rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
                rectTransform.localPosition = new Vector3(0, 0, 0);
            }
            else
            {
                image = m_itemObj.GetComponent<ImageEx>();
                rectTransform = m_itemObj.transform as RectTransform;
            }
            // Wallpaper thumbnails are drawn at 0.8 scale and every other classification at 1.39,
            // applied on top of the sprite's own size.
            if (item.classification == InteriorManager.Instance.GetClassificationNo(InteriorData.Classification.Wallpaper))
            {
                rectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            else
            {
                rectTransform.localScale = new Vector3(1.39f, 1.39f, 1.39f);
            }
            var _interior = DataManager.Instance.GetInterior(item.itemId.ToString(),false);
            if (_interior != null)
            {
                image.sprite = _interior;
                // Sizing to the sprite rect shows it at its pixel size before scaling, e.g. a
                // 200×150 sprite at 1.39 scale covers about 278×208 units.
                rectTransform.sizeDelta = _interior.rect.size;
            }
            else
            {
                var isBreak = false;
                // With no whole sprite, tries part indices 0 to 5 in order, cast to TurnParts, and
                // uses the first part sprite found; if none is found, the image keeps whatever
                // sprite it already had.
                for (int i = 0; i < 6; i++)
                {
                    var parts = (InteriorData.InteriorFormat.TurnParts)i;
                    var refInterior = DataManager.Instance.GetInteriorPart(item.itemId.ToString(), parts.ToString(),false);
                    if (refInterior != null)
                    {
                        isBreak = true;
                        image.sprite = refInterior;
                        rectTransform.sizeDelta = refInterior.rect.size;
                    }

                    if (isBreak)
                    {
                        break;
                    }
                }
            }
            
            m_itemObj.transform.SetParent(m_thumbnail.transform, false);
            
            //　レアリティの表示
            var rareLayout = m_rareTbl.View as AbsoluteLayout;
            for (int i = 0; i < rareLayout.viewCount; i++)
            {
                var _view = rareLayout[i];
                if (_view is AbsoluteLayout)
                {
                    // Each rarity maps to a two-digit animation name one below it, so rarity 1
                    // plays "00" and rarity 3 plays "02".
                    _view.StartAnimGoStop((item.rarity - 1).ToString("00"));
                }
            }
        }
        
        /// <summary>
        /// 売るボタンを押した時の処理
        /// </summary>
        public void SellButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Passes the same item and sell action on to the number popup; this popup is not
            // closed here.
            PopupManager.GetPopupNum(m_item, m_sellAction);
        }

        /// <summary>
        /// キャンセルボタンを押した時の処理
        /// </summary>
        public void CancelButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The release runs as the end action of the close animation, so the popup is destroyed
            // only after that animation has played.
            ClosePopup(PopupManager.ReleasePopupItemDetail);
        }
    }
}
