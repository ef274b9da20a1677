/*
 * Shows speech-recognition debug text: prompt, expected answer and recognized text, each with its
 * converted form used for judging, plus the overall percentage in a separate label. Three Set
 * overloads cover a single match score, Whisper with Julius, and Whisper alone.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

public class DebugWhisperLog : MonoBehaviour
{
	[SerializeField]
	Text _text;
	[SerializeField]
	Text _correctPerText;
	[SerializeField]
	InputField _inputField;

	/// <summary>
	/// Exposes the input field's text; assigning it raises onValueChanged, so after Start it also
	/// sets IsInputFieldChange.
	/// </summary>
	public string DebugCorrectPerText
	{
		get { return _inputField.text; }
		set { _inputField.text = value; }
	}

	bool _isInputFieldChange = false;
	/// <summary>
	/// Set only by edits to the field after Start; nothing in this class clears it, so callers
	/// reset it through the setter.
	/// </summary>
	public bool IsInputFieldChange
	{
		get { return _isInputFieldChange; }
		set { _isInputFieldChange = value; }
	}
	void Start()
	{
		_inputField.onValueChanged.AddListener((text) =>
		{
			_isInputFieldChange = true;
		});
	}

	//正答率表示（ワイルドカードのみ）
	public void Set(string answerPromptText, string answerText, string whisperText, string replaceAnswerText, string replaceWhisperText, int percentage)
    {
        _text.text =
            $"prompt\n{answerPromptText}\n\n" +
            $"正解のテキスト\n{answerText}\n[判定用変換：{replaceAnswerText}]\n\n" +
            $"発話した音声のテキスト\n{whisperText}\n[判定用変換：{replaceWhisperText}]";

        // This overload labels the percentage 一致度, the other two 類似度.
        _correctPerText.text = $"一致度{percentage}%";
    }

    //類似度表示（Julius有り）
    public void Set(string whisperText, string replaceWhisperText, int whisperPercentage, string juliusText, string replaceJuliusText, int juliusPercentage, string answerPromptText, string answerText, string replaceAnswerText, int percentage)
	{
		// Each recognizer's score appears inline with its result, while percentage goes only to
		// _correctPerText.
		_text.text =
			$"prompt\n{answerPromptText}\n\n" +
			$"正解のテキスト\n{answerText}\n[判定用変換：{replaceAnswerText}]\n\n" +
			$"Whisperの認識結果\n{whisperText}\n[判定用変換：{replaceWhisperText}]\n" +
			$"類似度：{whisperPercentage}%\n\n" +
			$"Juliusの認識結果\n{juliusText}\n[判定用変換：{replaceJuliusText}]\n" +
			$"類似度：{juliusPercentage}%";
		_correctPerText.text = $"類似度{percentage}%";
	}

    //類似度表示（Julius無し）
    public void Set(string whisperText, string replaceWhisperText, int whisperPercentage, string answerPromptText, string answerText, string replaceAnswerText, int percentage)
    {
        _text.text =
            $"prompt\n{answerPromptText}\n\n" +
            $"正解のテキスト\n{answerText}\n[判定用変換：{replaceAnswerText}]\n\n" +
            $"Whisperの認識結果\n{whisperText}\n[判定用変換：{replaceWhisperText}]\n" +
            $"類似度：{whisperPercentage}%";
        _correctPerText.text = $"類似度{percentage}%";
    }
}
