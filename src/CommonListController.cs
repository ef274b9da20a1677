/*
 * Shows a panel of six list-jump buttons beside a scroll list after the scroll position has stayed
 * still for WAIT_TIME seconds, and slides the panel away when the user scrolls again.
 * SetScrollRect must run before Start, because it supplies the scroll rect. That scroll rect's
 * onValueChanged drives ScrollRect_OnValueChanged, and its first content child sets the row
 * height. Update watches the rounded scroll position, and SlideButton animates the panel and sets
 * isButtonEnable, which gates clicks. Clicks start coroutines that move the list row by row or to
 * either end, with isButtonJump set so the panel stays up, then recompute m_listIndex from the
 * content offset.
 */
using Project.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// リストのジャンプボタン制御
/// </summary>
public class CommonListController : PrefabObjectBase
{
    /// <summary>
    /// scrollRect
    /// </summary>
    private ToolSystem.Gfx.ScrollRectEx m_scrollRect;

    /// <summary>
    /// reuseScrollRect
    /// </summary>
    private ReuseScrollRect m_reuseScrollRect;

    /// <summary>
    /// 一番上に戻るボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_gotoTopButton;

    /// <summary>
    /// 20戻るボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_prev20Button;

    /// <summary>
    /// 10戻るボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_prev10Button;

    /// <summary>
    /// 10進むボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_next10Button;

    /// <summary>
    /// 20進むボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_next20Button;

    /// <summary>
    /// 一番下にいくボタン
    /// </summary>
    [SerializeField] private ToolSystem.Gfx.LayoutUGUIButton m_gotoBottomButton;

    /// <summary>
    /// Row index at the top of the view, derived in GetIndex from the content offset; the prev/next
    /// clamps and ScrollJump's step targets count from it.
    /// </summary>
    public int m_listIndex = 0;
    /// <summary>
    /// Turns true only after the slide-in coroutine finishes. While false, clicks are ignored;
    /// while true, any scroll not caused by a button hides the panel.
    /// </summary>
    private bool isButtonEnable = false;

    //------------アニメーション用定数------------
    /// <summary>
    /// 表示待ち時間
    /// </summary>
    float WAIT_TIME = 1;
    /// <summary>
    /// 表示スピード
    /// </summary>
    float MOVE_SPEED = 20;
    /// <summary>
    /// 表示位置の補正値
    /// </summary>
    float CORRECTION_VALUE = 100f; //スクロール位置の最小桁までの長さ（スクロール停止時にほぼ同じ値として扱える用に）
    /// <summary>
    /// bkPos and m_scrollPos hold the scroll position rounded down to steps of 1/CORRECTION_VALUE;
    /// Update treats the list as stopped while they match from frame to frame.
    /// </summary>
    float bkPos = 0;   //前回のスクロール位置
    float m_scrollPos = 0;  //現在のスクロール位置
    private bool isSlide = false;   //スライド中かどうか
    /// <summary>
    /// Set by the jump coroutines for their whole run so the scroll changes they cause don't make
    /// ScrollRect_OnValueChanged hide the panel.
    /// </summary>
    private bool isButtonJump = false;
    /// <summary>
    /// Seconds the rounded position has stayed unchanged, compared by Update against WAIT_TIME.
    /// </summary>
    float waitCount = 0;

    //最大表示数
    private const int m_viewRowCount = 4;

    /// <summary>
    /// 要素数
    /// </summary>
    private int m_contentCount;

    /// <summary>
    /// Contentの高さ
    /// </summary>
    private float m_nodeHeight;

    /// <summary>
    /// Content
    /// </summary>
    private RectTransform m_contentRect;

    // Use this for initialization
    void Start()
    {
        // Each button passes its own ButtonType to the one shared handler.
        m_gotoTopButton.onClick.AddListener(() => ListButton_OnClick(ButtonType.top));
        m_prev20Button.onClick.AddListener(() => ListButton_OnClick(ButtonType.prev20));
        m_prev10Button.onClick.AddListener(() => ListButton_OnClick(ButtonType.prev10));
        m_next10Button.onClick.AddListener(() => ListButton_OnClick(ButtonType.next10));
        m_next20Button.onClick.AddListener(() => ListButton_OnClick(ButtonType.next20));
        m_gotoBottomButton.onClick.AddListener(() => ListButton_OnClick(ButtonType.bottom));

        // Row height comes from the first content child, so the content must already hold a child;
        // GetIndex divides by this height for every row.
        m_nodeHeight = m_scrollRect.content.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
        m_contentRect = m_scrollRect.content.GetComponent<RectTransform>();

        m_scrollRect.verticalNormalizedPosition = 1f;
        m_listIndex = 0;

        // Debug settings in PlayData can replace the wait time, slide speed and rounding factor.
        if (PlayData.Instance.isDebugListJump)
        {
            WAIT_TIME = PlayData.Instance.DebugWaitTime;
            MOVE_SPEED = PlayData.Instance.DebugListSpeed;
            CORRECTION_VALUE = PlayData.Instance.DebugScrollStop;
        }

        SetPos();
    }

    // Update is called once per frame
    void Update()
    {
        //とりあえず1回scrolを桁数で丸めて止める()
        m_scrollPos = (float)(System.Math.Truncate(m_scrollRect.verticalNormalizedPosition * CORRECTION_VALUE) / CORRECTION_VALUE);

        //まだスクロール中の場合
        if (bkPos != m_scrollPos)
        {
            //保管場所を更新し停止中にしておく
            bkPos = m_scrollPos;
            // Any rounded movement restarts the wait.
            waitCount = 0;
        }

        //スクロールが停止してボタンが出てきていない場合　かつ　前回のスクロール位置保管場所が現在のスクロール位置の場合＝＞スクロール停止している場合
        if (!isButtonEnable && bkPos == m_scrollPos)
        {
            waitCount += Time.deltaTime;
            // With the default WAIT_TIME of 1, the panel starts sliding in after one second
            // without rounded movement; isButtonEnable turns true only when that slide ends.
            if (waitCount >= WAIT_TIME)
            {
                StartCoroutine(SlideButton(true));
                ButtonSetValid(true);
                waitCount = 0;
            }
        }

    }

    public void SetPos()
    {
        // 配置座標を ScrollRectEx に合わせる.
        var rtScrollRectEx = m_reuseScrollRect.isScrollRectEx.GetComponent<RectTransform>();

        GetComponent<RectTransform>().anchorMin = rtScrollRectEx.anchorMin;
        GetComponent<RectTransform>().anchorMax = rtScrollRectEx.anchorMax;
        GetComponent<RectTransform>().pivot = rtScrollRectEx.pivot;
        // (757, -535) is the hidden spot that the slide-out also snaps to; the slide-in stops at x
        // 637, 120 units to the left.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(757, -535);

    }

    /// <summary>
    /// Content位置変更イベント
    /// </summary>
    /// <param name="value"></param>
    private void ScrollRect_OnValueChanged(Vector2 value)
    {
        //スクロール中の場合はvalue(ポジションの値)を基準にしj位置を取得
        if (!isButtonEnable)
        {
            // While the panel is hidden, every scroll refreshes m_listIndex.
            GetIndex();
            return;
        }
        else
        {
            // isButtonJumpがfalseの場合にボタンを退場させるコルーチンを呼ぶ
            if (!isButtonJump)
            {
                // A user scroll while the panel is shown sends it back out and disables the
                // buttons at once.
                StartCoroutine(SlideButton(false));
                isButtonEnable = false;
                ButtonSetValid(false);
            }

        }
    }

    /// <summary>
    /// 表示すべき要素のインデックスを獲得し保管
    /// </summary>
    private void GetIndex()
    {
        // The cast truncates toward zero: an offset of 250 with rows 100 high gives index 2.
        m_listIndex = (int)(m_contentRect.anchoredPosition.y / m_nodeHeight);   //interface上の配列番号を獲得
    }

    /// <summary>
    /// ボタンを出現を管理するアニメーション
    /// </summary>
    /// <param name="isEntry">出現するかどうか falseの場合は退出</param>
    /// <returns></returns>
    public IEnumerator SlideButton(bool isEntry)
    {
        // Both loops check isSlide, so a later call for the other direction ends this loop at its
        // next frame.
        isSlide = isEntry;
        if (isEntry)
        {
            // Moves left by MOVE_SPEED per frame until within one step of x 637, then snaps there
            // so the end position is exact.
            while (isSlide && GetComponent<RectTransform>().anchoredPosition.x > 637 + MOVE_SPEED)
            {
                transform.Translate(-MOVE_SPEED, 0, 0);
                yield return null;
            }
            GetComponent<RectTransform>().anchoredPosition = new Vector2(637, -535);   //現在の位置を保管している変数更新

            // Deceleration is set to 0 for one frame, then restored to the saved rate before
            // clicks are allowed.
            float bkRate = m_reuseScrollRect.isScrollRectEx.decelerationRate;
            m_reuseScrollRect.isScrollRectEx.decelerationRate = 0;
            yield return null;   //安定のためワンフレSTOPしてから次に進む
            m_reuseScrollRect.isScrollRectEx.decelerationRate = bkRate;   //安定のためワンフレSTOPしてから次に進む
            isButtonEnable = true;
        }
        else
        {
            // The exit moves right by MOVE_SPEED per frame until x reaches 757, then snaps to the
            // hidden position.
            while (!isSlide && GetComponent<RectTransform>().anchoredPosition.x < 757)
            {
                transform.Translate(MOVE_SPEED, 0, 0);
                yield return null;
            }

            GetComponent<RectTransform>().anchoredPosition = new Vector2(757, -535);
        }

    }

    public void SetScrollRect(ToolSystem.Gfx.ScrollRectEx rectEx, ReuseScrollRect reuseRect)
    {
        m_scrollRect = rectEx;
        // Hooks the scroll listener; this has to happen before Start, which reads m_scrollRect.
        m_scrollRect.onValueChanged.AddListener(ScrollRect_OnValueChanged);
        m_reuseScrollRect = reuseRect;
        m_contentCount = reuseRect.GetDataCount();
    }

    /// <summary>
    /// ボタンが押された時のイベント
    /// </summary>
    /// <param name="type">ボタンの種類</param>
    public void ListButton_OnClick(ButtonType type)
    {
        // Clicks made before the slide-in finishes, or after a scroll has hidden the panel, do
        // nothing.
        if (!isButtonEnable)
        {
            return;
        }
        SoundManager.Instance.PlaySE(SoundManager.AudioData.ButtonSelect);
        switch (type)
        {
            case ButtonType.top:
                StartCoroutine(GotoTop());
                break;
            case ButtonType.prev20:
                // Clamped so the index can't go below 0: from index 7, prev20 runs ScrollJump(-7)
                // and ends at row 0.
                if (m_listIndex - 20 < 0)
                {
                    StartCoroutine(ScrollJump(-m_listIndex));
                }
                else
                {
                    StartCoroutine(ScrollJump(-20));
                }
                break;
            case ButtonType.prev10:
                if (m_listIndex - 10 < 0)
                {
                    StartCoroutine(ScrollJump(-m_listIndex));
                }
                else
                {
                    StartCoroutine(ScrollJump(-10));
                }
                break;
            case ButtonType.next10:
                // GetDataCount() - m_viewRowCount + 1 is the highest index these buttons move to;
                // with 30 items that is 27, so at 27 the click does nothing.
                if (m_listIndex == m_reuseScrollRect.GetDataCount() - m_viewRowCount + 1)
                {
                    return;
                }
                // Past that limit the list goes to the bottom instead: from 20, next10 would reach
                // 30 > 27, so GotoBottom runs; from 12 it steps 10 rows.
                if (m_listIndex + 10 > m_reuseScrollRect.GetDataCount() - m_viewRowCount + 1)
                {
                    StartCoroutine(GotoBottom());
                }
                else
                {
                    StartCoroutine(ScrollJump(10));
                }
                break;
            case ButtonType.next20:
                if (m_listIndex == m_reuseScrollRect.GetDataCount() - m_viewRowCount + 1)
                {
                    return;
                }
                if (m_listIndex + 20 > m_reuseScrollRect.GetDataCount() - m_viewRowCount + 1)
                {
                    StartCoroutine(GotoBottom());
                }
                else
                {
                    StartCoroutine(ScrollJump(20));
                }
                break;
            case ButtonType.bottom:
                StartCoroutine(GotoBottom());
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 一番上に戻る動き
    /// </summary>
    /// <returns></returns>
    private IEnumerator GotoTop()
    {
        isButtonJump = true;

        // 1 is the top in normalized vertical position; the index is set to 0 after one frame
        // rather than read back from the content.
        m_scrollRect.verticalNormalizedPosition = 1;

        yield return null;
        m_listIndex = 0;

        isButtonJump = false;
    }

    /// <summary>
    /// 一番下へ行く動き
    /// </summary>
    private IEnumerator GotoBottom()
    {
        isButtonJump = true;
        // Sets the bottom position on three consecutive frames and resets bkPos to the bottom
        // value each time, then reads the index back from the content offset.
        for (int i = 0; i < 3; i++)
        {
            bkPos = 0;  //スクロールを変化させる際は保管して置いたスクロール位置を書き換えておく
            m_scrollRect.verticalNormalizedPosition = 0;
            yield return null;
        }
        GetIndex();
        isButtonJump = false;
    }

    /// <summary>
    /// フォーカス位置がスキップする式の移動 
    /// </summary>
    /// <param name="cnt"></param>
    private IEnumerator ScrollJump(int cnt)
    {
        //埋め込みのスキル結果イベントにも入った場合にエラーが出るのでEvent.Systemを消しておく
        GameObject.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().enabled = false;
        isButtonJump = true;
        // Moves one row per frame through each index on the way: from 5 with cnt -3 it calls
        // MovePositionAt with 4, 3, then 2.
        for (int i = 1; i <= Mathf.Abs(cnt); i++)
        {
            int num = cnt > 0 ? m_listIndex + i : m_listIndex - i;
            m_reuseScrollRect.MovePositionAt(num);
            yield return null;  //安定のためまってから次へ
        }
        yield return null; //スクロール停止まで一応待っておく
        GetIndex();
        isButtonJump = false;
        //消したEventSystemを復活
        GameObject.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().enabled = true;

    }


    /// <summary>
    /// Transformのワールド座標
    /// </summary>
    /// <param name="transform"></param>
    /// <returns></returns>
    private float GetPosY(RectTransform transform)
    {
        // Adds rect.y, the lower edge's offset from the pivot, to the local y, which gives the
        // lower edge's y in the parent's space when there is no rotation or scale.
        return transform.localPosition.y + transform.rect.y;
    }

    /// <summary>
    /// ボタンの有効化・無効化
    /// </summary>
    /// <param name="value"></param>
    private void ButtonSetValid(bool value)
    {
        // All six buttons are switched together.
        m_gotoTopButton.SetValid(value);
        m_prev20Button.SetValid(value);
        m_prev10Button.SetValid(value);
        m_next10Button.SetValid(value);
        m_next20Button.SetValid(value);
        m_gotoBottomButton.SetValid(value);
    }

    public enum ButtonType
    {
        top,
        prev20,
        prev10,
        next10,
        next20,
        bottom,
    }
}
