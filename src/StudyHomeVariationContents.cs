/*
 * Fills one card in a variation list. It sets the title and, when a medal history is given, picks
 * a sprite for each medal and a high-score sprite. It also adds a LEARN, PRACTICE or TRY label for
 * each earned medal. The card's button stores the chosen variation in PlayData and loads the
 * portal scene with a loading transition.
 */
using Project.Common;
using static Project.Common.WebApiManager;
using UnityEngine;
using UnityEngine.UI;

public class StudyHomeVariationContents : MonoBehaviour
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private GameObject _new;

    [SerializeField]
    private RectTransform _content;

    [SerializeField]
    private GameObject _count;

    [SerializeField]
    private GameObject _medalGroup;

    [SerializeField]
    private Image _highScoreImage;

    [SerializeField]
    private Image _highScoreLptImage;

    [SerializeField]
    private Text _highScoreLptText;

    [SerializeField]
    private Text _highScoreText;

    [SerializeField]
    private Image[] _medals;

    [SerializeField]
    private Sprite[] _medalSprites;

    [SerializeField]
    private Sprite[] _highScoreMedalSprites;

    [SerializeField]
    private Image[] _lptImages;

    [SerializeField]
    private Text[] _lptTexts;

    [SerializeField]
    private Button _btn;

    /// <summary>
    /// Layout values for the taller card used when the new badge is showing.
    /// </summary>
    private readonly float _newContentSizeY = 184f;
    private readonly float _newTitlePosY = 12.5f;
    private readonly float _newCountPosY = -47.5f;
    private readonly float _newMedalGroupPosY = -66.5f;

    public void SetInfo(OrganizationLessonListResponse.VariationContentList data, OrganizationLessonListResponse.MedalHistoryList medal)
    {
        _title.text = data.title;

        // With no history, the medals keep their prefab look. Otherwise _medals, _lptImages,
        // _lptTexts and historyLPT must each hold at least data.medals.Count entries.
        if(medal != null)
        {
            for (int i = 0; i < data.medals.Count; i++)
            {
                // Each medal value indexes _medalSprites directly, and a value of 0 gets no label.
                _medals[i].sprite = _medalSprites[data.medals[i]];

                if (data.medals[i] != 0)
                {
                    _lptImages[i].gameObject.SetActive(true);
                    _lptTexts[i].text = GetLPTText(medal.historyLPT[i]);
                }
            }

            // HigtScore indexes _highScoreMedalSprites; a nonzero score also shows its label and
            // sets the score text to font size 12.
            _highScoreImage.sprite = _highScoreMedalSprites[medal.HigtScore];
            
            if (medal.HigtScore != 0)
            {
                _highScoreLptImage.gameObject.SetActive(true);
                _highScoreLptText.text = GetLPTText(medal.HigtScoreLPT);
                _highScoreText.fontSize = 12;
            }
        }

        _new.SetActive(false);
        // With _new switched off just above, this reads false, so the card keeps its prefab
        // layout.
        if (_new.activeInHierarchy)
        {
            _content.sizeDelta = new Vector2(_content.sizeDelta.x, _newContentSizeY);
            _title.transform.localPosition = new Vector3(_title.transform.localPosition.x, _newTitlePosY, _title.transform.localPosition.z);
            _count.transform.localPosition = new Vector3(_count.transform.localPosition.x, _newCountPosY, _count.transform.localPosition.z);
            _medalGroup.transform.localPosition = new Vector3(_medalGroup.transform.localPosition.x, _newMedalGroupPosY, _medalGroup.transform.localPosition.z);
        }

        // Clearing first means a reused card triggers a single load.
        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(
            delegate {
                PlayData.Instance.SetPlayGameInfoSolvitraVariation(data);
                SceneChanger.LoadScene(SceneChanger.Scene.PortalModal, SceneChanger.TransType.Loading);
            }
        );

    }

    /// <summary>
    /// Maps 1, 2 and 3 to their labels; any other value, including 0, gives an empty string.
    /// </summary>
    string GetLPTText(int lpt)
    {
        switch(lpt)
        {
            case 1:
                return "LEARN";
            case 2:
                return "PRACTICE";
            case 3:
                return "TRY";

        }
        return "";
    }
}
