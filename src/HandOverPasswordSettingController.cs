/*
 * Lets the player see and copy their account ID and register a handover password. Start fills the
 * ID text from PlayData, rebinds the three buttons, and hooks a per-character filter on the
 * password field. The save button starts PasswordSave only when the text is 8 to 32 characters
 * long. PasswordSave calls the account password web API; only on a non-null response with code 0
 * does it store the password in PlayData, write it to file through UserDataSave and show a
 * confirmation popup. Each copy action puts text on the system clipboard and shows a small OK
 * popup that releases itself.
 */
using Project.Common;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 引き継ぎパスワード設定を制御するクラス
/// </summary>
public class HandOverPasswordSettingController : MonoBehaviour
{
	// アカウントIDコピー
	[SerializeField]
	private Button _accountIDCopyButton = default;

	// アカウントID
	[SerializeField]
	private Text _accountIDText = default;

	// パスワード
	[SerializeField]
	private InputField _passwordInputField = default;

	// パスワードコピー
	[SerializeField]
	private Button _passwordCopyButton = default;

	// 保存する
	[SerializeField]
	private Button _passwordSaveButton = default;

	/// <summary>
	/// Startメソッド
	/// </summary>
	private void Start()
	{
		// アカウントIDを設定する
		SetAccountID();

		// アカウントIDコピーのボタンイベントを初期化する
		this._accountIDCopyButton.onClick.RemoveAllListeners();

		// アカウントIDコピーのボタンイベントを設定する
		this._accountIDCopyButton.onClick.AddListener(() => AccountIDCopy());

		// パスワードコピーのボタンイベントを初期化する
		this._passwordCopyButton.onClick.RemoveAllListeners();

		// パスワードコピーのボタンイベントを設定する
		this._passwordCopyButton.onClick.AddListener(() => PasswordCopy());

		// 保存するのボタンイベントを初期化する
		this._passwordSaveButton.onClick.RemoveAllListeners();

		// 保存するのボタンイベントを設定する
		this._passwordSaveButton.onClick.AddListener(() =>
		{
			// 8文字未満または32文字より多い場合は処理しない
			if (8 > _passwordInputField.text.Length || 32 < _passwordInputField.text.Length) return;
			
			// Runs as a coroutine because PasswordSave yields on the API call; because of the
			// length check above, an empty or over-long field never reaches the server.
			StartCoroutine(PasswordSave());
		});

		// 入力フィールドの入力の制御処理を設定する
		_passwordInputField.onValidateInput += OnValidateInput;
	}

	/// <summary>
	/// アカウントIDを設定する
	/// </summary>
	private void SetAccountID()
	{
		// The displayed text is also what AccountIDCopy puts on the clipboard.
		_accountIDText.text = PlayData.Instance.UserCode;
	}

	/// <summary>
	/// アカウントIDコピーする
	/// </summary>
	private void AccountIDCopy()
	{
		Debug.Log("アカウントIDコピー:" + _accountIDText.text);

		// systemCopyBuffer writes to the operating system clipboard.
		GUIUtility.systemCopyBuffer = _accountIDText.text;

		var popup = PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>();

		// OKのみを表示する(コピーしました。)
		popup.OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "コピーしました。",
			// [OK]を押した時の処理
			() => { PopupManager.ReleasePopup(); }, false);

	}

	/// <summary>
	/// パスワードコピーする
	/// </summary>
	private void PasswordCopy()
	{
		Debug.Log("パスワードコピー");

		// Copies the field's current text whether or not it has been saved or meets the 8–32
		// length.
		GUIUtility.systemCopyBuffer = _passwordInputField.text;

		var popup = PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>();

		// OKのみを表示する(コピーしました。)
		popup.OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "コピーしました。",
			// [OK]を押した時の処理
			() => { PopupManager.ReleasePopup(); }, false);
	}

	/// <summary>
	/// 保存する
	/// </summary>
	private IEnumerator PasswordSave()
	{
		Debug.Log("パスワード保存");

		// パスワード設定APIを呼び出し
		yield return WebApiManager.Instance.AccountPassword(_passwordInputField.text,
			(res, apiRet) =>
			{
				// Any other response, and the error callback, leave PlayData and the saved file
				// unchanged and show no popup.
				if (res != null && res.responseCode == 0)
				{
					// 新規パスワードを保存
					PlayData.Instance.SaveAccountPW = _passwordInputField.text;
					// 新規パスワードをファイルへ保存する
					UserDataSave.Instance.PasswordChange(PlayData.Instance.UserCode);

					// The stored value is read from the field when the response arrives, not when
					// the button was pressed.
					var popup = PopupManager.GetPopupSmall(null).GetComponent<PopupS_Controller>();

					// OKのみを表示する(パスワードを登録しました。)
					popup.OkPopup(PopupS_Controller.TitleType.Empty, PopupS_Controller.InfoLevel.Normal, "パスワードを登録しました。",
						// [OK]を押した時の処理
						() => { PopupManager.ReleasePopup(); }, false);
				}
			},
				(error) =>
				{
				}
			);
	}

	/// <summary>
	/// 入力した文字を制御する
	/// </summary>
	private char OnValidateInput(string text, int index, char addedChar)
	{
		// Returning '\0' makes the InputField drop the typed character; returning addedChar
		// inserts it.
		Debug.LogWarning("入力");

		// 文字が下記の記号の場合はtrueにする
		var flag = false;

		// 下記の記号ならflagがtrueになる
		switch (addedChar.ToString())
		{
			// These symbols, including the full-width corner brackets, are accepted outright and
			// skip both letter and digit checks below.
			case "[":
			case "「":
			case "]":
			case "」":
			case "_":
			case "@":
			case "~":
			case ",":
			case ".":
			case "%":
			case "+":
			case "*":
			case "?":
			case "=":
			case "#":
			case "/":
			case ":":
			case "{":
			case "}":
			case "-":
				Debug.LogWarning("追加");
				flag = true;
				break;
		}

		// 文字が上記以外の文字の場合
		if (!flag)
		{
			// アルファベットの大文字小文字(英字)、数字(数値)以外かどうか判定する
			if (!(char.IsLetterOrDigit(addedChar)))
			{
				// IsLetterOrDigit accepts any Unicode letter or digit, such as kana or full-width
				// digits, so this first check only removes punctuation, spaces and similar
				// characters.
				Debug.LogWarning(string.Format("削除:{0}", addedChar));

				// 入力不可の文字なので何も入力しない
				return '\0';
			}

			// 判定するため文字型から文字列型にする
			string c = addedChar.ToString();

			// 上記以外のなら何もしない
			if (!(Regex.IsMatch(c, "[0-9]")) && !(Regex.IsMatch(c, "[a-z]")) && !(Regex.IsMatch(c, "[A-Z]")))
			{
				// The regex pass narrows what survived to ASCII 0-9, a-z and A-Z; for example 'あ'
				// passes the check above but is dropped here.
				Debug.LogWarning(string.Format("削除:{0}", addedChar));

				// 入力不可の文字なので何も入力しない
				return '\0';
			}
		}

		// その他(アルファベット、数字)の場合は入力する
		return addedChar;
	}
}
