/*
 * Fills one news entry (title, category, date and an optional body), then resizes the entry or its
 * body area to fit the text on a later frame. SetInfo sets the text and raises flags; Update reads
 * the sizes and acts once on each flag, clearing it after use. The same component serves both the
 * list rows and the detail view opened from them.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPageNewsContent : MonoBehaviour
{
    [SerializeField]
    private Button _button = default;
    [SerializeField]
    private Text _title = default;
    [SerializeField]
    private Text _category = default;
    [SerializeField]
    private Text _time = default;
    [SerializeField]
    private Text _body = default;
    [SerializeField]
    private ScrollRect _scrollRect = default;
    [SerializeField]
    private RectTransform _center = default;

    private bool _isCheck = false;
    private bool _isReSize = false;
    private bool _isBodyResize = false;
    /// <summary>
    /// Height of the center area without the body; the body height is added to it.
    /// </summary>
    private float _bodyBase = 320.0f;

    private bool _isTitleReSize = false;
    private float _baseTextSize;
    /// <summary>
    /// The title height is captured on the first SetInfo only, so later calls measure growth
    /// against that first height.
    /// </summary>
    private bool _hasBaseTextSize = false;

    /// <summary>
    /// Indexed by News.newsType; 0 and 1 both show INFORMATION.
    /// </summary>
    private string[] _categories = new string[]
    {
        "INFORMATION",
        "INFORMATION",
        "EVENT INFO",
        "UPDATE",
        "MAINTENANCE",
        "IMPORTANT",

    };

    /// <summary>
    /// 情報を設定
    /// </summary>
    public void SetInfo(System.Action<Project.Common.News> onClick, Project.Common.News data, bool isReSize = false, bool isBodyResize = false)
    {
        if (_button != null)
        {
            // Clearing old listeners first keeps a reused entry from firing earlier callbacks.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
                onClick?.Invoke(data);
            });
        }

        //1行の高さを取得
        var newsTitleRect = _title.transform as RectTransform;
        if (!_hasBaseTextSize)
        {
            _baseTextSize = newsTitleRect.sizeDelta.y;
            _hasBaseTextSize = true;
        }

        // A type past the table's end shows no category.
        var categoryText = data.newsType < _categories.Length ? _categories[data.newsType] : "";

        // Backslashes are shown as the yen sign, and slashes in the date become dots.
        _title.text = data.newsTitle.Replace("\\", "¥");
        _time.text = data.updateDate.Replace("/", ".");
        _category.text = categoryText;

        if (_body != null)
        {
            _body.text = data.newsText.Replace("\\", "¥");
            //一番上からスタート
            _scrollRect.verticalNormalizedPosition = 1.0f;

            // With body resizing, the body-resize branch runs instead; otherwise the next Update
            // checks whether scrolling is needed.
            _isCheck = !isBodyResize;
        }

        _isBodyResize = isBodyResize;
        _isReSize = isReSize;

        // Title resizing runs only when a center area is assigned.
        _isTitleReSize = _center != null;

    }

    private void Update()
    {
        if (_isCheck)
        {
            var contentRect = _body.GetComponent<ContentSizeFitter>().GetComponent<RectTransform>();
            var scrollViewRect = _scrollRect.GetComponent<RectTransform>();

            // Scrolling is enabled only when the body is taller than the viewport.
            _scrollRect.enabled = contentRect.sizeDelta.y > scrollViewRect.sizeDelta.y;
            _isCheck = false;

            if (_isReSize)
            {
                var thisRect = transform as RectTransform;
                var size = thisRect.sizeDelta;
                var bodyTransform = _body.transform as RectTransform;
                // The entry grows to end at the body's bottom: a body at y = -120 with height 300
                // gives 420.
                size.y = Mathf.Abs(bodyTransform.anchoredPosition.y) + bodyTransform.sizeDelta.y;
                thisRect.sizeDelta = size;
            }
        }
        else
        {
            // Body・スクロールView設定
            if (_isBodyResize)
            {
                var size = (_body.transform as RectTransform).sizeDelta;
                var scrollViewRect = _scrollRect.transform as RectTransform;

                // 40 is taken off and the result capped at 800: a body of 500 gives 460, while one
                // of 1000 gives 800 with scrolling on.
                var height = size.y - 40.0f;
                if (height > 800.0f)
                {
                    height = 800.0f;
                }
                _scrollRect.enabled = size.y - 40.0f > 800.0f;

                var svSize = scrollViewRect.sizeDelta;
                var centerSize = _center.sizeDelta;

                // For 460, the scroll view becomes 536 and the center 780.
                svSize.y = 76.0f + height;
                centerSize.y = _bodyBase + height;

                _center.sizeDelta = centerSize;
                scrollViewRect.sizeDelta = svSize;

                _isBodyResize = false;
                // Returning here leaves title resizing to a later frame.
                return;
            }

            // Button再設定
            if (_isTitleReSize)
            {
                var buttonRect = _title.transform as RectTransform;
                // dif is how far the title grew past its first height; 80 against 40 adds 40 to
                // both the center and the entry.
                float dif = buttonRect.sizeDelta.y - _baseTextSize;

                var centerSize = _center.sizeDelta;
                centerSize.y = centerSize.y + dif;
                _center.sizeDelta = centerSize;

                var rect = transform as RectTransform;
                var size = rect.sizeDelta;
                size.y = size.y + dif;
                rect.sizeDelta = size;

                _isTitleReSize = false;
            }
        }
    }
}
