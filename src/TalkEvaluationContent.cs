/*
 * Sizes a three-part score bar at start from PlayData's StudyEnd. The GameObject's name (Param1,
 * Param2 or Param3) chooses pronunciation, impression or fluency.
 */
using Project.Common;
using UnityEngine;

public class TalkEvaluationContent : MonoBehaviour
{
    [SerializeField] UnityEngine.UI.Image[] _bars;
    enum BarType { 
        Start,
        Center,
        End,
    }

    StudyEnd m_studyEnd;

    // Start is called before the first frame update
    void Start()
    {
        m_studyEnd = PlayData.Instance.StudyEnd;
        SetScoreBar();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void SetScoreBar() {
        // The centre bar's width in the editor is treated as the full length.
        var ts = _bars[(int)BarType.Center].gameObject.GetComponent<RectTransform>().sizeDelta;

        var length = ts.x;
        var rate = 0.0f;

        //点数が1が一番良いです
        if (gameObject.name == "Param1") {
            rate =  GetScoreRate(m_studyEnd.pronunciationEval);
        }

        if (gameObject.name == "Param2") {
            rate =  GetScoreRate(m_studyEnd.impressionEval);
        }

        if (gameObject.name == "Param3") {
            rate =  GetScoreRate(m_studyEnd.fluencyEval);
        }

        // A 300-wide centre with score 4 (rate 0.6) becomes 180, and the end cap is hidden because
        // the rate is below 1.
        ts.x = length * rate;
        _bars[(int)BarType.Center].gameObject.GetComponent<RectTransform>().sizeDelta = ts;

        if (rate != 1.0f) {
            _bars[(int)BarType.End].gameObject.SetActive(false);
        }

        if (rate == 0.0f) {
            _bars[(int)BarType.Start].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Lower scores are better: 1 and 2 fill the bar, then 0.8, 0.6 and 0.4. Any other value gives
    /// 0.03, so the start cap stays visible.
    /// </summary>
    float GetScoreRate(int score) {
        if (score == 1) {
            return 1.0f;
        }
        else if (score == 2) {
            return 1.0f;
        }
        else if (score == 3) {
            return 0.8f;
        }
        else if (score == 4) {
            return 0.6f;
        }
        else if (score == 5) {
            return 0.4f;
        }
        else {
            return 0.03f;
        }
    }
}
