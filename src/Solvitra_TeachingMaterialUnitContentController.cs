/*
 * Holds one row of a unit list. It shows a unit name and runs the action given to SetData when OK
 * is clicked. SetEndContent swaps the middle background for the bottom one on the last row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// エンビジョン教材・ユニット選択　コンテンツコントローラー
/// 40-1-1-15
/// </summary>
public class Solvitra_TeachingMaterialUnitContentController : MonoBehaviour
{
	[SerializeField] protected Button m_okButton;             //OKボタン
	[SerializeField] private GameObject m_bg_middle;
	[SerializeField] private GameObject m_bg_botoom;
	[SerializeField] protected Text m_text;                   //ユニット名

	// 決定時アクション 40-1-1-22
	UnityAction m_okAction = null;


	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Start()
	{
		if (m_okButton != null)
		{
			m_okButton.onClick.AddListener(() =>
			{
				// ポップアップへ
				OnClickOk();
			});
		}
	}

	/// <summary>
	/// 一番最後のcontentだった場合の調整
	/// </summary>
	public void SetEndContent()
	{
		m_bg_middle.SetActive(false);
		m_bg_botoom.SetActive(true);
	}

	/// <summary>
	/// データをセット
	/// </summary>
	/// <param name="text"></param>
	/// <param name="buttonAction"></param>
	public void SetData(string text, UnityAction buttonAction = null)
	{
		m_text.text = text;

		// A null action leaves any earlier action in place, so calling SetData again with only
		// text keeps the old click handler.
		if (buttonAction != null)
		{
			m_okAction = buttonAction;
		}
	}

	// クリックイベント 40-1-1-38
	private void OnClickOk()
	{
		//決定を押したときの処理を実行 40-1-1-22
		if (m_okAction != null)
		{
			// If no action was ever set, clicking OK does nothing.
			m_okAction();
		}
	}
}
