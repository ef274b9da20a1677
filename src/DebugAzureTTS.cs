/*
 * Debug screen for trying speech synthesis: the user picks a character, types text, rate and
 * pitch, then creates, plays or deletes voice files through AzureSpeechServiceManager. Creation
 * runs on a thread-pool task, and Update polls that task each frame to swap the dialog text for
 * the result and hide it half a second later. Deletion runs at once on the main thread and shares
 * the same dialog and countdown, with _isFileDelete telling Update which of the two it is timing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class DebugAzureTTS : MonoBehaviour
{
    [SerializeField]
    Dropdown _dropdown;
    [SerializeField]
    Dropdown _charaDropdown;
    [SerializeField]
    InputField _inputField;
    //読み上げ速度
    [SerializeField]
    InputField _rateInputField;
    //高さ
    [SerializeField]
    InputField _pitchInputField;
    [SerializeField]
    Button _title;
    [SerializeField]
    Button _make;
    [SerializeField]
    Button _voicePlay;
    [SerializeField]
    Button _deleteFile;

    //TTS処理で、音声ファイル作成中のみ表示するダイアログ
    [SerializeField]
    GameObject _dialog;
    [SerializeField]
    Text _dialogText;


    //数値によって声の種類をそれぞれ当ててる
    List<Dropdown.OptionData> _optionDatas = new List<Dropdown.OptionData>()
    {
        new Dropdown.OptionData("en-US-AvaNeural"),
        new Dropdown.OptionData("en-US-AndrewNeural"),
        new Dropdown.OptionData("en-US-EmmaNeural"),
        new Dropdown.OptionData("en-US-BrianNeural"),
        new Dropdown.OptionData("en-US-JennyNeural"),
        new Dropdown.OptionData("en-US-GuyNeural"),
        new Dropdown.OptionData("en-US-AriaNeural"),
        new Dropdown.OptionData("en-US-DavisNeural"),
        new Dropdown.OptionData("en-US-JaneNeural"),
        new Dropdown.OptionData("en-US-JasonNeural"),
        new Dropdown.OptionData("en-US-SaraNeural"),
        new Dropdown.OptionData("en-US-TonyNeural"),
        new Dropdown.OptionData("en-US-NancyNeural"),
        new Dropdown.OptionData("en-US-AmberNeural"),
        new Dropdown.OptionData("en-US-AnaNeural"),
        new Dropdown.OptionData("en-US-AshleyNeural"),
        new Dropdown.OptionData("en-US-BrandonNeural"),
        new Dropdown.OptionData("en-US-ChristopherNeural"),
        new Dropdown.OptionData("en-US-CoraNeural"),
        new Dropdown.OptionData("en-US-ElizabethNeural"),
        new Dropdown.OptionData("en-US-EricNeural"),
        new Dropdown.OptionData("en-US-JacobNeural"),
        new Dropdown.OptionData("en-US-JennyMultilingualNeural"),
        new Dropdown.OptionData("en-US-MichelleNeural"),
        new Dropdown.OptionData("en-US-MonicaNeural"),
        new Dropdown.OptionData("en-US-RogerNeural"),
        new Dropdown.OptionData("en-US-RyanMultilingualNeural"),
        new Dropdown.OptionData("en-US-SteffanNeural"),
        new Dropdown.OptionData("en-US-AIGenerate1Neural"),
        new Dropdown.OptionData("en-US-AIGenerate2Neural"),
        new Dropdown.OptionData("en-US-AndrewMultilingualNeural"),
        new Dropdown.OptionData("en-US-AvaMultilingualNeural"),
        new Dropdown.OptionData("en-US-BlueNeural"),
        new Dropdown.OptionData("en-US-KaiNeural"),
        new Dropdown.OptionData("en-US-LunaNeural"),
        new Dropdown.OptionData("en-US-BrianMultilingualNeural"),
        new Dropdown.OptionData("en-US-EmmaMultilingualNeural"),
        new Dropdown.OptionData("en-US-AlloyMultilingualNeural"),
        new Dropdown.OptionData("en-US-EchoMultilingualNeural"),
        new Dropdown.OptionData("en-US-FableMultilingualNeural"),
        new Dropdown.OptionData("en-US-OnyxMultilingualNeural"),
        new Dropdown.OptionData("en-US-NovaMultilingualNeural"),
        new Dropdown.OptionData("en-US-ShimmerMultilingualNeural"),
        new Dropdown.OptionData("en-US-AlloyMultilingualNeuralHD"),
        new Dropdown.OptionData("en-US-EchoMultilingualNeuralHD"),
        new Dropdown.OptionData("en-US-FableMultilingualNeuralHD"),
        new Dropdown.OptionData("en-US-OnyxMultilingualNeuralHD"),
        new Dropdown.OptionData("en-US-NovaMultilingualNeuralHD"),
        new Dropdown.OptionData("en-US-ShimmerMultilingualNeuralHD")
    };
    /// <summary>
    /// Character names in dropdown order; the index stored in _currentIndex picks the name passed
    /// to every synthesis and playback call, and index 0 is used until the selection changes.
    /// </summary>
    List<Dropdown.OptionData> _charaOptionDatas = new List<Dropdown.OptionData>()
    {
        new Dropdown.OptionData ("Emmy"),
        new Dropdown.OptionData ("EmmyTeacher"),
        new Dropdown.OptionData ("Alicia"),
        new Dropdown.OptionData ("AliciaUniform"),
        new Dropdown.OptionData ("AliciaSuit"),
        new Dropdown.OptionData ("Daniel"),
        new Dropdown.OptionData ("Ted"),
        new Dropdown.OptionData ("Ralph"),
        new Dropdown.OptionData ("Lindsey"),
        new Dropdown.OptionData ("LindseyCasual"),
        new Dropdown.OptionData ("sample")
    };
    AzureSpeechServiceManager _azureSpeechServiceManager;
    /// <summary>
    /// Null until the first create press; Update ignores the synthesis branch while it is null or
    /// still running.
    /// </summary>
    Task<bool> _isCompleteTask;
    int _currentIndex;
    /// <summary>
    /// Seconds left before the dialog hides; each button sets it to 0.5 and Update counts it down,
    /// after which it stays negative until the next press.
    /// </summary>
    float _dialogDrawCount;
    /// <summary>
    /// True from a delete press until its dialog is hidden; while set, Update times the deletion
    /// instead of the synthesis result.
    /// </summary>
    bool _isFileDelete;

    AudioSource _audioSource;
    void Start()
    {
        // Created at run time and handed to PlayVoice_Debug as the source that plays the voice.
        _audioSource = gameObject.AddComponent<AudioSource>();
        _dialog.gameObject.SetActive(false);
        // The synthesis below needs the speech service and the characters' voices, which otherwise only a lesson sets up.
        AzureSpeechServiceManager.SetSetting();
        AzureSpeechServiceManager.Init();

        _charaDropdown.AddOptions(_charaOptionDatas);
        _charaDropdown.onValueChanged.AddListener((value) =>
        {
            if (_currentIndex != value)
            {
                _currentIndex = value;
            }
        });

        _title.onClick.AddListener(() =>
        {
            SceneChanger.LoadScene(SceneChanger.Scene.Boot, SceneChanger.TransType.Loading);
        });

        // Shows the dialog and arms the countdown before starting work, but Update only starts
        // counting once the task has finished.
        _make.onClick.AddListener(() => {
            _dialog.gameObject.SetActive(true);
            _dialogText.text = "音声合成中";
            _dialogDrawCount = 0.5f;

            // Task.Run keeps frames running during synthesis; Update later reads the returned
            // bool, showing 完了 for true and 失敗 for false.
            _isCompleteTask = Task.Run(() =>
            {
                return AzureSpeechServiceManager.CreateVoiceFile_Debug(_charaOptionDatas[_currentIndex].text, _inputField.text, _rateInputField.text, _pitchInputField.text);
            });
        });

        _voicePlay.onClick.AddListener(() => {
            // Playback is a coroutine on this component, so it stops if this object is disabled or
            // destroyed.
            StartCoroutine(AzureSpeechServiceManager.PlayVoice_Debug(_charaOptionDatas[_currentIndex].text, _inputField.text, _audioSource, _rateInputField.text));
        });

        // Setting _isFileDelete hands Update's countdown to this dialog, which hides about 0.5
        // seconds after DeleteFiles returns.
        _deleteFile.onClick.AddListener(() => {
            _dialog.gameObject.SetActive(true);
            _isFileDelete = true;
            _dialogText.text = "ファイル削除中";
            AzureSpeechServiceManager.DeleteFiles();
            _dialogText.text = "ファイル削除完了";
            _dialogDrawCount = 0.5f;
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (_isFileDelete)
        {
            if(_dialogDrawCount > 0)
            {
                // Counts down in frame time; at 60 frames per second 0.5 lasts about 30 frames,
                // and the dialog hides on the first frame the value drops below zero.
                _dialogDrawCount -= Time.deltaTime;
                if(_dialogDrawCount < 0)
                {
                    _dialog.gameObject.SetActive(false);
                    _isFileDelete = false;
                }
            }
        }
        else
        {
            if (_isCompleteTask == null) return;
            // Result is read only after completion, because reading it on an unfinished task would
            // block the main thread.
            if (_isCompleteTask.IsCompleted == false) return;

            // Once the countdown goes negative this block is skipped, so a finished task is not
            // re-read until the next create press resets the timer.
            if (_dialogDrawCount > 0)
            {
                _dialogDrawCount -= Time.deltaTime;
                // If the task threw instead of returning, Result rethrows here as an
                // AggregateException.
                _dialogText.text = _isCompleteTask.Result ? "音声合成完了" : "音声合成失敗";
                if (_dialogDrawCount < 0)
                {
                    _dialog.gameObject.SetActive(false);
                }
            }
        }
    }
}
