/*
 * Draws one selectable cell of a Home list from a SmallItem and routes taps on it. The item comes
 * either through SetSmallItem before Start, which then picks a layout method by the selected
 * category and training type, or through UpdateItemData from a scroll list, which draws Say it
 * cells itself. SmallItem_OnClick checks the current Home page for three mini-game pages first,
 * then the category; most paths stop at a premium prompt before opening a detail popup, jumping
 * pages or loading a scene. Favorite taps run a coroutine that updates isFavorite and the shared
 * Say it pack list only after a successful request.
 */
using Project.Common;
using System.Collections.Generic;
using System.Linq;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Project.Home
{
    /// <summary>
    /// 小アイテムのくくり
    /// </summary>
    public class SmallSelectController : PrefabObjectBase, IScrollItem
    {
        /// <summary>
        /// Each UguiInfoComponent field is a layout part whose View is switched between named
        /// animation states such as "00", "01" or "non"; the layout methods below cast most of
        /// these Views to AbsoluteLayout to drive all of a part's child views at once.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_cellButton;
        [SerializeField] private UguiInfoComponent m_header;
        [SerializeField] private UguiInfoComponent m_title;
        [SerializeField] private UguiInfoComponent m_titleBg;
        [SerializeField] private UguiInfoComponent m_typeIcon;
        [SerializeField] private UguiInfoComponent m_no;
        /// <summary>
        /// Plain uGUI text that receives smallItemName; MiniGameSetting also reaches a
        /// UguiInfoComponent on the same GameObject to offset it.
        /// </summary>
        [SerializeField] private Text m_scenarioName;
        [SerializeField] private UguiInfoComponent m_sceneLabel;
        [SerializeField] private UguiInfoComponent m_retryIcon;
        /// <summary>
        /// The favorite on and off buttons are always switched together to the same state ("00" or
        /// "01") by FavoriteButtonChange; both get listeners in Start and both lead to SetFavorite
        /// with opposite values.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_favoriteOnButton;
        [SerializeField] private UguiInfoComponent m_favoriteOffButton;

        /// <summary>
        /// Receives sceneName only in the Quest and SpeachTraining layouts; the other layouts leave
        /// its text as it was.
        /// </summary>
        [SerializeField] private Text m_sceneName;
        [SerializeField] private UguiInfoComponent m_level;
        [SerializeField] private UguiInfoComponent m_lpt;
        [SerializeField] private UguiInfoComponent m_learnClear;
        [SerializeField] private UguiInfoComponent m_placticeClear;
        [SerializeField] private UguiInfoComponent m_tryClear;
        /// <summary>
        /// Lock overlay: "01" is drawn for premium-locked items, "00" for the other lock state used
        /// by StorySetting and MiniGameSetting, and "non" hides it.
        /// </summary>
        [SerializeField] private UguiInfoComponent m_lockButton;
        /// <summary>
        /// Connector parts above and below the cell; only MiniLessonSetting can show them, every
        /// other layout sets both to "non".
        /// </summary>
        [SerializeField] private UguiInfoComponent m_connectTop;
        [SerializeField] private UguiInfoComponent m_connectBottom;

        /// <summary>小カテゴリのデータ　レイアウト用</summary>
        private SmallItem m_smallItem;
        /// <summary>
        /// Favorite state of a Say it cell. UpdateItemData copies it from the matching pack's
        /// favoriteFlg, and SetFavorite changes it only after a successful request;
        /// FavoriteButtonChange and the Say it click read it to pick which button to animate.
        /// </summary>
        private bool isFavorite = false;

        /// <summary>
        /// このオブジェクトのスタート時処理
        /// </summary>
        void Start()
        {
            //クリックされたときの関数を登録(SmallItem_OnClick)
            m_cellButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(SmallItem_OnClick);
            // Both favorite buttons get their listeners here, once per object, so cells that are
            // drawn later through UpdateItemData still respond to taps.
            m_favoriteOnButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FavoriteOnButton_OnClick);
            m_favoriteOffButton.GetComponent<LayoutUGUIButton>().onClick.AddListener(FavoriteOffButton_OnClick);
            // Leaving either favorite button forwards a pointer exit to the cell button, so the
            // cell gets the same exit notice as the favorite button just left.
            m_favoriteOnButton.GetComponent<LayoutUGUIButton>().onExit.AddListener(FavoriteButton_OnExit);
            m_favoriteOffButton.GetComponent<LayoutUGUIButton>().onExit.AddListener(FavoriteButton_OnExit);
            //リトライアイコンの初期表示
            m_retryIcon.View.StartAnimGoStop("non");

            // m_smallItem is non-null here only when SetSmallItem ran before Unity called Start;
            // without it the cell keeps just its listeners and the hidden retry icon, and its
            // layout has to come from UpdateItemData.
            if (m_smallItem != null)
            {
                //タイトルレイアウトアニメーション開始 → レイアウト内で個別にアニメーションを開始
                m_header.View.StartAnimGoStop(((int)PlayData.Instance.SelectedCategory).ToString("00"));

                // The header state just set is the category's enum value padded to two digits (a
                // value of 3 gives "03"); this switch then picks one layout method per category,
                // and categories not listed get only the header.
                switch (PlayData.Instance.SelectedCategory)
                {
                    case PlayData.Category.Quest:
                        QuestSetting();
                        break;
                    case PlayData.Category.Story:
                        StorySetting();
                        break;
                    case PlayData.Category.Training:
                        // Say it has no layout step in Start, since its cells are drawn in
                        // UpdateItemData; training types not listed here also draw nothing beyond
                        // the header.
                        if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                        {//Say it
                        }
                        else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SpeachTraining)
                        {//即興スピーチ
                            SpeachTrainingSetting();
                        }
                        else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.MiniLesson)
                        {//ミニレッスン
                            MiniLessonSetting();
                        }
                        else if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.RolePlay)
                        {//ロールプレイ
                            RolePlaySetting();
                        }
                        break;
                    case PlayData.Category.MiniGame:
                        MiniGameSetting();
                        break;
                    case PlayData.Category.Special:
                        SpecialSetting();
                        break;
                }
            }
        }

        /// <summary>
        /// 小カテゴリ情報のセット
        /// </summary>
        /// <param name="smallItem">小カテゴリの情報</param>
        public void SetSmallItem(SmallItem smallItem)
        {
            // Only stores the reference and redraws nothing, so it has to run before Start for the
            // category layout to use it.
            m_smallItem = smallItem;
        }

        /// <summary>
        /// 小アイテム選択用時用関数登録 → OnClickイベントに登録している
        /// </summary>                                                         
        public void SmallItem_OnClick()
        {
            // Routing order: the three mini-game pages are tested first by the current Home page
            // and each of them returns, so the category checks below run only on other pages.
            Debug.Log("SmallItem_OnClick");

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);

            //ミニゲーム選択画面だった場合はそちらで進行
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.MiniGameFGSelect)
            {
                // Level list page: the level response and the chosen level are copied into
                // PlayGameInfo before jumping to the pattern page. The cast needs m_smallItem to
                // really be a MiniGameLevelInfo, otherwise it throws InvalidCastException; no
                // premium check is made at this step.
                PlayData.Instance.PlayGameInfo.isMiniGameLevelList2Response = HomeManager.Instance().isMiniGameApiData.isMiniGameLevelList2Response;
                PlayData.Instance.PlayGameInfo.isLitningLevel = (MiniGameLevelInfo)m_smallItem;
                PlayData.Instance.PlayGameInfo.smallItem = m_smallItem;
                Debug.Log("isLitningLevel " + PlayData.Instance.PlayGameInfo.isLitningLevel.id.ToString() + ": " + m_smallItem.id.ToString());
                HomeManager.Instance().PageJump(HomeManager.PageType.MiniGameFGPattern);
                return;
            }
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.MiniGameFGPattern)
            {
                // Pattern page: a premium lock stops here with the purchase prompt; otherwise the
                // pattern response and the chosen pattern are stored and the pack page opens.
                if (m_smallItem.isPremiumLock)
                {
                    ShowPremiumPopup();
                    return;
                }
                PlayData.Instance.PlayGameInfo.isMiniGamePatternListResponse = HomeManager.Instance().isMiniGameApiData.isMiniGamePatternListResponse;
                PlayData.Instance.PlayGameInfo.isLitningPattern = (MiniGamePatternInfo)m_smallItem;
                Debug.Log("isLitningPattern " + PlayData.Instance.PlayGameInfo.isLitningPattern.id.ToString());
                HomeManager.Instance().PageJump(HomeManager.PageType.MiniGameFGPack);
                return;
            }
            if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.MiniGameFGPack)
            {
                if (m_smallItem.isPremiumLock)
                {
                    ShowPremiumPopup();
                    return;
                }
                // On this page a true isUnLock shows the not-yet-playable message; MiniGameSetting
                // uses the same true value to draw lock state "00".
                if (m_smallItem.isUnLock)
                {
                    var popup = PopupManager.GetPopupSmall();
                    var message = "まだプレイできません。\n\n開放条件のシーンを\nクリアすることで開放されます。";
                    popup.GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, message, PopupManager.ReleasePopup);
                    return;
                }
                // Only after both checks pass are the pack response and the pack stored; the
                // detail popup then opens for this item instead of a page jump.
                PlayData.Instance.PlayGameInfo.isMiniGamePackListResponse = HomeManager.Instance().isMiniGameApiData.isMiniGamePackListResponse;
                PlayData.Instance.PlayGameInfo.isLitningPack = (MiniGamePackInfo)m_smallItem;
                Debug.Log("isLitningPack " + PlayData.Instance.PlayGameInfo.isLitningPack.id.ToString());
                PopupManager.GetPopupQuestDetail(m_smallItem);
                return;
            }
            //クエスト・ミニゲーム
            if (PlayData.Instance.SelectedCategory == PlayData.Category.Quest || PlayData.Instance.SelectedCategory == PlayData.Category.MiniGame)
            {
                // Quest and MiniGame categories, on pages other than the three above, share one
                // path: the premium prompt or the detail popup.
                if (m_smallItem.isPremiumLock)
                {
                    ShowPremiumPopup();
                    return;
                }
                PopupManager.GetPopupQuestDetail(m_smallItem);
            }
            //ストーリー
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.Story)
            {
                if (m_smallItem.isPremiumLock)
                {
                    ShowPremiumPopup();
                    return;
                }
                // Story adds a second gate after the premium check: an item whose isUnLock is
                // false shows the unlock-condition message in a small OK popup whose button
                // releases it.
                if (!m_smallItem.isUnLock)
                {
                    var popup = PopupManager.GetPopupSmall();
                    var message = "まだプレイできません。\n\n開放条件のシーンを\nクリアすることで開放されます。";
                    popup.GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, message, PopupManager.ReleasePopup);
                    return;
                }
                PopupManager.GetPopupQuestDetail(m_smallItem);
            }
            //トレーニング
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.Training)
            {
                //Say it
                if (PlayData.Instance.SelectedTrainingType == PlayData.TrainingType.SayIt)
                {
                    if (m_smallItem.isPremiumLock)
                    {
                        ShowPremiumPopup();
                        return;
                    }
                    // Before the detail popup opens, the button matching the current favorite
                    // state replays its off animation pair, the same pair FavoriteButtonChange
                    // uses.
                    if (isFavorite)
                    {
                        ((AbsoluteLayout)m_favoriteOffButton.View).StartAllAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                    }
                    else
                    {
                        ((AbsoluteLayout)m_favoriteOnButton.View).StartAllAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                    }
                    PopupManager.GetPopupQuestDetail(m_smallItem);
                }
                //即興スピーチ
                //ミニレッスン
                //ロールプレイ
                else
                {
                    // All other training types share the premium check and the detail popup.
                    Debug.Log("1:" + PlayData.Instance.SelectedCategory.ToString() + ":" + PlayData.Instance.SelectedTrainingType.ToString());
                    if (m_smallItem.isPremiumLock)
                    {
                        ShowPremiumPopup();
                        return;
                    }
                    PopupManager.GetPopupQuestDetail(m_smallItem);
                }
            }
            //Special
            else if (PlayData.Instance.SelectedCategory == PlayData.Category.Special)
            {
                if (m_smallItem.isPremiumLock)
                {
                    ShowPremiumPopup();
                    return;
                }
                // Special loads the PortalModal scene with a loading transition instead of opening
                // a popup, so the item is handed over through PlayGameInfo.smallItem first.
                PlayData.Instance.PlayGameInfo.smallItem = m_smallItem;
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
            }
            else
            {
                // Any other category opens the detail popup with no lock check at all.
                PopupManager.GetPopupQuestDetail(m_smallItem);
            }
        }

        /// <summary>
        /// プレミアムへの誘導
        /// </summary>
        private void ShowPremiumPopup()
        {
            // OK releases this popup before jumping to the Purchase page; cancel only releases it.
            PopupManager.GetOkCancelPopupSmall("このコンテンツをプレイするには\n『プレミアム登録』が必要です。\n\n登録画面に移動しますか？"
            , () =>
            {
                PopupManager.ReleasePopup();
                HomeManager.Instance().PageJump(HomeManager.PageType.Purchase);
            }
            , PopupManager.ReleasePopup);
        }
    
        public void FavoriteButton_OnExit()
        {
            // Sends the cell button a pointer exit with no event data.
            m_cellButton.GetComponent<LayoutUGUIButton>().OnPointerExit(null);
        }
    
        public void FavoriteOnButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // The requested state goes to the coroutine and is applied only if the request
            // succeeds; the log text names the intended change.
            StartCoroutine(SetFavorite(true));
            Debug.Log("OFF → ONにする");
        }
    
        public void FavoriteOffButton_OnClick()
        {
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            // Same flow as FavoriteOnButton_OnClick, requesting the state false.
            StartCoroutine(SetFavorite(false));
            Debug.Log("ON → OFFにする");
        }
    
        public void FavoriteButtonChange()
        {
            // Redraws the favorite buttons from isFavorite and keeps the shared Say it pack list
            // in step: favorite sets both buttons to "01" and replays the off button's animation
            // pair; not favorite sets both to "00" and replays the on button's pair.
            if(isFavorite)
            {
                m_favoriteOnButton.View.StartAnimGoStop("01");
                m_favoriteOffButton.View.StartAnimGoStop("01");
                ((AbsoluteLayout)m_favoriteOffButton.View).StartAllAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                // Linear search for the first pack whose id equals this item's id; break stops
                // after one update, and no match leaves the list unchanged.
                for(int i=0;i<HomeManager.Instance().isSayItApiData.packList.Count;i++)
                {
                    if(HomeManager.Instance().isSayItApiData.packList[i].id == m_smallItem.id)
                    {
                        HomeManager.Instance().isSayItApiData.packList[i].favoriteFlg = true;
                        break;
                    }
                }
            }
            else
            {
                m_favoriteOnButton.View.StartAnimGoStop("00");
                m_favoriteOffButton.View.StartAnimGoStop("00");
                ((AbsoluteLayout)m_favoriteOnButton.View).StartAllAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
                // Same search as above, clearing favoriteFlg instead of setting it.
                for(int i=0;i<HomeManager.Instance().isSayItApiData.packList.Count;i++)
                {
                    if(HomeManager.Instance().isSayItApiData.packList[i].id == m_smallItem.id)
                    {
                        HomeManager.Instance().isSayItApiData.packList[i].favoriteFlg = false;
                        break;
                    }
                }
            }
        }
    
        public System.Collections.IEnumerator SetFavorite(bool isOn)
        {
            // Waits for the favorite request, which receives only the item id; the wanted state
            // isOn is kept here and applied after the response.
            yield return HomeManager.Instance().isSayItApiData.SayItFavorite(m_smallItem.id);
            // On failure isFavorite and both buttons stay as they were, so the tap has no visible
            // effect.
            if(HomeManager.Instance().isSayItApiData.isSuccess)
            {
                isFavorite = isOn;
                FavoriteButtonChange();
            }
        }
    
    
    
        #region レイアウトのセットアップ
        /// <summary>
        /// クエストの表示
        /// </summary>
        private void QuestSetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("00");
    
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
    
            // topicType picks the title background and type icon: 1 gives "00"/"00", 2 gives
            // "01"/"01", 3 gives "02"/"00", 4 gives "02"/"01"; any other value leaves both parts
            // in their current state.
            AbsoluteLayout titleBg = (AbsoluteLayout)m_titleBg.View;
            AbsoluteLayout typeIcon = (AbsoluteLayout)m_typeIcon.View;
            switch (m_smallItem.topicType)
            {
                case 1:
                case 2:
                    if (m_smallItem.topicType == 1)
                    {
                        titleBg.StartAllAnimGoStop("00");
                        typeIcon.StartAllAnimGoStop("00");
                    }
                    else if (m_smallItem.topicType == 2)
                    {
                        titleBg.StartAllAnimGoStop("01");
                        typeIcon.StartAllAnimGoStop("01");
                    }
                    break;
                case 3:
                    titleBg.StartAllAnimGoStop("02");
                    typeIcon.StartAllAnimGoStop("00");
                    break;
                case 4:
                    titleBg.StartAllAnimGoStop("02");
                    typeIcon.StartAllAnimGoStop("01");
                    break;
                default:
                    break;
            }
    
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
    
            // The level and LPT parts just above show the level padded to two digits, e.g. level 7
            // gives "07". Each clear mark is "01" when its flag is set and "00" otherwise.
            m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
            m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
            m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("00");
            m_sceneName.text = m_smallItem.sceneName;
    
            AbsoluteLayout lockButton = (AbsoluteLayout)m_lockButton.View;
            // The lock is set on each child view of the lock layout: all "01" for a premium-locked
            // item, all hidden otherwise.
            for (int i = 0; i < lockButton.viewCount; i++)
            {
                if (m_smallItem.isPremiumLock)
                {
                    lockButton[i].StartAnimGoStop("01");
                }
                else
                {
                    lockButton[i].StartAnimGoStop("non");
                }
            }
            // Quest cells never show connectors.
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
    
        /// <summary>
        /// ストーリーの表示
        /// </summary>
        private void StorySetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("04");
    
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
    
            ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
    
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
    
            m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
            m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
            m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
            // Unlike Quest, the Story layout writes no sceneName and hides the scene label below.
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("non");
    
            // Three lock states with premium first: a premium-locked item shows "01" even when it
            // is also not unlocked, a locked item "00", otherwise the overlay is hidden. This
            // follows the order of the two gates in the Story branch of SmallItem_OnClick.
            AbsoluteLayout lockButton = (AbsoluteLayout)m_lockButton.View;
            for (int i = 0; i < lockButton.viewCount; i++)
            {
                if (m_smallItem.isPremiumLock)
                {
                    lockButton[i].StartAnimGoStop("01");
                }
                else if (!m_smallItem.isUnLock)
                {
                    lockButton[i].StartAnimGoStop("00");
                }
                else
                {
                    lockButton[i].StartAnimGoStop("non");
                }
            }
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
        /// <summary>
        /// 即興スピーチの表示
        /// </summary>
        private void SpeachTrainingSetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("00");
            ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
    
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
    
            m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
            m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
            m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("00");
            m_sceneName.text = m_smallItem.sceneName;
            // The lock is set on the whole layout at once rather than per child, and only the
            // premium flag matters here.
            if (m_smallItem.isPremiumLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
            }
            else
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
            }
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
        /// <summary>
        /// ミニレッスンの表示
        /// </summary>
        private void MiniLessonSetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("01");
            ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("non");
            // Mini lessons show no clear marks, LPT or scene label.
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("non");
            if (m_smallItem.isPremiumLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
            }
            else
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
            }
            // Connectors draw the lessons as a chain: item number 1 gets no top connector.
            m_connectTop.View.StartAnimGoStop((m_smallItem.smallItemNo == 1) ? "non" : "00");
            // The bottom connector is hidden when the parent's child count equals the lesson
            // count, e.g. 5 children and 5 lessons gives "non", 3 children and 5 lessons gives
            // "00"; the count includes this cell itself.
            m_connectBottom.View.StartAnimGoStop((transform.parent.transform.childCount == HomeManager.Instance().isMiniLessonApiData.lessonList.Count) ? "non" : "00");
        }
        /// <summary>
        /// ロールプレイの表示
        /// </summary>
        private void RolePlaySetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
            // Interview and JobTrial draw the same parts; SpeakingCheck drops the clear marks and
            // LPT; OPPT differs as noted below. Other role-play types set none of these parts.
            switch (PlayData.Instance.SelectedRolePlayType)
            {
                case PlayData.RolePlayType.Interview:
                    ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
                    // ナンバー
                    m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
                    ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
                    ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
                    m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
                    m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
                    m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
                    break;
                case PlayData.RolePlayType.JobTrial:
                    ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
                    // ナンバー
                    m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
                    ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
                    ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
                    m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
                    m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
                    m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
                    break;
                case PlayData.RolePlayType.SpeakingCheck:
                    ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
                    // ナンバー
                    m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
                    ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
                    ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("non");
                    break;
                // OPPT uses title background "03" and hides the number and LPT. The custom numeric
                // format "non" has no digit placeholders, so for a non-negative level it yields
                // the literal state name "non" and hides the level too.
                case PlayData.RolePlayType.OPPT:
                    ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("03");
                    ((AbsoluteLayout)m_no.View).StartAllAnimGoStop("non");
                    ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("non"));
                    ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("non");
                    break;
            }
            // Name, scene label, lock and connectors are shared by all role-play types.
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("non");
            if (m_smallItem.isPremiumLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
            }
            else
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
            }
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
    
        /// <summary>
        /// ミニゲームの表示
        /// </summary>
        private void MiniGameSetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("03");
            
            // On the pattern and pack pages the title's RawImageEx is switched off and a fixed
            // label image is created under the same RectTransform; on the level select page the
            // title keeps state "03".
            if(HomeManager.Instance().GetNowPage() != HomeManager.PageType.MiniGameFGSelect)
            {
                if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.MiniGameFGPattern)
                {
                    var imageEx = ((Component)m_title).gameObject.GetComponent<RawImageEx>();
                    if(imageEx != null)
                    {
                        imageEx.enabled = false;
                    }
                    InterfaceUI.CreateImage(((Component)m_title).gameObject.GetComponent<RectTransform>(), "iamge", "Textures/quest_select_topic_list/fnt/q_s_t_l_fnt_label_08");
                }
                else if(HomeManager.Instance().GetNowPage() == HomeManager.PageType.MiniGameFGPack)
                {
                    var imageEx = ((Component)m_title).gameObject.GetComponent<RawImageEx>();
                    if(imageEx != null)
                    {
                        imageEx.enabled = false;
                    }
                    InterfaceUI.CreateImage(((Component)m_title).gameObject.GetComponent<RectTransform>(), "iamge", "Textures/quest_select_topic_list/fnt/q_s_t_l_fnt_label_09");
                    // On the pack page a cleared item also gets its retry icon turned on and
                    // covered by the clear image.
                    if(m_smallItem.isClear)
                    {
                        m_retryIcon.View.StartAnimGoStop("00");
                        var retryImageEx = ((Component)m_retryIcon).gameObject.GetComponent<RawImageEx>();
                        if(retryImageEx != null)
                        {
                            retryImageEx.enabled = false;
                        }
                        InterfaceUI.CreateImage(((Component)m_retryIcon).gameObject.GetComponent<RectTransform>(), "iamge", "Textures/quest_select_topic_list/ico/q_s_t_l_ico_clear");
                    }
                }
            }
            ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("non");
    
    
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.level);
    
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("non"));
    
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("non");
            // The number part above shows level, not smallItemNo, and the level part gets "non"
            // through the same custom format as in RolePlaySetting. The name is then offset by -20
            // on MoveY through the UguiInfoComponent on the text's GameObject, which has to exist
            // there or this line throws.
            m_scenarioName.text = m_smallItem.smallItemName;
            ((Component)m_scenarioName).gameObject.GetComponent<UguiInfoComponent>().View.MoveY = -20;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("non");
            // Lock order: premium gives "01", then a true isUnLock gives "00", else the overlay is
            // hidden; SmallItem_OnClick on the pack page tests the flags in the same order.
            if (m_smallItem.isPremiumLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
            }
            else if (m_smallItem.isUnLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("00");
            }
            else
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
            }
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
    
        /// <summary>
        /// スペシャルの表示
        /// </summary>
        private void SpecialSetting()
        {
            // タイトル染色
            m_title.View.StartAnimGoStop("00");
    
            ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("00");
            ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
    
            // ナンバー
            m_no.GetComponent<LayoutUGUINumber>().SetNumber(m_smallItem.smallItemNo);
    
            ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(m_smallItem.level.ToString("00"));
            ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("00");
            // Special keeps LPT at "00" whatever the level, while the level part shows the padded
            // level.
            m_learnClear.View.StartAnimGoStop(m_smallItem.isLearnClear ? "01" : "00");
            m_placticeClear.View.StartAnimGoStop(m_smallItem.isPracticeClear ? "01" : "00");
            m_tryClear.View.StartAnimGoStop(m_smallItem.isTryClear ? "01" : "00");
            m_scenarioName.text = m_smallItem.smallItemName;
            ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("non");
            if (m_smallItem.isPremiumLock)
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
            }
            else
            {
                ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
            }
            m_connectTop.View.StartAnimGoStop("non");
            m_connectBottom.View.StartAnimGoStop("non");
        }
    
        #endregion
    
        #region Scroll

        /// <summary>
        /// Scroll list entry point from IScrollItem. Only SayItSmallItem data is handled; any other
        /// type leaves the cell untouched. An empty entry hides the cell, a filled one stores the
        /// item and draws the whole Say it layout here without going through Start's category
        /// switch.
        /// </summary>
        public void UpdateItemData(object data)
        {
            if (data is SayItSmallItem)
            {
                var rectTransform = this.GetComponent<RectTransform>();
                // Anchors and pivot go to the top-left corner, since Vector2.up is (0, 1), so
                // positions given to this cell are measured from the parent's top-left.
                rectTransform.anchorMin = Vector2.up;
                rectTransform.anchorMax = Vector2.up;
                rectTransform.pivot = Vector2.up;
                
                var sayItSmallItem = (SayItSmallItem)data;
                if (sayItSmallItem.isEmpty == false)
                {
                    this.gameObject.SetActive(true);
                    SetSmallItem(sayItSmallItem.itemData);
                    m_title.View.StartAnimGoStop("02");
                    ((AbsoluteLayout)m_titleBg.View).StartAllAnimGoStop("03");
                    ((AbsoluteLayout)m_typeIcon.View).StartAllAnimGoStop("00");
                    ((AbsoluteLayout)m_sceneLabel.View).StartAllAnimGoStop("01");
                    
                    // Looks up the pack by packId and uses the first match; with no match the
                    // retry icon and isFavorite keep their previous values, which matters when
                    // this cell is given new data.
                    var result = HomeManager.Instance().isSayItApiData.packList.Where(x => x.packId == m_smallItem.id).ToList();
                    if(result.Count > 0)
                    {
                        if(result[0].reviewFlg)
                        {
                            m_retryIcon.View.StartAnimGoStop("00");
                        }
                        else
                        {
                            m_retryIcon.View.StartAnimGoStop("non");
                        }
                        if(result[0].favoriteFlg)
                        {
                            isFavorite = true;
                        }
                        else
                        {
                            isFavorite = false;
                        }
                    }
                    ((AbsoluteLayout)m_no.View).StartAllAnimGoStop("non");
                    ((AbsoluteLayout)m_level.View).StartAllAnimGoStop(PlayData.Instance.SelectedSayItLevel.ToString("00")); 
                    ((AbsoluteLayout)m_lpt.View).StartAllAnimGoStop("non");
                    // The number and LPT parts were hidden above, and the level part shows the
                    // selected Say it level, not the item's own, padded to two digits.
                    m_scenarioName.text = m_smallItem.smallItemName;
                    // A premium-locked pack also disables both favorite buttons; otherwise they
                    // are enabled again, because the same cell can receive a different item later.
                    if (m_smallItem.isPremiumLock)
                    {
                        ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("01");
                        m_favoriteOnButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                        m_favoriteOffButton.GetComponent<LayoutUGUIButton>().SetValid(false, true);
                    }
                    else
                    {
                        ((AbsoluteLayout)m_lockButton.View).StartAllAnimGoStop("non");
                        m_favoriteOnButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
                        m_favoriteOffButton.GetComponent<LayoutUGUIButton>().SetValid(true, true);
                    }
                    // Redraws the favorite buttons from the isFavorite just read and writes that
                    // value back into the matching pack by id.
                    FavoriteButtonChange();
                    m_connectTop.View.StartAnimGoStop("non");
                    m_connectBottom.View.StartAnimGoStop("non");
                    this.gameObject.SetActive(true);
                }
                else
                {
                    // Empty entries only deactivate the cell; m_smallItem and isFavorite keep the
                    // previous data.
                    this.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Deactivates the cell; a later UpdateItemData with non-empty data activates it again.
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
        /// <summary>
        /// Enables or disables only the cell button; the favorite buttons are enabled or disabled
        /// in UpdateItemData.
        /// </summary>
        public void ButtonSetValid(bool value)
        {
            this.m_cellButton.GetComponent<LayoutUGUIButton>().SetValid(value, true);
        }
    
        /// <summary>
        /// Wrapper passed to UpdateItemData: itemData starts as a new SmallItem, and isEmpty set to
        /// true makes the cell hide itself instead of drawing.
        /// </summary>
        public class SayItSmallItem
        {
            public SmallItem itemData = new SmallItem();
            public bool isEmpty = false;
        }

        #endregion

        enum titleType
        {
            topicNormal,
            topicRollchange,
            step,
            challenge
        }

        enum lockType
        {
            NormakLock,
            PremiumLock,
            Non
        }
    }
}
