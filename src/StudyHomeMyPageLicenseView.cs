/*
 * Builds a list of license titles from a comma-separated text asset, and shows a license's text
 * when its row is tapped. ShowLicenseTitle runs once in Start and fills _licenseList, which
 * ShowLicense later reads to turn a tapped title into a key for DataManager. The view switches
 * between the title list under _rootTitleObj and the license body under _rootObj. ShowLicense
 * opens the body and the back-title button returns to the list, each swapping which back button is
 * visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeMyPageLicenseView : StudyHomeMyPageViewBase
{
    [SerializeField]
    private Text _text = default;
    [SerializeField]
    private Text _headerText = default;
    [SerializeField]
    private GameObject _rootObj = default;
    [SerializeField]
    private GameObject _rootTitleObj = default;
    [SerializeField]
    private GameObject _licenseTitleObj = default;
    [SerializeField]
    private GameObject _parentObj = default;
    [SerializeField]
    private Button _backTitleButton = default;


    /// <summary>
    /// Maps each displayed title to the key passed to GetCopyRightListLicense; only
    /// ShowLicenseTitle fills it.
    /// </summary>
    Dictionary<string, string> _licenseList = new Dictionary<string, string>();

    void Start()
    {
        ShowLicenseTitle();

        // InMoveLicense runs the base class's InMove, so the view opens with the plain entrance
        // animation.
        StartCoroutine(InMoveLicense());

        // This button only acts while a license body is shown; on the title list the ordinary
        // _backButton is visible instead.
        _backTitleButton.onClick.AddListener(() =>
        {
            //タイトル部分に戻るボタン
            if (_rootObj.activeInHierarchy == true)
            {
                _rootObj.SetActive(false);
                _rootTitleObj.SetActive(true);
                _headerText.text = "ライセンス表記";
                _backTitleButton.gameObject.SetActive(false);
                _backButton.gameObject.SetActive(true);

                // The exit and the leftward entry are started side by side, not one after the
                // other, so they play in the same frames.
                StartCoroutine(OutMove());
                StartCoroutine(InMoveLicenseLeft());
            }
        });
    }

    /// <summary>
    /// アニメーション用コルーチン 入場
    /// </summary>
    /// <returns></returns>
    public override IEnumerator InMove()
    {
        yield return StartCoroutine(base.InMoveLicense());
    }

    /// <summary>
    /// アニメーション用コルーチン 退場
    /// </summary>
    /// <returns></returns>
    public override IEnumerator OutMove()
    {
        yield return StartCoroutine(base.OutMoveLicense());
    }

    /// <summary>
    /// アニメーション用コルーチン 入場
    /// </summary>
    /// <returns></returns>
    public override IEnumerator InMoveLicense()
    {
        yield return StartCoroutine(base.InMove());
    }

    /// <summary>
    /// アニメーション用コルーチン 退場
    /// </summary>
    /// <returns></returns>
    public override IEnumerator OutMoveLicense()
    {
        yield return StartCoroutine(base.OutMove());
    }

    public override IEnumerator InMoveLicenseLeft()
    {
        yield return StartCoroutine(base.InMoveLicenseLeft());
    }

    private void ShowLicenseTitle()
    {
        var textAsset = Project.Common.AssetBundleManager.Instance.GetAssetBundle("commontext_project").LoadAsset<TextAsset>("CopyRightList");
        if (textAsset != null)
        {
            // Splits on CRLF only and drops empty lines, so a trailing line break adds no row.
            var text = textAsset.text.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < text.Length; i++)
            {
                // Each line must be "title,key": element[0] is shown and used as the dictionary
                // key, element[1] is the license key. A line without a comma leaves element[1] out
                // of range, and a repeated title makes Add throw.
                var element = text[i].Split(',');
                _licenseList.Add(element[0], element[1]);

                var titleObj = Instantiate(_licenseTitleObj, _parentObj.transform);
                var titleText = titleObj.GetComponentInChildren<Text>();
                if (titleText != null)
                {
                    titleText.text = element[0];
                }

                var titleButton = titleObj.GetComponentInChildren<Button>();
                if (titleButton != null)
                {
                    titleButton.onClick.AddListener(() =>
                    {
                        // The lambda captures this row's own button, so each row opens the license
                        // named by its own text.
                        StartCoroutine(ShowLicense(titleButton.gameObject));
                    });
                }

                // The last row hides its "Bar" child, which the row prefab must contain.
                if (i == text.Length - 1)
                {
                    titleObj.transform.Find("Bar").gameObject.SetActive(false);
                }

            }
        }
        else
        {
            // Without the asset, a single row carries an error message; tapping it finds no title
            // in the empty _licenseList, so ShowLicense shows its not-found text.
            var titleObj = Instantiate(_licenseTitleObj, _parentObj.transform);
            var titleText = titleObj.GetComponentInChildren<Text>();
            if (titleText != null)
            {
                titleText.text = $"情報を取得できませんでした";
            }

            var titleButton = titleObj.GetComponentInChildren<Button>();
            if (titleButton != null)
            {
                titleButton.onClick.AddListener(() =>
                {
                    StartCoroutine(ShowLicense(titleButton.gameObject));
                });
            }

            titleObj.transform.Find("Bar").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ライセンス表示
    /// </summary>
    /// <param name="obj">対象オブジェクト</param>
    /// <returns></returns>
    IEnumerator ShowLicense(GameObject obj)
    {
        var licenseName = GetLicenseName(obj);

        if (licenseName == "")
        {
            _headerText.text = $"ライセンス名を取得できませんでした";
        }
        else
        {
            _headerText.text = $"{licenseName}";
        }
        _headerText.alignment = TextAnchor.MiddleCenter;
        _headerText.horizontalOverflow = HorizontalWrapMode.Wrap;

        _rootObj.SetActive(true);
        _rootTitleObj.SetActive(false);
        _backButton.gameObject.SetActive(false);
        _backTitleButton.gameObject.SetActive(true);

        // The ScrollRect sits four parents above _text; 1.0 scrolls to the top, so each license
        // opens at its start.
        _text.transform.parent.parent.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;

        string content = string.Empty;
        // An empty or unknown name misses here and shows a fixed error message instead of license
        // text.
        if (_licenseList.ContainsKey(licenseName) == true)
        {
            content = content + Project.Common.DataManager.Instance.GetCopyRightListLicense(_licenseList[licenseName]);
        }
        else
        {
            content = $"ライセンスの内容を取得できませんでした";
        }

        _text.text = content;

        // Replays the entrance animation for the body view.
        yield return InMoveLicense();

        yield break;
    }


    /// <summary>
    /// ライセンス名を取得
    /// </summary>
    /// <param name="obj">対象オブジェクト</param>
    /// <returns></returns>
    string GetLicenseName(GameObject obj)
    {
        // Reads the first Text on the tapped button or its children, which holds the title set by
        // ShowLicenseTitle.
        var titleText = obj.GetComponentInChildren<Text>();
        if (titleText != null)
        {
            return titleText.text;
        }

        return "";
    }
}
