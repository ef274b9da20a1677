/*
 * When the object starts, it shows the iOS note text from DataManager in the charge screen's
 * dialog text.
 */
namespace Project.Home
{
	using UnityEngine;
	using UnityEngine.UI;
	using Project.Common;

	/// <summary>
	/// 課金画面セリフ表示のためのコントローラ
	/// </summary>
	public class ChargesTextObjectController : MonoBehaviour
	{
		/// <summary>テキスト</summary>
		[SerializeField]
		private Text m_text;

		private void Start()
		{
			//デフォルトではiIOSの前取りを表示させる
			DataManager.IapDialogTextType isType;
			isType = DataManager.IapDialogTextType.IapIosNote;

			m_text.text = DataManager.Instance.GetIapDialogText(isType).text;
		}
	}
}
