/*
 * Runs a countdown with stop, play and pause states and drives a gauge from it. Start finds the
 * "gauge" child and takes its width as the mask width. It uses the gauge's RectMask2D if none is
 * assigned, then resets the timer. Update counts down only while playing and calls OnTimerEnd when
 * the count reaches zero. Every frame, in any state, it widens the mask's right padding and picks
 * the normal or low textures.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerScript : MonoBehaviour
{
    public delegate void TimerDelegate();            //!< タイマー終了イベントディレゲート
    public TimerDelegate OnTimerEnd;                 //!< タイマー終了イベント

    public float SetTime;                       //!<　セットする時間
    [SerializeField] private float ChangeTime;  //!<　ゲージが変わる時間

    private float _counter;                     //!<　タイマー内部で使う
    /// <summary>
    /// The 648 default is replaced by the gauge's width in Start.
    /// </summary>
    private float _maskWidth = 648;             //!<　マスクサイズ
    [SerializeField] RectMask2D MaskCommponent; //!<　表示サイズを指定
    private RectTransform _gauge;               //!<　ゲージ

    [SerializeField] private System.Collections.Generic.List<Texture> NormalTextures;   //!<　通常ゲージのテクスチャ
    [SerializeField] private System.Collections.Generic.List<Texture> LessTextures;     //!<　残りわずかゲージのテクスチャ

    enum STATE { STOP,PLAY, PAUSE } //!< タイマーの状態
    
    private STATE _state;                           //!<　タイマーの実行状態 

    /// <summary>
    /// プレイ時間を返す
    /// </summary>
    public float ElapsedTime 
    { 
        get
        {
            // With SetTime 60 and 45 left, this gives 15. The count can pass slightly below zero,
            // giving a little more than SetTime.
            return SetTime - _counter;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        _gauge = transform.Find("gauge").GetComponent<RectTransform>();
        _maskWidth = _gauge.sizeDelta.x;

        if (!MaskCommponent) MaskCommponent = _gauge.GetComponent<RectMask2D>();
        TimerReset();
    }

    // Update is called once per frame
    void Update()
    {     
        if(_state == STATE.PLAY)
        {
            // The count only falls in the play state, so a pause or stop freezes it.
            _counter -= Time.deltaTime;

            if(_counter <= 0)
            {
                // Switching to STOP before the callback means the event fires only once, and a
                // StartTimer inside the callback restarts from the full time.
                _state = STATE.STOP;

                if (OnTimerEnd != null)
                {
                    OnTimerEnd();
                }
            }
        }

        // Fraction used up: SetTime 60 with 15 left gives 0.75, which on a 648-wide gauge pads 486
        // from the right.
        float rate = 1- (_counter / SetTime);
        // At or below zero the gauge is fully hidden.
        rate = _counter <= 0 ? 1 : rate;
        var padding = MaskCommponent.padding;
        padding.z = _maskWidth * rate;
        MaskCommponent.padding = padding;

        // The low textures show once the count is at or below ChangeTime.
        ChangeGaugeTextur(_counter <= ChangeTime);       
    }
    /// <summary>
    /// タイマーのリセット
    /// </summary>
    public void TimerReset()
    {
        _counter = SetTime;
        ChangeGaugeTextur(_counter <= ChangeTime);    
        _state = STATE.STOP;
    }

    /// <summary>
    /// タイマーをポーズして一時停止する
    /// </summary>
    public void Pause()
    {
        _state = STATE.PAUSE;
    }

    /// <summary>
    /// タイマー開始
    /// </summary>
    public void StartTimer()
    {
        // From STOP the run restarts at full time, from PAUSE it resumes the count, and while
        // playing the call does nothing.
        switch(_state)
        {
            case STATE.STOP:
                _counter = SetTime;
                _state = STATE.PLAY;
                break;
            case STATE.PAUSE:
                _state = STATE.PLAY;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ゲージの変更を行う
    /// </summary>
    /// <param name="less">false..通常/true..残りわずか</param>
    private void ChangeGaugeTextur(bool less)
    {
        // Each list needs at least two textures: index 0 for children named "l" or "r", and index
        // 1 for all other children.
        var Textures = less ? LessTextures : NormalTextures ;
        
        for (int i =0; i < _gauge.childCount; i++)
        {
            var raw = _gauge.GetChild(i).GetComponent<RawImage>();
            var name = raw.name;
            if(name == "l" ||name == "r")
            {
                raw.texture = Textures[0];
            }
            else
            {
                raw.texture = Textures[1];
            }
        }
    }
}
