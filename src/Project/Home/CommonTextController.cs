using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.Home
{
	public class CommonTextController : Common.PrefabObjectBase
    {
		[SerializeField] public ScrollRectEx m_scrollRect;

		private void Start()
		{
			m_scrollRect.horizontal = false;

			//--- コンテンツを更新できるようにしておく
			VerticalLayoutGroup vlg = m_scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
			vlg.childControlWidth = false;
			// Because the layout group controls child height, the 949 height given at creation is
			// replaced by the text's preferred height. With the fitter below, the content grows to
			// the full text, so Truncate overflow cuts nothing.
			vlg.childControlHeight = true;
			vlg.childForceExpandWidth = false;
			vlg.childForceExpandHeight = false;
			ContentSizeFitter csf = m_scrollRect.content.gameObject.AddComponent<ContentSizeFitter>();
			csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			//--- 表示内容の切り替え
			if (PlayData.Instance.isOrganization)
            {
				// Status values other than Terms and License create no text.
				if (StudyHome.StudyHomeController.Instance().isNextStatus == StudyHome.StudyHomeController.Status.Terms)
                {
					TermsSetup();
				}
				else if (StudyHome.StudyHomeController.Instance().isNextStatus == StudyHome.StudyHomeController.Status.License)
                {
					LicenseSetup();
				}
			}
			else
            {
				if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.Terms)
				{
					TermsSetup();
				}
				else if (HomeManager.Instance().GetNowPage() == HomeManager.PageType.License)
				{
					LicenseSetup();
				}
			}
		}

		//--- 利用規約を表示するセットアップ
		private void TermsSetup()
        {
			string testStr = DataManager.Instance.GetTermsStrings();
			Text resultText = InterfaceUI.CreateText(m_scrollRect.content.GetComponent<RectTransform>(), "TermsText", testStr, InterfaceRectTransformType.UpperLeft, Vector2.zero, new Vector2(720f, 949f));
			// A pivot of (0,1) keeps the text pinned at its top-left corner as its height changes.
			resultText.GetComponent<RectTransform>().pivot = Vector2.up;
			resultText.fontSize = 26;
			resultText.lineSpacing = 0.6f;
			resultText.supportRichText = true;
			resultText.horizontalOverflow = HorizontalWrapMode.Wrap;
			resultText.verticalOverflow = VerticalWrapMode.Truncate;
			// RGB 75, 39, 6, scaled to the 0 to 1 range that Color expects.
			resultText.color = new Color(75f/ 255f, 39f / 255f, 6f / 255f);
			resultText.raycastTarget = false;
		}

		//--- 使用ライブラリを表示するセットアップ
		private void LicenseSetup()
		{
			//--- 情報を集める
			string copyRightStrings = string.Empty;
			TextAsset cefrText = DataManager.Instance.GetCopyRightCEFR();
			// Adding a TextAsset to a string uses its ToString, which in Unity returns the asset's
			// text. The three notices are therefore joined with no separator, and a null asset
			// adds nothing.
			copyRightStrings += cefrText;
			TextAsset juliusText = DataManager.Instance.GetCopyRightJulius();
			copyRightStrings += juliusText;
			TextAsset toeicText = DataManager.Instance.GetCopyRightTOEIC();
			copyRightStrings += toeicText;
			Text resultText = InterfaceUI.CreateText(m_scrollRect.content.GetComponent<RectTransform>(), "CopyRightText", copyRightStrings , InterfaceRectTransformType.UpperLeft, Vector2.zero, new Vector2(720f, 949f));
			resultText.GetComponent<RectTransform>().pivot = Vector2.up;
			resultText.fontSize = 26;
			resultText.lineSpacing = 0.6f;
			resultText.supportRichText = true;
			resultText.horizontalOverflow = HorizontalWrapMode.Wrap;
			resultText.verticalOverflow = VerticalWrapMode.Truncate;
			resultText.color = new Color(75f / 255f, 39f / 255f, 6f / 255f);
			resultText.raycastTarget = false;
		}
	}
}
