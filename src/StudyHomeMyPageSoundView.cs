/*
 * Settings screen that binds three volume sliders and a voice cache size slider to the values held
 * in PlayData. Volumes are stored as 0–1 fractions and shown on a 0–100 slider scale; the cache
 * size is whole megabytes. Start wires every listener, seeds the sliders, and then runs each
 * handler once so the mute icons and cache label match the stored values. Two buttons clear cached
 * audio and restore the defaults. The cache controls are shown only to paid accounts, and the
 * reset button is moved to suit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StudyHomeMyPageSoundView : StudyHomeMyPageViewBase
{
    [SerializeField]
    private Slider _bgmSlider;

    [SerializeField]
    private Slider _seSlider;

    [SerializeField]
    private Slider _voiceSlider;

    [SerializeField]
    private Slider _cacheSlider;

    [SerializeField]
    private Text _cacheText;

    [SerializeField]
    private Image _muteBgmImage;

    [SerializeField]
    private Image _muteSeImage;

    [SerializeField]
    private Image _muteVoiceImage;

    [SerializeField]
    private Button _cacheClearButton;

    [SerializeField]
    private Button _initButton;

    [SerializeField]
    private GameObject _cacheParent;

    [SerializeField]
    private RectTransform _initButtonRect;

    [SerializeField]
    private Sprite[] _muteSprites;

	// Use this for initialization
	void Start ()
    {
        // Clearing first leaves one handler on the slider; a stored volume of 0.5 puts the slider
        // at 50.
        _bgmSlider.onValueChanged.RemoveAllListeners();
        _bgmSlider.onValueChanged.AddListener(OnValueChangeBgm);
        _bgmSlider.value = Project.Common.PlayData.Instance.VolumeBGM * 100;

        _seSlider.onValueChanged.RemoveAllListeners();
        _seSlider.onValueChanged.AddListener(OnValueChangeSe);
        _seSlider.value = Project.Common.PlayData.Instance.VolumeSE * 100;

        _voiceSlider.onValueChanged.RemoveAllListeners();
        _voiceSlider.onValueChanged.AddListener(OnValueChangeVoice);
        _voiceSlider.value = Project.Common.PlayData.Instance.VolumeVoice * 100;

        _cacheSlider.onValueChanged.RemoveAllListeners();
        _cacheSlider.onValueChanged.AddListener(OnValueCache);
        // The limit is raised to 50 before the value is set, so a stored size up to 50 is not
        // clamped by the slider's own max.
        _cacheSlider.maxValue = 50;
        _cacheSlider.value = Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB;
        _cacheText.text = Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB.ToString();

        _bgmSlider.onValueChanged.RemoveAllListeners();
        _bgmSlider.onValueChanged.AddListener(OnValueChangeBgm);
        // The handlers are also called directly because assigning a slider its current value
        // raises no change event, which would leave the icons and label out of step.
        OnValueChangeBgm(Project.Common.PlayData.Instance.VolumeBGM * 100);

        OnValueChangeSe(Project.Common.PlayData.Instance.VolumeSE * 100);

        OnValueChangeVoice(Project.Common.PlayData.Instance.VolumeVoice * 100);

        OnValueCache(Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB);

        _cacheClearButton.onClick.RemoveAllListeners();
        // Deletes the voice cache files and the speech service files, then shows a small popup
        // whose close callback releases it.
        _cacheClearButton.onClick.AddListener(() =>
        {
            VoiceSaveCapacityManager.DeleteCacheFile();
            AzureSpeechServiceManager.DeleteFiles();

            Project.Common.PopupManager.GetPopupEmptySmall()
               .GetComponent<Solvitra_PopupController>()
               .DataRepair(
                   null, null,
                   "キャッシュをクリアしました。",
                   () => { Project.Common.PopupManager.ReleasePopupEmptySmall(); },
                   null, null,
                   null);
        });

        _initButton.onClick.RemoveAllListeners();
        // PlayData is written first, so defaults hold even where a slider already sits at 50 and
        // no handler fires.
        _initButton.onClick.AddListener(() =>
        {
            Project.Common.PlayData.Instance.VolumeBGM = 0.5f;
            Project.Common.PlayData.Instance.VolumeSE = 0.5f;
            Project.Common.PlayData.Instance.VolumeVoice = 0.5f;
            Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB = 50;

            _bgmSlider.value = Project.Common.PlayData.Instance.VolumeBGM * 100;
            _seSlider.value = Project.Common.PlayData.Instance.VolumeSE * 100;
            _voiceSlider.value = Project.Common.PlayData.Instance.VolumeVoice * 100;
            _cacheSlider.value = Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB;
        });

        // SetBackEvent clears every back-button listener, so this Audio-folder cleanup stays
        // attached only if SetBackEvent runs before Start.
        _backButton.onClick.AddListener(() =>
        {
            VoiceSaveCapacityManager.OldVoiceDelete(Project.Common.FileUtil.GetCachePath() + "/Audio", null, true);
        });

        // Hiding the cache group leaves a gap, so the reset button moves up from y -1084 to -774.
        if(Project.Common.PlayData.Instance.IsPaidAccount)
        {
            _cacheParent.SetActive(true);
            _initButtonRect.anchoredPosition = new Vector2(_initButtonRect.anchoredPosition.x, -1084f);
        }
        else
        {
            _cacheParent.SetActive(false);
            _initButtonRect.anchoredPosition = new Vector2(_initButtonRect.anchoredPosition.x, -774f);
        }

    }

    /// <summary>
    /// Locks the sliders and reset button during transitions; the cache clear button is left as it
    /// is.
    /// </summary>
    protected override void SetEnabel(bool isEnable)
    {
        _bgmSlider.enabled = isEnable;
        _seSlider.enabled = isEnable;
        _voiceSlider.enabled = isEnable;
        _cacheSlider.enabled = isEnable;
        _initButton.enabled = isEnable;
    }

    /// <summary>
    /// A slider value of 35 is stored as 0.35, and sprite 1 marks a muted slider at 0. Only BGM is
    /// pushed to the SoundManager at once.
    /// </summary>
    private void OnValueChangeBgm(float Value)
    {
        _muteBgmImage.GetComponentInChildren<Image>().sprite = Value > 0 ? _muteSprites[0] : _muteSprites[1];
        Project.Common.PlayData.Instance.VolumeBGM = Value / 100;
        Project.Common.SoundManager.Instance.BGMVolume();
    }

    private void OnValueChangeSe(float Value)
    {
        _muteSeImage.GetComponentInChildren<Image>().sprite = Value > 0 ? _muteSprites[0] : _muteSprites[1];
        Project.Common.PlayData.Instance.VolumeSE = Value / 100;
    }

    private void OnValueChangeVoice(float Value)
    {
        _muteVoiceImage.GetComponentInChildren<Image>().sprite = Value > 0 ? _muteSprites[0] : _muteSprites[1];
        Project.Common.PlayData.Instance.VolumeVoice = Value / 100;
    }

    private void OnValueCache(float Value)
    {
        // The cast truncates, so 12.7 is stored and shown as 12.
        Project.Common.PlayData.Instance.VoiceMaxCacheSizeMB = (int)Value;
        _cacheText.text = ((int)Value).ToString();
    }
}
