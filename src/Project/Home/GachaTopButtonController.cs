/*
 * Runs the gacha top screen. It builds a carousel of five banners from the server's gacha list,
 * and the banner at index 2 is the selected gacha whose prices and currency are shown. Arrow
 * buttons and horizontal swipes rotate the carousel. The play buttons show a confirmation popup,
 * check the player's balance, call the draw API and then spawn the play animation. State is shared
 * through m_bannerObjectList, which is kept ordered by on-screen position, gachaSortDataList, and
 * the flags onClick, isExistCode and isTouchPermission, which gate repeat input. Start must run
 * first, because it resolves every child reference before UpdateLoad builds the banners.
 */
namespace Project.Home
{
    using ToolSystem.Gfx;
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using UnityEngine.Events;

    /// <summary>
    /// 抽出ガチャ画面の操作
    /// </summary>
    public class GachaTopButtonController : Common.PrefabObjectBase
    {
        /// <summary>
        /// ガチャの種類
        /// </summary>
        private enum GachaType
        {
            /// <summary>
            /// These values are passed as ints to the draw API and to GachaPlayController.Setup.
            /// </summary>
            Once = 1,
            Tenth = 2
        }

        /// <summary>
        /// アイテムの種類
        /// </summary>
        private enum ItemType
        {
            /// <summary>
            /// These values match the gacha type codes 1 to 3 used in the switches below.
            /// </summary>
            Material = 1,
            Gold = 2,
            Nice = 3
        }

        /// <summary>
        /// 表示可能数
        /// </summary>
        private const int GACHA_VIEW_MAX = 5;

        /// <summary>
        /// スワイプ判定の移動量
        /// </summary>
        private const float SWIPE_VALUE_MAX = 100f;

        /// <summary>
        /// 選択中ガチャのアイテムタイプ
        /// </summary>
        private ItemType m_selectItemType = ItemType.Material;

        /// <summary>
        /// 左矢印ボタン
        /// </summary>
        private LayoutUGUIButton m_leftArrowButton;

        /// <summary>
        /// 右矢印ボタン
        /// </summary>
        private LayoutUGUIButton m_rightArrowButton;

        /// <summary>
        /// 単発ボタン
        /// </summary>
        private LayoutUGUIButton m_onceGachaButton;

        /// <summary>
        /// 単発ガチャ価格
        /// </summary>
        private Text m_onceGachaPrice;

        /// <summary>
        /// 単発ガチャ表示オブジェクト
        /// </summary>
        private UguiInfoComponent m_onceItemObject;

        /// <summary>
        /// 10連ボタン
        /// </summary>
        private LayoutUGUIButton m_tenthGachaButton;

        /// <summary>
        /// 10連ガチャ価格
        /// </summary>
        private Text m_tenthGachaPrice;

        /// <summary>
        /// 10連ガチャ表示オブジェクト
        /// </summary>
        private UguiInfoComponent m_tenthItemObject;

        /// <summary>
        /// パターンカウント表示テーブル
        /// </summary>
        private UguiInfoComponent m_patternTable;

        /// <summary>
        /// パターンテーブルの数だけパターンポイント表示テーブルを作る
        /// </summary>
        [SerializeField]
        public UguiInfoComponent[] m_patternPointTable;

        /// <summary>
        /// ポイント表示オブジェクト
        /// </summary>
        private UguiInfoComponent m_PointObject;

        /// <summary>
        /// ポイント表示テキスト
        /// </summary>
        private Text m_pointTxt;

        /// <summary>
        /// バナー用オブジェクトのリスト
        /// </summary>
        private List<GachaListData> m_bannerObjectList = new List<GachaListData>();

        /// <summary>
        /// ガチャ実行の確認中かどうか
        /// </summary>
        private bool isExistCode;

        /// <summary>
        /// ガチャ実行処理中かどうか
        /// </summary>
        private bool onClick;

        /// <summary>
        /// ホーム管理
        /// </summary>
        private HomeManager m_homeManager;

        /// <summary>
        /// タッチ開始位置X
        /// </summary>
        private float m_touchStartPosX;

        /// <summary>
        /// タッチ終了位置X
        /// </summary>
        private float m_touchEndPosX;

        /// <summary>
        /// 前回のマテリアル数
        /// </summary>
        private int m_prevMaterial;

        // Start is called before the first frame update
        void Start()
        {
            // Each child is found by its exact hierarchy path. If a path is missing, Find returns
            // null and the GetComponent call that follows throws.
            m_homeManager = HomeManager.Instance();
            // 左移動用矢印ボタン
            m_leftArrowButton = gameObject.transform.Find("bt_allow_l (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            // 右移動用矢印ボタン
            m_rightArrowButton = gameObject.transform.Find("bt_allow_r (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            // 単発ガチャ
            m_onceGachaButton = gameObject.transform.Find("bt_play_once (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();
            // 10連ガチャ
            m_tenthGachaButton = gameObject.transform.Find("bt_play_tenth (AbsoluteLayout)").GetComponent<LayoutUGUIButton>();

            // 単発アイテム
            m_onceItemObject = gameObject.transform.Find("bt_play_once (AbsoluteLayout)/oth_play_once_price_fnt (AbsoluteLayout)/tbl_ico_once (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            // 10連アイテム
            m_tenthItemObject = gameObject.transform.Find("bt_play_tenth (AbsoluteLayout)/oth_play_tenth_price_fnt (AbsoluteLayout)/tbl_ico_tenth (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            //ポイント表示
            m_PointObject = gameObject.transform.Find("tbl_pt (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
            // パターン表示
            m_patternTable = gameObject.transform.Find("tbl_select_position_pattern (AbsoluteLayout)").GetComponent<UguiInfoComponent>();

            // 単発価格
            m_onceGachaPrice = gameObject.transform.Find("bt_play_once (AbsoluteLayout)/oth_play_once_price_fnt (AbsoluteLayout)/txt_price (TextView)").GetComponent<Text>();
            // 10連価格
            m_tenthGachaPrice = gameObject.transform.Find("bt_play_tenth (AbsoluteLayout)/oth_play_tenth_price_fnt (AbsoluteLayout)/txt_price (TextView)").GetComponent<Text>();
            // ポイント表示のテキスト
            m_pointTxt = gameObject.transform.Find("tbl_pt (AbsoluteLayout)/txt_pt (TextView)").GetComponent<Text>();

            // 表示の初期化
            m_onceGachaPrice.text = string.Empty;
            m_tenthGachaPrice.text = string.Empty;
            m_pointTxt.text = string.Empty;

            // ボタンのセットアップ
            m_onceGachaButton.onClick.AddListener(() => OnceGachaButton_OnClick());
            // The lambdas call the handlers without arguments, so button presses always pass
            // oneMore as false.
            m_tenthGachaButton.onClick.AddListener(() => TenthGachaButton_OnClick());
            m_leftArrowButton.onClick.AddListener(() => LeftArrowButton_OnClick());
            m_rightArrowButton.onClick.AddListener(() => RightArrowButton_OnClick());

            // 遷移アニメーション終了時、あそびかたを表示します
            m_homeManager.SetFadeInAction(ShowHowToPlay);

            // 情報を取得して更新

            UpdateLoad();
        }

        /// <summary>
        /// isFadeInWait stays true until the coroutine below has waited out every popup.
        /// </summary>
        public void ShowHowToPlay ()
        {
            HomeManager.Instance().isFadeInWait = true;
            StartCoroutine(ShowHowToPlayCoroutine());
        }

        /// <summary>
        /// Help page 6 is shown at most once, and only when the footer is active, the current page
        /// is Factory, and the redisplay flag for that page is not set.
        /// </summary>
        public IEnumerator ShowHowToPlayCoroutine()
        {
            // あそびかた表示が初めてなら
            if (HomeManager.Instance().IsFooterButton() && HomeManager.Instance().GetNowPage() == HomeManager.PageType.Factory && !PlayData.Instance.GetHelpRedisplay(6))
            {
                // Waits half a second before opening the popup.
                yield return new WaitForSeconds(0.5f);

                // あそびかた 一度だけ表示
                PopupManager.GetHowToPlayPopup(6);
            }
            // Polls every frame until no popup remains, then releases the fade-in wait.
            while (PopupManager.IsExistPopUp())
            {
                yield return null;
            }
            HomeManager.Instance().isFadeInWait = false;

        }

        /// <summary>
        /// 情報の更新
        /// </summary>
        private void UpdateLoad()
        {
            // Requires at least one gacha in the API list, because the loops below index the
            // sorted list directly.
            gachaSortDataList.Clear();
            //ガチャリストAPIデータからガチャリスト取得
            List<GachaItem> apiList = m_homeManager.isGachaApiData.isGachaLists;

            // 初登場を優先させつつDisplayOrder順に並び変える
            gachaSortDataList = apiList.OrderByDescending(x => x.initalSelectionflg).ThenBy(x => x.displayOrder).ToList();

            // 表示に関する優先性
            int[] priorityOrder = { 2, 1, 0, 3, 4 };
            // The first loop fills positions 2, 1 and 0 with sort indices 0, 1 and 2, wrapping to
            // 0 if the list is shorter. With 5 gachas, the centre (position 2) gets item 0,
            // position 1 gets item 1, and position 0 gets item 2.
            int j = 0;
            for (int i = 0; i < 3; i++)
            {
                if (j >= gachaSortDataList.Count) { j = 0; }
                CreateBanner(priorityOrder[i], j, gachaSortDataList[j]);
                j++;
            }

            // The second loop fills positions 3 and 4 counting back from the last item. With 5
            // gachas, position 3 gets item 4 and position 4 gets item 3, so left to right the
            // banners show 2, 1, 0, 4, 3.
            j = gachaSortDataList.Count - 1;
            for (int i = 3; i < GACHA_VIEW_MAX; i++)
            {
                if (j < 0) { j = gachaSortDataList.Count - 1; }
                CreateBanner(priorityOrder[i], j, gachaSortDataList[j]);
                j--;
            }

            // After sorting, list index equals screen position, and every later method relies on
            // index 2 being the centre banner.
            m_bannerObjectList.Sort((GachaListData a, GachaListData b) =>
            {
                return a.GetPosNumber() - b.GetPosNumber();
            });

            PointInfoUpdate(m_bannerObjectList[2].GetGachaData().type);
            BannerInfoUpdate();

            // パターンテーブル
            int patternCount = gachaSortDataList.Count;
            string patternStr = string.Empty;

            // Picks the pattern indicator layout by gacha count: 3 gives "00", 4 gives "01", 5
            // gives "02", and any other count gives "non".
            switch (patternCount)
            {
                case 3:
                    patternStr = "00";
                    break;
                case 4:
                    patternStr = "01";
                    break;
                case 5:
                    patternStr = "02";
                    break;
                default:
                    patternStr = "non";
                    break;
            }

            AbsoluteLayout patternTableChild = m_patternTable.View as AbsoluteLayout;
            // Only AbsoluteLayout children get the pattern label.
            for(int i = 0; i < patternTableChild.viewCount; i++)
            {
                ViewBase child = patternTableChild[i];
                if (child is AbsoluteLayout)
                {
                    child.StartAnimGoStop(patternStr);
                }
            }

            PetternTableUpdate();
            // The home manager is told loading is finished only after the banners, prices and
            // indicators are set.
            m_homeManager.LoadEnd();
        }

        /// <summary>
        /// While the material gacha is selected, the point text follows material balance changes
        /// made elsewhere. The previous value is stored every frame whatever type is selected.
        /// </summary>
        private void Update()
        {
            // 未接続でのポイント補正
            if (m_prevMaterial != PlayData.Instance.isMaterial && m_selectItemType == ItemType.Material)
            {
                m_pointTxt.text = PlayData.Instance.isMaterial.ToString("N0");
            }
            m_prevMaterial = PlayData.Instance.isMaterial;

            //入力された判定
            if (isTouchPermission && !m_homeManager.IsExistPopUp())
            {
                // Converts the mouse Y to a top-origin value. With integer division and a height
                // of 1920, only presses between 320 and 1344 pixels from the top count as swipes.
                float touchPosY = Screen.height - Input.mousePosition.y;
                if (Screen.height / 2 - Screen.height / 3 < touchPosY && touchPosY < Screen.height / 2 + Screen.height / 5)
                {
                    // The press and release must both fall inside the band. Otherwise the start or
                    // end position keeps an older value.
                    if (Input.GetMouseButtonDown(0))
                    {
                        m_touchStartPosX = Input.mousePosition.x;
                    }

                    if (Input.GetMouseButtonUp(0))
                    {
                        m_touchEndPosX = Input.mousePosition.x;
                        // A release inside the band is tested against the stored start position.
                        CheckDirection();
                    }
                }
            }
        }

        /// <summary>
        /// バナー部分を作ります
        /// </summary>
        private void CreateBanner(int posNumber, int sortNumber, GachaItem gachaItem)
        {
            // Each banner becomes the first sibling when it is created. Position 2 is created
            // first, so it ends up last and drawn on top of the others.
            GameObject bannner = ResourceAccessor.GetCommonPrefab("oth_factory_select_list_layout_root", gameObject.transform);
            bannner.transform.SetParent(gameObject.transform, false);
            bannner.transform.SetAsFirstSibling();

            // The banner learns its screen position, its index in the sorted list and its gacha
            // data.
            bannner.GetComponent<GachaListData>().SetUp(posNumber, sortNumber, gachaItem);
            m_bannerObjectList.Add(bannner.GetComponent<GachaListData>());
        }

        private void LoadGachaPlayObject(GachaType gachaType, int itemType, int itemValue)
        {
            // The play animation goes under uGuiCanvas/Main, directly after this controller in
            // sibling order, so it draws above the top screen.
            var playObject = ResourceAccessor.GetPrefab("root_factory_play_anim_layout_root", GameObject.Find("uGuiCanvas/Main").transform);
            playObject.transform.SetSiblingIndex(gameObject.transform.GetSiblingIndex() + 1);
            playObject.GetComponent<GachaPlayController>().Setup((int)gachaType, itemType, itemValue);
            // A sound controller is added to each spawned play object.
            playObject.AddComponent<GachaPlaySoundController>();
        }

        /// <summary>
        /// 入力された開始位置から方向を割り出しバナー判定する
        /// </summary>
        private void CheckDirection()
        {
            // Zero means no position was recorded, since TouchPermission resets both values to
            // zero. A touch at exactly x = 0 is ignored.
            if (m_touchStartPosX != 0 && m_touchEndPosX != 0)
            {
                float diff = m_touchEndPosX - m_touchStartPosX;

                // A move of more than SWIPE_VALUE_MAX pixels to the right shows the banner to the left.
                if (diff > SWIPE_VALUE_MAX)
                {
                    LeftArrowButton_OnClick();
                }
                else if (diff < -SWIPE_VALUE_MAX)
                {
                    // A move of more than SWIPE_VALUE_MAX pixels to the left shows the banner to
                    // the right.
                    RightArrowButton_OnClick();
                }
            }
        }

        /// <summary>
        /// oneMore is passed on to Close, where it restarts the Home BGM.
        /// </summary>
        public void OnceGachaButton_OnClick(bool oneMore = false)
        {
            Debug.Log("単発");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            GachaButonEvent(GachaType.Once, oneMore);
        }

        public void TenthGachaButton_OnClick(bool oneMore = false)
        {
            Debug.Log("10連");
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            GachaButonEvent(GachaType.Tenth, oneMore);
        }

        private void GachaButonEvent(GachaType gachType, bool oneMore)
        {
            // onClick stays true from here until the coroutine ends, so a second press during a
            // draw is ignored.
            if (!onClick)
            {
                StartCoroutine(GachaButonEventResponse(gachType, oneMore));
            }
        }

        /// <summary>
        /// ガチャ実行のイベント
        /// </summary>
        /// <param name="gachType">1:単発 or 2:10連</param>
        private IEnumerator GachaButonEventResponse(GachaType gachType, bool oneMore)
        {
            // The draw always targets the centre banner.
            GachaItem targetGachaData = m_bannerObjectList[2].GetGachaData();
            string goldType = string.Empty;
            // Currency names include a trailing space for the popup text. An unknown type leaves
            // the name empty.
            switch (targetGachaData.type) {
                case 1: goldType = "マテリアル "; break;
                case 2: goldType = "ゴールド "; break;
                case 3: goldType = "イイネポイント "; break;
            }

            int priceNum = 0;
            if (gachType == GachaType.Once) {
                priceNum = targetGachaData.simplePrice;
            }
            else {
                priceNum = targetGachaData.continuousPrice;
            }
            //くりかえす
            int playCount = 0;
            if (gachType == GachaType.Once) {
                playCount = 1;
            }
            else {
                playCount = 10;
            }

            // isTouchPermission is cleared so swipes and arrows cannot rotate the carousel during
            // the confirmation or the draw.
            onClick = true;
            isExistCode = true;
            isTouchPermission = false;

            // The first callback only releases the popup and leaves isExistCode true, so the draw
            // goes ahead. The second goes through Close, which clears isExistCode and cancels.
            m_homeManager.ShowOkCancelPopup(
                goldType + priceNum.ToString() + " を消費して\nガチャを" + playCount.ToString() + "回引きます。\nよろしいですか？",
                () => {
                    m_homeManager.ReleasePopupS();
                },
                () => {
                    Close(oneMore);
                });

            // Polls every frame until the popup is gone, then decides from isExistCode.
            while (m_homeManager.IsExistPopUp()) {
                yield return null;
            }
            if (isExistCode) {
                // The balance is checked on the client before the API is called.
                if (ParameterCheck(targetGachaData.type, priceNum)) {
                    //抽選APIの実行
                    bool isError = false;
                    // The API coroutine runs to completion here. Its error callback only sets the
                    // local flag.
                    yield return m_homeManager.isGachaApiData.GachaPlay(targetGachaData.gachaID, (int)gachType, ()=> { isError = true; });
                    if (isError)
                    {
                        // If the API call fails, this exits early after allowing input again.
                        onClick = false;
                        // After an error, touch is allowed again so the player can retry.
                        TouchPermission();
                        yield break;
                    }

                    // 通信の終了でここを抜ける
                    if (!isError) {
                        // The point display reads PlayData again after the draw.
                        PointInfoUpdate(targetGachaData.type);
                        LoadGachaPlayObject(gachType, targetGachaData.type, priceNum);
                    }
                }
                else {
                    SoundManager.Instance.PlaySE(SoundManager.AudioData.AutoSelect);

                    // When funds are short, closing the message goes through Close, which
                    // re-enables touch. On the success path, isTouchPermission stays false in this
                    // method.
                    m_homeManager.ShowOkPopup(
                        goldType + " が不足しています。",
                        () => Close(oneMore),
                        false,
                        false);
                }
            }
            // Reached after a cancel, a shortfall or a success, so the play buttons accept presses
            // again.
            onClick = false;
        }

        /// <summary>
        /// ポイント表示の三種類
        /// </summary>
        /// <param name="itemType">アイテムの種類</param>
        private void PointInfoUpdate(int itemType)
        {
            // Also switches the currency that Update tracks.
            m_selectItemType = (ItemType)itemType;

            switch (itemType) {
                case 1: m_pointTxt.text = PlayData.Instance.isMaterial.ToString("N0"); break;
                case 2: m_pointTxt.text = PlayData.Instance.isMoney.ToString("N0"); break;
                case 3: m_pointTxt.text = PlayData.Instance.isNice.ToString("N0"); break;
            }

            // The animation label is the type minus 1, so type 2 (gold) becomes "01".
            string animStr = (itemType - 1).ToString("00");

            AbsoluteLayout child = m_PointObject.View as AbsoluteLayout;
            for (int i = 0; i < child.viewCount; i++) {
                child[i].StartAnimGoStop(animStr);
            }
        }

        /// <summary>
        /// プレイデータのガチャが引けるか？
        /// </summary>
        private bool ParameterCheck(int type, int price) {
            // An unknown type counts as not affordable.
            bool result = false;
            switch (type) {
                case 1: result = PlayData.Instance.isMaterial >= price; break;
                case 2: result = PlayData.Instance.isMoney >= price; break;
                case 3: result = PlayData.Instance.isNice >= price; break;
            }
            return result;
        }

        /// <summary>
        /// ポップを閉じます
        /// </summary>
        private void Close(bool oneMore)
        {
            m_homeManager.ReleasePopupS();

            // Only a oneMore close stops the BGM and starts the Home track.
            if (true == oneMore)
            {
                //一度BGMを止める
                SoundManager.Instance.StopBGM();
                //他の所で使用されているかもしれないので
                SoundManager.Instance.PlayBGM(SoundManager.AudioData.Home);
            }

            // Clearing isExistCode makes a waiting GachaButonEventResponse skip the draw.
            isExistCode = false;
            TouchPermission();
        }

        /// <summary>
        /// バナーのアイテム表示を切り替えます
        /// </summary>
        private void BannerInfoUpdate()
        {
            // Refreshes the currency, icons and prices from whichever banner is now at index 2.
            GachaItem targetGachaData = m_bannerObjectList[2].GetGachaData();

            PointInfoUpdate(targetGachaData.type);

            switch (targetGachaData.type) {
                case 1:
                    // マテリアル
                    IconUpdate(m_onceItemObject, "00");
                    IconUpdate(m_tenthItemObject, "00");
                    break;
                case 2:
                    // ゴールド
                    IconUpdate(m_onceItemObject, "01");
                    IconUpdate(m_tenthItemObject, "01");
                    break;
                case 3:
                    // イイネポイント
                    IconUpdate(m_onceItemObject, "02");
                    IconUpdate(m_tenthItemObject, "02");
                    break;
            }

            // N0 formats prices with group separators and no decimals, for example 3000 becomes
            // "3,000".
            m_onceGachaPrice.text = targetGachaData.simplePrice.ToString("N0");
            m_tenthGachaPrice.text = targetGachaData.continuousPrice.ToString("N0");
        }

        /// <summary>
        /// アイテムアイコンの表示変更
        /// </summary>
        private void IconUpdate(UguiInfoComponent target, string labelName)
        {
            // Only AbsoluteLayout children get the icon label.
            AbsoluteLayout child = target.View as AbsoluteLayout;
            for (int i = 0; i < child.viewCount; i++) {
                ViewBase view = child[i];
                if (view is AbsoluteLayout) {
                    view.StartAnimGoStop(labelName);
                }
            }
        }

        /// <summary>
        /// 左矢印ボタンを押した時のイベントです
        /// </summary>
        private void LeftArrowButton_OnClick()
        {
            // 移動中はボタンが反応しないよう
            if (!isTouchPermission == true) { return; }
            // While a draw is in progress, isTouchPermission is false, so this returns early and
            // rotation stays blocked.
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(LeftArrowButtonCoroutine());
        }

        /// <summary>
        /// 左矢印ボタン
        /// </summary>
        private IEnumerator LeftArrowButtonCoroutine()
        {
            // The next index is one less than the rightmost banner's index, wrapping to the last
            // item. With layout 2, 1, 0, 4, 3 the rightmost shows 3, so sortCount becomes 2.
            int sortCount = m_bannerObjectList[4].GetSortNumber() - 1;
            if (sortCount < 0) { sortCount = gachaSortDataList.Count - 1; }

            // 左回転移動
            for (int i = 0; i < m_bannerObjectList.Count; i++) {
                // Every banner gets the same index and item, and each one applies its own left
                // rotation.
                m_bannerObjectList[i].LoopLeft(sortCount, gachaSortDataList[sortCount]);
            }

            // The leftmost entry moves to the end, so list index keeps matching screen position
            // after the shift.
            GachaListData towork = m_bannerObjectList[0];   // 一時的に格納
            m_bannerObjectList.RemoveAt(0);                 // 削除
            m_bannerObjectList.Add(towork);                 // 後ろに追加

            BannerInfoUpdate();
            PetternTableUpdate();

            // The arrow buttons are reset 0.1 seconds after the rotation.
            yield return new WaitForSeconds(0.1f);

            m_leftArrowButton.Reset();
            m_rightArrowButton.Reset();
        }

        /// <summary>
        /// 右矢印ボタンを押した時のイベントです
        /// </summary>
        private void RightArrowButton_OnClick()
        {
            // 移動中はボタンが反応しないよう
            if (!isTouchPermission == true) { return; }
            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
            StartCoroutine(RightArrowButtonCoroutine());
        }

        /// <summary>
        /// 右矢印ボタン
        /// </summary>
        private IEnumerator RightArrowButtonCoroutine()
        {
            // The next index is one more than the leftmost banner's index, wrapping to 0 past the
            // last item.
            int sortCount = m_bannerObjectList[0].GetSortNumber() + 1;
            if (sortCount > gachaSortDataList.Count - 1) { sortCount = 0; }

            // 右回転移動
            for (int i = 0; i < m_bannerObjectList.Count; i++) {
                m_bannerObjectList[i].LoopRight(sortCount, gachaSortDataList[sortCount]);
            }

            // The rightmost entry moves to the front, mirroring the left rotation.
            GachaListData towork = m_bannerObjectList[4];   // 一時的に格納
            m_bannerObjectList.RemoveAt(4);                 // 削除
            m_bannerObjectList.Insert(0, towork);           // 前に追加

            BannerInfoUpdate();
            PetternTableUpdate();

            yield return new WaitForSeconds(0.1f);

            m_leftArrowButton.Reset();
            m_rightArrowButton.Reset();
        }

        /// <summary>
        /// パターンポインタの表示表現をします
        /// </summary>
        private void PetternTableUpdate()
        {
            // m_patternPointTable needs at least as many entries as there are gachas. Each entry
            // is first set to the normal label.
            for (int i = 0; i < gachaSortDataList.Count; i++)
            {
                AbsoluteLayout petternChild = m_patternPointTable[i].View as AbsoluteLayout;
                for(int j = 0; j < petternChild.viewCount; j++)
                {
                    petternChild[j].StartAnimGoStop("00"); // 通常
                }
            }

            // The indicator matching the centre banner's sort index is highlighted.
            int currentSelectNumber = m_bannerObjectList[2].GetSortNumber();
            AbsoluteLayout selectChiild = m_patternPointTable[currentSelectNumber].View as AbsoluteLayout;
            for(int i = 0; i < selectChiild.viewCount; i++)
            {
                selectChiild[i].StartAnimGoStop("01"); // 選択中
            }
        }

        /// <summary>
        /// 触れる事を可能にする
        /// </summary>
        public void TouchPermission()
        {
            // Zeroing both positions makes CheckDirection ignore a release until a new press
            // inside the band is recorded.
            m_touchStartPosX = 0;
            m_touchEndPosX = 0;
            isTouchPermission = true;
        }

        /// <summary>
        /// 許可されているかどうか
        /// </summary>
        public bool GetTouchPermission()
        {
            return isTouchPermission;
        }

        /// <summary>
        /// 中央のボタンに触れているかどうか(ボタンを触りながら左右に動かしていないかどうか)
        /// </summary>
        public bool GetButtonState()
        {
            // Returns true while the pointer is within 100 pixels either side of where the touch
            // began, so the press counts as a tap rather than a drag.
            bool result = false;
            float diff = Input.mousePosition.x - m_touchStartPosX;

            // The touch counts as a press, not a drag, while the pointer stays within SWIPE_VALUE_MAX pixels
            // of where it went down.
            if (diff < SWIPE_VALUE_MAX && diff > -SWIPE_VALUE_MAX) {
                result = true;
            }
            return result;
        }

        //入力を受け付けるかどうか
        private bool isTouchPermission = true;
        //ガチャリストデータ
        private List<GachaItem> gachaSortDataList = new List<GachaItem>();
    }
}
