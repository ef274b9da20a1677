/*
 * Shows a login bonus popup with six reward slots. OptionSetting adds a translucent black backdrop
 * behind the content. Start turns the OK button off and calls UpdateInfo, which fills the slots
 * and reward text from the PlayData list chosen by BonusType. It then runs AnimationTransition: a
 * wait animation, the item-in animation and a sound, then the check marks for rewards claimed this
 * time are shown and OK is turned on. SetLoginBonusInfo must come before Start for BonusType to
 * choose the list. SetOKAction's callback runs once the close animation started by OK ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem;
using ToolSystem.Gfx;
using Project.Common;
using static Project.Common.WebApiManager.HomeShopResponse;
using UnityEngine.Events;

namespace Project.Home
{
    public class LoginBonusController : PrefabObjectBase
    {
        /// <summary>
        /// Chooses between loginBonusDatas and specialLoginBounsDatas in UpdateInfo.
        /// </summary>
        public enum LoginBonusType
        {
            Normal,     //通常ログインボーナス
            Special,    //特別形
        }

        [SerializeField]
        public Text m_explain1Text = null;
        [SerializeField]
        public Text m_itemText = null;
        [SerializeField]
        public Text m_getText = null;
        [SerializeField]
        public LayoutUGUIButton m_okButton = null;
        [SerializeField]
        public UguiInfoComponent m_itemLayout = null;
        [SerializeField]
        public ImageEx[] m_thumbnail = null;
        [SerializeField]
        public UguiInfoComponent[] m_checkMark = null;
        [SerializeField]
        public UguiInfoComponent[] m_arrowObject = null;

        private GameObject m_blackFilter;

        private UnityAction m_okAction = null;

        /// <summary>
        /// Check marks of slots whose status is 2; they stay hidden until the in-animation ends and
        /// are then shown.
        /// </summary>
        private List<UguiInfoComponent> m_thisTimeGetLists = new List<UguiInfoComponent>();

        public LoginBonusType BonusType = LoginBonusType.Normal;

        /// <summary>
        /// 生成したタイミング
        /// </summary>
        public override void OptionSetting()
        {
            base.OptionSetting();
            m_blackFilter = new GameObject();
            m_blackFilter.SetParent(gameObject,false);
            // Made the first sibling so UGUI draws it behind every other child; its alpha of 0.3
            // darkens the content behind the popup.
            m_blackFilter.transform.SetAsFirstSibling();
            m_blackFilter.name = "blackFilter";

            Image img = m_blackFilter.AddComponent<Image>();
            
            img.color = new Color(0, 0, 0, 0.3f);

            RectTransform trans = m_blackFilter.GetComponent<RectTransform>();
            // Anchors from 0 to 1 with zero offsets stretch the backdrop to fill the whole popup.
            trans.anchorMin = Vector2.zero;
            trans.anchorMax = Vector2.one;
            trans.offsetMin = Vector2.zero;
            trans.offsetMax = Vector2.zero;
        }

        // Start is called before the first frame update
        void Start()
        {
            m_thisTimeGetLists.Clear();
            m_okButton.onClick.AddListener(OkButton_OnClick);

            // OK stays off until AnimationTransition has finished.
            m_okButton.SetValid(false);
            m_itemText.text = string.Empty;
            m_getText.text = "GET!";

            // BonusType is read here, so a type set after Start has no effect on the shown list.
            UpdateInfo();

            StartCoroutine(AnimationTransition());
        }

        /// <summary>
        /// Initializeの部分
        /// </summary>
        public void SetLoginBonusInfo(string loginBonusName, LoginBonusType type) {
            m_explain1Text.text = loginBonusName;
            BonusType = type;
        }

        /// <summary>
        /// ポップアップ展開時どのように次ボタンを押したときアクションを設定できる
        /// </summary>
        /// <param name="okAction"></param>
        public void SetOKAction(UnityAction okAction) {
            m_okAction = okAction;
        }

        /// <summary>
        /// 見た目の部分操作
        /// </summary>
        private void UpdateInfo()
        {
            // ログインボーナスデータ取得
            List<LoginBonusData> loginBonusData = new List<LoginBonusData>();
            if (BonusType == LoginBonusType.Normal)
            {
                loginBonusData = PlayData.Instance.isApiData.ishomeShopDatas.loginBonusDatas;
            }
            else if (BonusType == LoginBonusType.Special)
            {
                loginBonusData = PlayData.Instance.isApiData.ishomeShopDatas.specialLoginBounsDatas;
            }

            int todayIndex = 3;
            // Needs the chosen list and the m_thumbnail, m_arrowObject and m_checkMark arrays to
            // hold at least six entries each.
            for (int i = 0; i < 6; i++) {

                ThumbnailUpdate(m_thumbnail[i], loginBonusData[i].type, loginBonusData[i].id, loginBonusData[i].pointType);

                if (loginBonusData[i].type == 0) {    // アイテムが何もないときは矢印画像出さない
                    m_arrowObject[i].View.enabled = false;
                }

                int status = loginBonusData[i].status;
                StatusCheck(m_checkMark[i], status);
                // If several slots have status 2, todayIndex ends on the last of them; for
                // example, with statuses 1,2,2,0,0,0 it is 2.
                if (status == 2) {               // 今受け取れたものをとっておく
                    m_thisTimeGetLists.Add(m_checkMark[i]);
                    todayIndex = i;
                }
            }

            // The text describes the entry claimed today, or the entry at index 3 when none was.
            LoginBonusData data = loginBonusData[todayIndex];
            string itemStr = string.Empty;
            int itemNum = 0;

            // Type 1 shows pointNum with a label chosen by pointType, type 2 shows an interior
            // name and type 3 an item name, each with num. Type 4 and any other type leave an
            // empty name and 0, so the text reads "×0".
            switch (data.type) {
                case 1:       //ポイント報酬
                    itemNum = data.pointNum;
                    switch (data.pointType)
                    {
                        case 0:
                            itemStr = "ポイント";
                            break;
                        case 1:
                            itemStr = "マテリアル";
                            break;
                        case 2:
                            itemStr = "ゴールド";
                            break;
                        case 3:
                            itemStr = "イイネ";
                            break;
                    }
                    break;
                case 2:       //インテリア報酬
                    itemNum = data.num;
                    itemStr = InteriorManager.Instance.FindForItemID(data.id.ToString()).interiorName_jpn;
                    break;
                case 3:       //アイテム報酬
                    itemNum = data.num;
                    itemStr = DataManager.Instance.GetItemName(data.id);
                    break;
                case 4:       //アバター報酬
                    break;
                default:
                    break;
            }
            m_itemText.text = itemStr + "×" + itemNum.ToString();
        }

        private void ThumbnailUpdate(ImageEx thumbnail, int itemType, int itemID, int pointType)
        {
            // Type 0 means the slot has no reward, so its thumbnail is hidden instead of being
            // given a sprite.
            if (itemType != 0)
            {
                thumbnail.sprite = DataManager.Instance.GetThumbnail(itemType, itemID, pointType);
            }
            else
            {
                thumbnail.enabled = false;
            }
        }

        private void StatusCheck(UguiInfoComponent checkMark, int status)
        {
            // Only status 1 shows the check mark; 0 and 2 hide it, and any other value leaves it
            // unchanged.
            switch (status)
            {
                // まだもらえないとき
                case 0:
                    checkMark.View.enabled = false;
                    break;

                // 既にもらえるとき
                case 1:
                    checkMark.View.enabled = true;
                    break;

                // 受け取った後
                case 2:
                    checkMark.View.enabled = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// アニメーション遷移
        /// </summary>
        /// <returns></returns>
        private IEnumerator AnimationTransition()
        {
            // Every AbsoluteLayout child of the root plays the wait animation, but only the first
            // child, abs[0], is awaited.
            AbsoluteLayout abs = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            for (int i = 0; i < abs.viewCount; i++)
            {
                ViewBase child = abs[i];
                if (child is AbsoluteLayout)
                {
                    child.StartAnimGoStop(Constant.AnimFrameName.ST_WAIT_K01, Constant.AnimFrameName.STOP);
                }
            }

            while (abs[0].IsPlaying())
            {
                yield return null;
            }

            // The item layout's children play their in-animation with the sound, and the next step
            // waits for the item layout to stop.
            AbsoluteLayout itemAbs = m_itemLayout.View as AbsoluteLayout;
            for (int i = 0; i < itemAbs.viewCount; i++)
            {
                ViewBase child = itemAbs[i];
                if (child is AbsoluteLayout)
                {
                    child.StartAnimGoStop(Constant.AnimFrameName.GO_IN, "st_in");
                }
            }

            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.AutoSelect, false);

            while (itemAbs.IsPlaying())
            {
                yield return null;
            }

            // Status 1 makes the check marks of rewards claimed this time visible, after the
            // in-animation has finished.
            for (int i = 0; i < m_thisTimeGetLists.Count; i++) {
                StatusCheck(m_thisTimeGetLists[i], 1);
            }


            // アニメーション遷移完了したらOKボタンを押せる
            m_okButton.SetValid(true);
        }

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        private void OkButton_OnClick() {
            Debug.Log("OKボタン押下");

            // SE
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);

            // Every AbsoluteLayout child of the root plays its out-animation. m_okAction is
            // attached as the end action of the first such child only, so it runs when that
            // child's animation ends.
            AbsoluteLayout abs = GetComponent<LayoutUGUIRuntime>().Layout.Root;
            bool isSetCallback = false;
            for (int i = 0; i < abs.viewCount; i++)
            {
                ViewBase child = abs[i];

                if (child is AbsoluteLayout)
                {
                    child.StartAnimOut();
                    if (m_okAction != null && !isSetCallback)
                    {
                        m_okAction += delegate { isSetCallback = false; };
                        child.FrameAnimation.SetAnimEndAction(m_okAction);
                        isSetCallback = true;
                    }
                }
            }
        }
    }
}
