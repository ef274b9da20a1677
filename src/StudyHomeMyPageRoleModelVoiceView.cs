/*
 * Lets the player choose a voice type and playback speed and hear a sample sentence. Each choice
 * is written straight into PlayData and its button sprites are refreshed; Start reads the stored
 * values to show the current selection. SetEnabel toggles all six buttons and stops the sample
 * when disabling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Project.Common;

public class StudyHomeMyPageRoleModelVoiceView : StudyHomeMyPageViewBase
{
    /// <summary>
    /// Values double as sprite indices and as the values stored in PlayData.
    /// </summary>
    enum VoiceType
    {
        Woman = 0,
        Male = 1,
    }
    enum PlaySpeed
    {
        Normal = 0,
        Slow = 1,
        Fast = 2,
    }

    [SerializeField]
    private Button _voiceWomanBtn = null;
    [SerializeField]
    private Button _voiceMenBtn = null;
    [SerializeField]
    private Button _voiceSpeedFastBtn = null;
    [SerializeField]
    private Button _voiceSpeedNormalBtn = null;
    [SerializeField]
    private Button _voiceSpeedSlowBtn = null;
    [SerializeField]
    private Button _voicePlayBtn = null;

    /// <summary>
    /// In both voice arrays, index 0 is the selected look and index 1 the unselected one.
    /// </summary>
    [SerializeField]
    private Sprite[] _voiceWomanSprites = null;
    [SerializeField]
    private Sprite[] _voiceMenSprites = null;
    [SerializeField]
    private Sprite[] _voiceSpeedSprites = null;
    /// <summary>
    /// Speed arrays are indexed by PlaySpeed value, so each needs Normal, Slow and Fast at 0, 1 and
    /// 2.
    /// </summary>
    [SerializeField]
    private Sprite[] _voiceSpeedSelectSprites = null;
    [SerializeField]
    private Color32 _onTextColor;
    [SerializeField]
    private Color32 _offTextColor;

    private void Start()
    {
        _voiceWomanBtn.onClick.RemoveAllListeners();
        _voiceWomanBtn.onClick.AddListener(() => ChangeVoiceType(true));
        _voiceMenBtn.onClick.RemoveAllListeners();
        _voiceMenBtn.onClick.AddListener(() => ChangeVoiceType(false));

        _voiceSpeedFastBtn.onClick.RemoveAllListeners();
        _voiceSpeedFastBtn.onClick.AddListener(() => ChangeVoiceSpped((int)PlaySpeed.Fast));
        _voiceSpeedNormalBtn.onClick.RemoveAllListeners();
        _voiceSpeedNormalBtn.onClick.AddListener(() => ChangeVoiceSpped((int)PlaySpeed.Normal));
        _voiceSpeedSlowBtn.onClick.RemoveAllListeners();
        _voiceSpeedSlowBtn.onClick.AddListener(() => ChangeVoiceSpped((int)PlaySpeed.Slow));

        _voicePlayBtn.onClick.RemoveAllListeners();
        _voicePlayBtn.onClick.AddListener(() =>
        {
            // Plays through the AudioSource on this object, the same one SetEnabel stops.
            StartCoroutine(VoiceManager.PlayVoice(PlayData.Instance.GetSampleVoiceActor(), "You are studying English with BRINENEX"
                , this.gameObject.GetComponent<AudioSource>(), null, null));
        });

        int type = PlayData.Instance.OptionVoiceTypeSolvitra;
        // A stored type other than 0 or 1 shows both voice buttons as unselected.
        _voiceWomanBtn.GetComponent<Image>().sprite = type == (int)VoiceType.Woman
            ? _voiceWomanSprites[(int)VoiceType.Woman] : _voiceWomanSprites[(int)VoiceType.Male];

        _voiceMenBtn.GetComponent<Image>().sprite = type == (int)VoiceType.Male
            ? _voiceMenSprites[(int)VoiceType.Woman] : _voiceMenSprites[(int)VoiceType.Male];

        int speed = PlayData.Instance.OptionVoiceSpeedSolvitra;
        // Each speed button gets its selected sprite only when it matches the stored speed.
        ChangeVoiceContent(_voiceSpeedFastBtn.gameObject, speed == (int)PlaySpeed.Fast, (int)PlaySpeed.Fast);
        ChangeVoiceContent(_voiceSpeedNormalBtn.gameObject, speed == (int)PlaySpeed.Normal, (int)PlaySpeed.Normal);
        ChangeVoiceContent(_voiceSpeedSlowBtn.gameObject, speed == (int)PlaySpeed.Slow, (int)PlaySpeed.Slow);
    }


    /// <summary>
    /// ボタンの無効設定
    /// </summary>
    protected override void SetEnabel(bool isEnable)
    {
        _voiceWomanBtn.enabled = isEnable;
        _voiceMenBtn.enabled = isEnable;
        _voiceSpeedFastBtn.enabled = isEnable;
        _voiceSpeedNormalBtn.enabled = isEnable;
        _voiceSpeedSlowBtn.enabled = isEnable;
        _voicePlayBtn.enabled = isEnable;

        // 音声再生中だったら止める
        if (!isEnable)
        {
            // Only an AudioSource that is playing is stopped; a missing one is skipped.
            AudioSource source = gameObject.GetComponent<AudioSource>();
            if (source != null && source.isPlaying) { source.Stop(); }
        }
    }

    private void ChangeVoiceType(bool isWoman)
    {
        int type = isWoman ? (int)VoiceType.Woman : (int)VoiceType.Male;
        // Saved at once, with no confirm step.
        PlayData.Instance.OptionVoiceTypeSolvitra = type;

        // Choosing Woman gives the woman button index 0 (selected) and the men button index 1;
        // choosing Male swaps them.
        _voiceWomanBtn.GetComponent<Image>().sprite = isWoman 
            ? _voiceWomanSprites[(int)VoiceType.Woman] : _voiceWomanSprites[(int)VoiceType.Male];

        _voiceMenBtn.GetComponent<Image>().sprite = isWoman 
            ? _voiceMenSprites[(int)VoiceType.Male] : _voiceMenSprites[(int)VoiceType.Woman];
    }

    private void ChangeVoiceSpped(int speed)
    {
        PlayData.Instance.OptionVoiceSpeedSolvitra = speed;

        // All three buttons are refreshed so the old choice loses its highlight: choosing Slow (1)
        // gives Slow its selected sprite and Fast and Normal their plain ones.
        ChangeVoiceContent(_voiceSpeedFastBtn.gameObject, speed == (int)PlaySpeed.Fast, (int)PlaySpeed.Fast);
        ChangeVoiceContent(_voiceSpeedNormalBtn.gameObject, speed == (int)PlaySpeed.Normal, (int)PlaySpeed.Normal);
        ChangeVoiceContent(_voiceSpeedSlowBtn.gameObject, speed == (int)PlaySpeed.Slow, (int)PlaySpeed.Slow);
    }

    private void ChangeVoiceContent(GameObject target, bool isActive, int speed)
    {
        target.GetComponent<Image>().sprite = isActive
            ? _voiceSpeedSelectSprites[speed] : _voiceSpeedSprites[speed];
    }
}
