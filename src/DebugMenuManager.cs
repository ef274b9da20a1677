/*
 * Debug menu that wires its buttons in Start: most load another scene through SceneChanger, while
 * the evaluation button flips PlayData.Instance.isDebugEvalEdit and relabels itself. Start also
 * clears the quest debug flag, outlines every Text in the scene and fills three labels with the
 * user ID, user code and connection type from PlayData.
 */
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

/// <summary>
/// メニュー画面処理
/// </summary>
public class DebugMenuManager : MonoBehaviour
{
	/// <summary>
	/// Opens the AdminCommand scene.
	/// </summary>
	[SerializeField]
	private Button m_addItemButton = null;

	/// <summary>
	/// Opens the Home scene.
	/// </summary>
	[SerializeField]
	private Button m_goToHomeButton = null;

	/// <summary>
	/// Opens the Title scene.
	/// </summary>
	[SerializeField]
	private Button m_goToTitleButton = null;

	/// <summary>
	/// Toggles speech evaluation editing; its child Text shows 【有効】 or 【無効】 for the current flag.
	/// </summary>
	[SerializeField]
	private Button m_evalEditButton = null;
	
	/// <summary>
	/// Opens the GameDebug scene.
	/// </summary>
	[SerializeField]
	private Button m_debugGameButton = null;
	
	/// <summary>
	/// Opens the Debug scene.
	/// </summary>
	[SerializeField]
	private Button m_debugButton = null;

	/// <summary>
	/// Opens the BrinenexDebug scene.
	/// </summary>
	[SerializeField]
	private Button m_brinenexDebugButton = null;

	/// <summary>
	/// Receives PlayData.Instance.isConnectionType as text.
	/// </summary>
	[SerializeField]
	private Text m_connect = null;
	
	[SerializeField]
	private Text m_userId = null;
	
	[SerializeField]
	private Text m_userCode = null;

	void Start()
	{
		// クエストデバッグ中か
		PlayData.Instance.isQuestDebug = false;
		// 追加アイテムボタン
		this.m_addItemButton.onClick.AddListener(this.AddItemButton_OnClick);

		// ボタンリスナー登録
		this.m_goToHomeButton.onClick.AddListener(this.GoToHomeButtonOnClick);

		// ボタンリスナー登録
		this.m_goToTitleButton.onClick.AddListener(this.GoToTitleButtonOnClick);

		// 評価操作
		this.m_evalEditButton.onClick.AddListener(this.EvalEditButton_OnClick);
		// The label is set from the value PlayData already holds on entry, so it matches the flag
		// before any press.
		if (PlayData.Instance.isDebugEvalEdit) this.m_evalEditButton.transform.GetComponentInChildren<Text>().text = "発話評価操作【有効】";
		else this.m_evalEditButton.transform.GetComponentInChildren<Text>().text = "発話評価操作【無効】";
		// ゲームデバッグボタン
		this.m_debugGameButton.onClick.AddListener(this.GameDebugButton_OnClick);
		
		// デバッグボタン
        this.m_debugButton.onClick.AddListener(this.DebugButton_OnClick);

		// Eccデバッグボタン
        this.m_brinenexDebugButton.onClick.AddListener(this.BrinenexDebugButton_OnClick);
		
		// テキスト影付け
		var texts = FindObjectsOfType(typeof(Text));
		// FindObjectsOfType returns only active objects, so a Text that is inactive during Start
		// gets no outline.
		foreach (Text t in texts) {
			Outline outline = t.gameObject.AddComponent < Outline>();
			// The outline uses the text's own colour, so it thickens the glyphs rather than adding
			// a contrasting shadow.
			outline.effectColor = t.color;
			// Offset half a unit right and half a unit down.
			outline.effectDistance = new Vector2(0.5f, -0.5f);
		}

		//ユーザーIDをテキストに表示
		m_userId.text = PlayData.Instance.UserID + "";
		//ユーザーコードをテキストに表示
		m_userCode.text = PlayData.Instance.UserCode + "";
		//LMSと接続しているか表示
		m_connect.text = PlayData.Instance.isConnectionType + "";
	}

	/// <summary>
	/// 登録ボタンクリック時に実行されるコード.
	/// </summary>
	public void AddItemButton_OnClick()
	{
		//AdminCommandに遷移
		SceneChanger.LoadScene(SceneChanger.Scene.AdminCommand, SceneChanger.TransType.Base);
	}

	/// <summary>
	/// ホームボタンクリック時に実行されるコード.
	/// </summary>
	public void GoToHomeButtonOnClick()
    {
        //ホーム画面に遷移
        SceneChanger.LoadScene(SceneChanger.Scene.Home, SceneChanger.TransType.Base);
    }

    /// <summary>
    /// タイトルボタンクリック時に実行されるコード.
    /// </summary>
    public void GoToTitleButtonOnClick()
    {
        // タイトル画面に遷移
        SceneChanger.LoadScene(SceneChanger.Scene.Title, SceneChanger.TransType.Base);
    }

    /// <summary>
    /// 発話評価ボタンクリック時に実行されるコード.
    /// </summary>
    public void EvalEditButton_OnClick()
    {
        // 評価操作ボタン
        PlayData.Instance.isDebugEvalEdit = !PlayData.Instance.isDebugEvalEdit;
        // Runs after the flag is flipped, so the label shows the new state: pressing while it
        // reads 【無効】 sets the flag true and shows 【有効】.
        if (PlayData.Instance.isDebugEvalEdit) this.m_evalEditButton.transform.GetComponentInChildren<Text>().text = "発話評価操作【有効】";
		else this.m_evalEditButton.transform.GetComponentInChildren<Text>().text = "発話評価操作【無効】";
	}

	/// <summary>
	/// デバッグボタンクリック時に実行されるコード.
	/// </summary>
	public void DebugButton_OnClick()
    {
        // デバッグ画面に遷移
        SceneChanger.LoadScene(SceneChanger.Scene.Debug, SceneChanger.TransType.Base);
    }

	/// <summary>
	/// ゲームデバッグボタンクリック時に実行されるコード.
	/// </summary>
	public void GameDebugButton_OnClick()
    {
        // ゲームデバッグ画面に遷移
        SceneChanger.LoadScene(SceneChanger.Scene.GameDebug, SceneChanger.TransType.Base);
    }

	/// <summary>
	/// Eccデバッグボタンクリック時に実行されるコード.
	/// </summary>
	public void BrinenexDebugButton_OnClick()
    {
        // Eccデバッグ画面に遷移
        SceneChanger.LoadScene(SceneChanger.Scene.BrinenexDebug, SceneChanger.TransType.Base);
    }
}
