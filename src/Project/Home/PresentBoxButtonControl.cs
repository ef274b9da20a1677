/*
 * Drives the present box screen. It builds one PresentCell for each entry in the home manager's
 * present box data, inside a vertically laid out scroll area. It keeps the page counter and the
 * first, previous, next and last buttons in step with that data, and runs the page-change,
 * receive-all and receive-one requests as coroutines. Every request goes through the shared
 * isPresentBoxApiData object, and each success is followed by ReloadList and then SetPage, so the
 * cells and page buttons show the refreshed data. The m_onClick flag stays set while a coroutine
 * runs, and every button handler returns early meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

namespace Project.Home
{
    public class PresentBoxButtonControl : PrefabObjectBase
    {
        private readonly string Explain = "受け取れる\nプレゼントはありません。";

        /// <summary>
        /// 表示タイプ
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.UguiInfoComponent m_displayType = null;

        /// <summary>
        /// テキスト親
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.UguiInfoComponent m_textParent = null;

        /// <summary>
        /// 下部の文面
        /// </summary>
        [SerializeField]
        UnityEngine.UI.Text m_explain = null;

        /// <summary>
        /// 最初のページボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_firstButton = null;

        /// <summary>
        /// 最後のページボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_lastButton = null;

        /// <summary>
        /// 前ページボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_prevButton = null;

        /// <summary>
        /// 次ページボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_nextButton = null;

        /// <summary>
        /// 全受け取りボタン
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUIButton m_receiveButton = null;

        /// <summary>
        /// 選択ページ
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUINumber m_selectPage = null;

        /// <summary>
        /// 最大ページ
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.LayoutUGUINumber m_maxPage = null;

        /// <summary>
        /// スクロールエリア
        /// </summary>
        [SerializeField]
        ToolSystem.Gfx.ScrollRectEx m_scrollArea = null;

        /// <summary>
        /// プレゼントセルのプレハブ
        /// </summary>
        [SerializeField]
        GameObject m_presentCellPrefab = null;


        /// <summary>
        /// ホーム画面マネージャー
        /// </summary>
        HomeManager m_homeManager = null;

        /// <summary>
        /// 最大ページ番号
        /// </summary>
        int m_maxPageNo = 0;

        /// <summary>
        /// 選択中のページ番号
        /// </summary>
        int m_selectPageNo = 0;

        /// <summary>
        /// Set true when the receive-all confirmation opens; the popup's second callback clears it,
        /// and AllReceiveResponse sends the receive request only if it is still true once the popup
        /// is gone.
        /// </summary>
        bool isExistCode = false;

        /// <summary>
        /// クリックフラグ
        /// </summary>
        bool m_onClick = false;

        /// <summary>
        /// 現在の表示範囲
        /// </summary>
        Rect m_viewAreaRect;

        // Start is called before the first frame update
        private void Start()
        {
            // Cached here because SetPage, called a few lines below, reads the present box data
            // through this field.
            m_homeManager = HomeManager.Instance();
            // ボタン設定
            m_firstButton.onClick.AddListener(this.FirstButton_OnClick);
            m_lastButton.onClick.AddListener(this.LastButton_OnClick);
            m_prevButton.onClick.AddListener(this.PrevButton_OnClick);
            m_nextButton.onClick.AddListener(this.NextButton_OnClick);
            m_receiveButton.onClick.AddListener(AllReceiveButton_OnClick);

            // ページ設定
            SetPage();

            //下部の文面
            m_explain.text = Explain;

            // 画面フェードイン時に移動
            HomeManager.Instance().SetFadeInAction(() =>
            {
                m_displayType.View.StartAnimGoStop("st_wait_k01", "st_stop");
            });

            // 画面フェードアウト時に移動
            HomeManager.Instance().SetFadeOutAction(() =>
            {
                m_displayType.View.StartAnimGoStop("go_out", "st_out");
            });

            // スクロールエリアデータ最適化 
            m_scrollArea.onValueChanged.AddListener(ScrollArea_OnValueChanged);

            // 縦にしか動かないように
            m_scrollArea.horizontal = false;

            // スクローラーの表示設定
            m_scrollArea.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;

            // スクローラーの縦並びを設定
            var verticalLayoutGroup = m_scrollArea.content.gameObject.AddComponent<VerticalLayoutGroup>();
            verticalLayoutGroup.padding = new RectOffset(0, 7, 0, 0); // 右に7pxの余白
            verticalLayoutGroup.spacing = 7f;
            verticalLayoutGroup.childControlWidth = true;
            // With height control off, each cell keeps its prefab height and the group drives only
            // its width.
            verticalLayoutGroup.childControlHeight = false;
            verticalLayoutGroup.childForceExpandWidth = false;
            verticalLayoutGroup.childForceExpandHeight = true;
            var contentSizeFitter = m_scrollArea.content.gameObject.AddComponent<ContentSizeFitter>();
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            // PreferredSize vertical fit grows the content to the stacked height of all cells plus
            // the 7px spacing, which is what gives the scroll rect something to scroll through.
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            // Cells are built from the list the home manager's present box data holds at this
            // moment; other pages arrive through GetPage.
            List<PresentData> presentDatas = HomeManager.Instance().isPresentBoxApiData.isDatas;
            // The viewport's world rect is taken once and handed to every cell, so each can run
            // its VisibleCheck against it during Setup.
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            foreach (PresentData presentData in presentDatas)
            {
                // Passing false for worldPositionStays keeps the prefab's local placement under
                // the content instead of its world placement.
                GameObject setupGameObject = Instantiate(m_presentCellPrefab, m_scrollArea.content.transform, false);
                PresentCell presentCell = setupGameObject.GetComponent<PresentCell>();
                presentCell.Setup(presentData, m_viewAreaRect);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Checked every frame: once the content has no cells, the receive-all button is
            // disabled and the text parent plays its "01" animation. Children removed with Destroy
            // still count until the end of the frame, so this reacts on a later frame.
            if (m_scrollArea.content.transform.childCount <= 0)
            {
                m_receiveButton.SetValid(false);
                m_textParent.View.StartAnimGoStop("01");
            }
        }

        /// <summary>
        /// 表示範囲を計算して生成
        /// </summary>
        /// <param name="value"></param>
        public void ScrollArea_OnValueChanged(Vector2 value)
        {
            // Recomputed on every scroll change, and each cell rechecks its visibility against the
            // fresh rect.
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);
            for (int i = 0; i < m_scrollArea.content.childCount; i++)
            {
                // Every child of the content is expected to carry a PresentCell; children are only
                // added by Start and ReloadList, both from the cell prefab.
                m_scrollArea.content.GetChild(i).GetComponent<PresentCell>().VisibleCheck(m_viewAreaRect);
            }
        }

        /// <summary>
        /// ページの設定
        /// </summary>
        private void SetPage()
        {
            //最大ページを設定
            m_maxPageNo = m_homeManager.isPresentBoxApiData.isMaxPageNo;
            m_maxPage.SetNumber(m_homeManager.isPresentBoxApiData.isMaxPageNo);

            // A maximum of zero means there are no pages, so the shown page is forced to zero
            // instead of taking isPageNo.
            if (m_maxPageNo == 0)
            {
                m_selectPageNo = 0;
            }
            else
            {
                m_selectPageNo = m_homeManager.isPresentBoxApiData.isPageNo;
            }

            m_selectPage.SetNumber(m_selectPageNo);
            // Example: with 3 pages and page 1 selected, first and previous are disabled and next
            // and last are enabled; with 0 pages every navigation button is disabled because 0 < 0
            // is false.
            m_firstButton.SetValid(2 <= m_selectPageNo);
            m_prevButton.SetValid(2 <= m_selectPageNo);
            m_nextButton.SetValid(m_selectPageNo < m_maxPageNo);
            m_lastButton.SetValid(m_selectPageNo < m_maxPageNo);
        }

        // 最終ページへ移動
        public void LastButton_OnClick()
        {
            // Taps are ignored while a request coroutine is running, so repeated taps cannot start
            // several requests; the other handlers below use the same guard.
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Debug.Log("最終ページに飛ぶ");
            // Only the target page is chosen here; GetPage sends it, and SetPage later reads the
            // page number back from the data.
            m_selectPageNo = m_maxPageNo;
            StartCoroutine(GetPage());
        }

        // 最初のページへ移動
        public void FirstButton_OnClick()
        {
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Debug.Log("最初のページに飛ぶ");
            m_selectPageNo = 1;
            StartCoroutine(GetPage());
        }

        // 前のページへ移動
        public void PrevButton_OnClick()
        {
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Debug.Log("前のページへ");
            // Stays at 1 or above because SetPage disables the previous button below page 2.
            m_selectPageNo--;
            StartCoroutine(GetPage());
        }

        // 次のページへ移動
        public void NextButton_OnClick()
        {
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Debug.Log("次のページへ");
            // Stays within the page count because SetPage disables the next button once the
            // selected page reaches the maximum.
            m_selectPageNo++;
            StartCoroutine(GetPage());
        }

        // まとめて受け取るボタン
        public void AllReceiveButton_OnClick()
        {
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            Debug.Log("まとめて受け取るボタンが押されました");
            StartCoroutine(AllReceiveResponse());
        }

        // ひとつ受け取るボタン
        public void OnceReceiveButton_OnClick(int cell, int pageNo)
        {
            if (m_onClick == true)
            {
                return;
            }

            SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect, false);
            // The cell number is passed on as the unique id argument of the single receive
            // request.
            StartCoroutine(OnceReceiveResponse(cell, pageNo));
        }

        /// <summary>
        /// 指定したページへ遷移
        /// </summary>
        /// <returns></returns>
        IEnumerator GetPage()
        {
            // Set before the request and cleared at the end whether or not the request succeeded.
            m_onClick = true;

            // ページのセット
            m_homeManager.isPresentBoxApiData.isPageNo = m_selectPageNo;

            yield return m_homeManager.isPresentBoxApiData.PresentBox(false);

            // On failure neither the list nor the page controls are refreshed.
            if (m_homeManager.isPresentBoxApiData.isSuccess)
            {
                ReloadList();
                SetPage();
            }

            m_onClick = false;
            yield break;
        }

        /// <summary>
        /// まとめて受け取るが押された時のAPIレスポンス
        /// </summary>
        /// <returns></returns>
        IEnumerator AllReceiveResponse()
        {
            m_onClick = true;
            isExistCode = true;

            // ポップアップ生成
            m_homeManager.GetPopupSmall().GetComponent<PopupS_Controller>().PresentGetAllPopup
                (
                    () =>
                    {
                        m_homeManager.ReleasePopupS();
                    },
                    () =>
                    {
                        // This callback clears isExistCode, so the receive requests below are
                        // skipped.
                        m_homeManager.ReleasePopupS();
                        isExistCode = false;
                    }
                );

            // Polls once per frame until either callback has released the confirmation popup.
            while (m_homeManager.IsExistPopUp())
            {
                yield return null;
            }

            // Still true only when the popup closed through its first callback.
            if (isExistCode)
            {
                // タップ不可
                m_homeManager.SetValid(false);

                //プレゼント受取APIを叩く
                yield return m_homeManager.isPresentBoxApiData.PresentBoxAll();

                // After the receive-all request, the list is fetched again with PresentBox(true)
                // before the screen is refreshed; taps are enabled again afterwards even when
                // either request failed.
                if (m_homeManager.isPresentBoxApiData.isSuccess)
                {
                    //プレゼント取得APIを叩く
                    yield return m_homeManager.isPresentBoxApiData.PresentBox(true);

                    if (m_homeManager.isPresentBoxApiData.isSuccess)
                    {
                        //ホーム画面API
                        m_homeManager.isHomeApiControer.HomeShopStart(() =>
                        {

                        });

                        // Header refresh, list rebuild and page controls come before the result
                        // popup, which reads the receive-all response stored by the request.
                        m_homeManager.SetHeaderInfo();

                        ReloadList();
                        SetPage();

                        // 結果表示
                        ShowPopup();
                    }
                }

                // タップ可
                m_homeManager.SetValid(true);
            }

            // Cleared on every path, including when the popup closed through its second callback.
            m_onClick = false;
            yield break;

        }

        /// <summary>
        /// Builds the receive-all result text: one formatted line each for material and gold when
        /// the amount is positive, then a closing sentence chosen by getUpFlg and getFlg. Example:
        /// material 1200, gold 0, getUpFlg false and getFlg false give the material line with 1,200
        /// followed by the plain closing sentence in a normal popup.
        /// </summary>
        void ShowPopup()
        {
            // メッセージの作成
            string tempMessage = "";
            var prbGetAll = m_homeManager.isPresentBoxApiData.isPboxGetAllResponse;

            // 受け取ったものを表示させる
            if (prbGetAll.getMateriaPoint > 0) // マテリアル
            {
                // N0 adds group separators under the current culture, for example 12345 becomes
                // 12,345 with comma grouping.
                tempMessage += "マテリアル × " + prbGetAll.getMateriaPoint.ToString("N0") + "\n";
            }
            if (prbGetAll.getGoldPoint > 0) // ゴールド
            {
                tempMessage += "ゴールド × " + prbGetAll.getGoldPoint.ToString("N0") + "\n";
            }

            // 受け取りを受け取れなかったものがあるかを判別し表示させる
            if (prbGetAll.getUpFlg)
            {
                if (prbGetAll.getFlg)
                {
                    // Whether a currency line was already written decides between the two
                    // wordings.
                    if (string.IsNullOrEmpty(tempMessage))
                    {
                        //配送カプセルは受け取れたが、受け取れなかったものがある
                        tempMessage += "プレゼントを受け取りました。\n一部スタック上限で受け取る\nことが出来ませんでした";
                    }
                    else
                    {
                        tempMessage += "その他のプレゼントを受け取りました。\n一部スタック上限で受け取る\nことが出来ませんでした";
                    }
                }
                else
                {
                    // すべて受け取れなかった
                    if (string.IsNullOrEmpty(tempMessage))
                    {
                        tempMessage += "スタック上限を超えるため受け取る\nことが出来ませんでした。";
                    }
                    else
                    {
                        tempMessage += "一部スタック上限で受け取る\nことが出来ませんでした。";
                }
            }

                // The error-styled popup is shown in every getUpFlg case, whichever sentence was
                // appended.
                m_homeManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup(PopupS_Controller.TitleType.Error, PopupS_Controller.InfoLevel.Error, tempMessage,
                    () =>
                    {
                        m_homeManager.ReleasePopupS();
                        isExistCode = false;
                    }, true);
            }
            else
            {
                // 受け取りを受け取れなかったものが無い
                if (prbGetAll.getFlg)
                {
                    if (string.IsNullOrEmpty(tempMessage))
                {
                    tempMessage += "プレゼントを受け取りました。";
                    }
                    else
                    {
                        tempMessage += "その他のプレゼントを受け取りました。";
                    }
                    
                }
                else
                {
                    // With getFlg false the sentence follows the currency lines directly; if both
                    // amounts were zero it stands alone.
                    tempMessage += "を受け取りました。";
                }

                // ポップアップ生成
                m_homeManager.GetPopupSmall().GetComponent<PopupS_Controller>().OkPopup
                (
                    PopupS_Controller.TitleType.Empty,
                    PopupS_Controller.InfoLevel.Normal,
                    tempMessage,
                    () =>
                    {
                        m_homeManager.ReleasePopupS();
                        isExistCode = false;
                    },
                    true
                );
            }
        }

        /// <summary>
        /// ひとつ受け取るが押されたAPI処理
        /// </summary>
        /// <returns></returns>
        IEnumerator OnceReceiveResponse(int uniqueId, int page)
        {
            m_onClick = true;

            //プレゼント受取APIを叩く
            yield return m_homeManager.isPresentBoxApiData.PresentBoxGet(uniqueId, page);

            if (m_homeManager.isPresentBoxApiData.isSuccess)
            {
                //１件しかない場合前のページに戻る
                if (m_selectPageNo > 1 && m_scrollArea.content.transform.childCount - 1 <= 0)
                {
                    m_homeManager.isPresentBoxApiData.isPageNo--;
                }

                //プレゼント取得APIを叩く
                yield return m_homeManager.isPresentBoxApiData.PresentBox(false);

                if (m_homeManager.isPresentBoxApiData.isSuccess)
                {
                    m_homeManager.SetHeaderInfo();

                    ReloadList();
                    SetPage();

                    // Uses the home manager's regular popup, released with ReleasePopup, unlike
                    // the small popup used for receive-all.
                    m_homeManager.ShowOkPopup(MakeMessageCell(),
                    () =>
                    {
                        m_homeManager.ReleasePopup();
                    }, false, true);
                }
            }

            m_onClick = false;
            yield break;
        }

        /// <summary>
        /// セルのメッセージ作成
        /// </summary>
        /// <returns></returns>
        private string MakeMessageCell()
        {
            // getFlg selects a fixed message. Otherwise at most one currency line is written,
            // material before gold, followed by the closing sentence, so with both amounts zero
            // only the closing sentence is returned. Example: gold 300 and material 0 give the
            // gold line with 300, then the closing sentence.
            string ret = "";
            PboxGetResponse pboxGetResponse = m_homeManager.isPresentBoxApiData.isPboxGetResponse;

            if (pboxGetResponse.getFlg)
            {
                ret = "プレゼントを受け取りました。";
            }
            else
            {

                // 受け取ったものを表示させる
                if (pboxGetResponse.getMateriaPoint > 0) // マテリアル
                {
                    ret = "マテリアル × " + pboxGetResponse.getMateriaPoint.ToString("N0") + "\n";
                }
                else if (pboxGetResponse.getGoldPoint > 0) // ゴールド
                {
                    ret = "ゴールド × " + pboxGetResponse.getGoldPoint.ToString("N0") + "\n";
                }

                ret += "を受け取りました。";
            }

            return ret;
        }

        /// <summary>
        /// セルをもう一度作成し直す
        /// </summary>
        public void ReloadList()
        {
            List<PresentData> presentDatas = new List<PresentData>();
            presentDatas.AddRange(HomeManager.Instance().isPresentBoxApiData.isDatas);

            // Destroy takes effect at the end of the frame, so the old cells still sit under the
            // content while the new ones are added after them.
            foreach (Transform n in m_scrollArea.content.transform)
            {
                Destroy(n.gameObject);
            }

            // スクロールバーを一番上に移動
            m_scrollArea.verticalNormalizedPosition = 1.0f;

            // Refreshed so the new cells are set up against the viewport's current world rect.
            m_viewAreaRect = m_scrollArea.GetComponent<RectTransform>().GetWorldRect(Vector2.one);

            foreach (PresentData presentData in presentDatas)
            {
                GameObject setupGameObject = Instantiate(m_presentCellPrefab, m_scrollArea.content.transform, false);
                PresentCell presentCell = setupGameObject.GetComponent<PresentCell>();
                presentCell.Setup(presentData, m_viewAreaRect);
            }
        }
    }
}
