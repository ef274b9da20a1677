/*
 * Shows and changes three on/off settings: voice recognition, mic boost and whisper use.
 * SettingLoad reads them through SettingApiData, copies them into PlayData and into local flags,
 * and draws each button. A button tap starts a coroutine that flips its flag and button at once,
 * sends the new value as 1 or 0, and copies it into PlayData only when the request reports
 * success. The whisper button's object is shown only for accounts that PlayData marks as whisper
 * accounts.
 */
using System.Collections;
using Project.Common;
using Project.Home;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StudyHomeMicSetting : StudyHomeMyPageViewBase {
    [SerializeField]
    private Button _micType;
    [SerializeField]
    private Button _micBoost;
    [SerializeField]
    private Button _useWhisper;
    [SerializeField]
    private Sprite[] _sprites;
    [SerializeField]
    private GameObject _whisperObj;
    private SettingApiData _settingApiData;
    private bool _isMicBoost;
    private bool _isVoiceRecognition;
    private bool _isUseWhisper;

    private void Start() {
        // Listeners set in the inspector are removed, so each button runs only its toggle.
        _micType.onClick.RemoveAllListeners();
        _micType.onClick.AddListener(() => OnClickMicButton());

        _micBoost.onClick.RemoveAllListeners();
        _micBoost.onClick.AddListener(() => OnClickMicBoost());

        _useWhisper.onClick.RemoveAllListeners();
        _useWhisper.onClick.AddListener(() => OnClickUseWhisper());

        _whisperObj.SetActive(PlayData.Instance.IsWhisperAccount);
    }

    public void SetAPI(SettingApiData api) {
        _settingApiData = api;
    }

    //最初に設定情報を読み込む
    public IEnumerator SettingLoad() {
        // When SetAPI has not supplied a loader, one is added to this object. The toggles rely on
        // SetAPI or this method having run first.
        if (_settingApiData == null) {
            _settingApiData = gameObject.AddComponent<SettingApiData>();
        }
        yield return _settingApiData.SettingLoad();

        PlayData.Instance.isMicBoostEnabled = _settingApiData.isSettingInfo.isMicBoost;
        PlayData.Instance.isVoiceRecognitionSwitchingEnabled = _settingApiData.isSettingInfo.isVoiceRecognition;
        PlayData.Instance.IsUseWhisper = _settingApiData.isSettingInfo.isWhisper;

        _isMicBoost = PlayData.Instance.isMicBoostEnabled;
        _isVoiceRecognition = PlayData.Instance.isVoiceRecognitionSwitchingEnabled;
        _isUseWhisper = PlayData.Instance.IsUseWhisper;

        ChangeButtonSprite(_micBoost, _isMicBoost);
        ChangeButtonSprite(_micType, _isVoiceRecognition);
        ChangeButtonSprite(_useWhisper, _isUseWhisper);
        yield return null;
    }

    /// <summary>
    /// Sprite 0 is the on look and sprite 1 the off look. The button needs children named On and
    /// Off, which are switched to match.
    /// </summary>
    private void ChangeButtonSprite(Button button, bool isOn) {
        button.GetComponentInChildren<Image>().sprite = isOn ? _sprites[0] : _sprites[1];
        button.transform.Find("On").gameObject.SetActive(isOn);
        button.transform.Find("Off").gameObject.SetActive(!isOn);
    }

    private void OnClickMicButton() {
        StartCoroutine(SetMic());
    }

    private IEnumerator SetMic() {
        // The flag and button flip before the request, so on failure they show the new value while
        // PlayData keeps the old one; the other two toggles work the same way.
        _isVoiceRecognition = !_isVoiceRecognition;
        ChangeButtonSprite(_micType, _isVoiceRecognition);

        yield return _settingApiData.SettingVoice(_isVoiceRecognition ? 1 : 0);

        if (_settingApiData.isSuccess) {
            PlayData.Instance.isVoiceRecognitionSwitchingEnabled = _isVoiceRecognition;
        }
    }

    private void OnClickMicBoost() {
        StartCoroutine(SetMicBoost());
    }

    private IEnumerator SetMicBoost() {
        _isMicBoost = !_isMicBoost;
        ChangeButtonSprite(_micBoost, _isMicBoost);

        yield return _settingApiData.SettingMic(_isMicBoost ? 1 : 0);

        if (_settingApiData.isSuccess) {
            PlayData.Instance.isMicBoostEnabled = _isMicBoost;
        }
    }

    private void OnClickUseWhisper() {
        StartCoroutine(SetUseWhisper());
    }
    private IEnumerator SetUseWhisper() {
        _isUseWhisper = !_isUseWhisper;
        ChangeButtonSprite(_useWhisper, _isUseWhisper);

        yield return _settingApiData.SettingWhisper(_isUseWhisper ? 1 : 0);

        if (_settingApiData.isSuccess) {
            PlayData.Instance.IsUseWhisper = _isUseWhisper;
        }
    }
}
