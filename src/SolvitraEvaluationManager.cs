/*
 * Fills the results panel. SetInfo shows an evaluation image chosen from PlayData's score plus
 * three rank letters. A negative score instead switches the panel to the once-more layout, with
 * the ranks and the evaluation image hidden. SetOnceMore sets isOnceMore, which SetInfo checks
 * right after choosing the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

using Project.Common;

using DG.Tweening;
using UnityEngine.SceneManagement;

using Cysharp.Threading.Tasks;
using UnityEngine.Serialization;
using ToolSystem;

public class SolvitraEvaluationManager : MonoBehaviour
{
    [SerializeField] Text[] _ranks = default;

    [SerializeField] Image _evaluation = default;
    [SerializeField] Image _panel = default;

    [SerializeField] GameObject _onceMore = default;

    [SerializeField] Sprite[] _evaluationSprites = default;

    [SerializeField] Sprite[] _panelSprites = default;

    private bool isOnceMore = false;

    public void SetInfo(int pronunciationRank, int impressionRank, int fluentRank)
    {
        isOnceMore = false;
        _onceMore.SetActive(false);

        if (!_evaluation.enabled)
        {
            _evaluation.enabled = true;
        }

        // A negative score calls SetOnceMore here, which sets isOnceMore and so skips the rank
        // block below.
        GetEvaluationSprite((int)PlayData.Instance.Score);

        if (!isOnceMore)
        {
            _panel.sprite = _panelSprites[0];
            _ranks[0].transform.parent.gameObject.SetActive(true);
            _ranks[0].text = GetRank(pronunciationRank);

            _ranks[1].transform.parent.gameObject.SetActive(true);
            _ranks[1].text = GetRank(impressionRank);

            _ranks[2].transform.parent.gameObject.SetActive(true);
            _ranks[2].text = GetRank(fluentRank);
        }
    }

    public void SetOnceMore()
    {
        isOnceMore = true;
        _ranks[0].transform.parent.gameObject.SetActive(false);
        _ranks[1].transform.parent.gameObject.SetActive(false);
        _ranks[2].transform.parent.gameObject.SetActive(false);

        _panel.sprite = _panelSprites[1];
        _evaluation.enabled = false;

        _onceMore.SetActive(true);
    }

    /// <summary>
    /// Ranks 0 to 3 map to D, C, B and A; any other value, negatives included, shows S.
    /// </summary>
    private string GetRank(int rank)
    {
        switch (rank)
        {
            case 0:
                return "D";
            case 1:
                return "C";
            case 2:
                return "B";
            case 3:
                return "A";
            default:
                return "S";
        }
    }

    private void GetEvaluationSprite(int score)
    {
        if (score < 0)
        {
            SetOnceMore();
            return;
        }
        // Bands: below 30 uses sprite 0, 30 to 59 uses sprite 1, and 60 or above uses sprite 2; a
        // score of 45 picks sprite 1.
        if (score < 30)
        {
            _evaluation.sprite = _evaluationSprites[0];
        }
        else if (score < 60)
        {
            _evaluation.sprite = _evaluationSprites[1];
        }
        else
        {
            _evaluation.sprite = _evaluationSprites[2];
        }
    }
}
