/*
 * Builds the charge plan screen. Start links the scroll area animations to the home manager's
 * fades, looks up the scroll area and flyer objects, and moves the flyer into the scroll content.
 * It then turns that content into a vertical stack that grows with its children. UpdateLoad adds
 * the button group, the text area and the info prefab over successive frames and plays the flyer's
 * entry animation.
 */
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;
using UnityEngine;
using UnityEngine.UI;
using Project.Common;

namespace Project.Home
{
	/// <summary>
	/// 課金プランコントローラ
	/// </summary>
	public class ChargesController : PrefabObjectBase
	{
		/// <summary>ボタンのプレファブ</summary>
		[SerializeField]
		private GameObject m_buttonObjectGroupPrefab = null;

		/// <summary>テキストのプレファブ</summary>
		[SerializeField]
		private GameObject m_textAreaPrefab = null;

		/// <summary>ちらしプレファブ</summary>
		[SerializeField]
		private GameObject m_chargeInfoPrefab = null;

		/// <summary>スクロールエリア</summary>
		UguiInfoComponent m_scrollUguiInfo;

		ScrollRectEx m_scrollrect;

		/// <summary>課金ドット絵用</summary>
		UguiInfoComponent m_catchUguiInfo;

		/// <summary>
		/// タイトル表示処理
		/// </summary>
		private void Start()
		{
			
			// The scroll area's enter and exit animations are tied to the home manager's fade in
			// and fade out through ScrollAreaAnimation.
			HomeManager.Instance().SetFadeInAction(() =>
			{
				ScrollAreaAnimation(true);
			});
			HomeManager.Instance().SetFadeOutAction(() =>
			{
				ScrollAreaAnimation(false);
			});

			//初期化
			m_scrollUguiInfo = this.gameObject.transform.Find("oth_charges_scr (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
			// The children are found by their exact hierarchy names, so renaming them in the
			// prefab breaks these lookups.
			m_scrollrect = this.gameObject.transform.Find("oth_charges_scr (AbsoluteLayout)/scroll_area (ScrollView)").GetComponent<ScrollRectEx>();
			m_catchUguiInfo = this.gameObject.transform.Find("oth_charges_catch (AbsoluteLayout)").GetComponent<UguiInfoComponent>();

			//下から課金チラシ
			m_catchUguiInfo.gameObject.transform.parent = m_scrollrect.content;
			//スクロールエリアの下に、支払い、説明エリアgroup
			(m_scrollUguiInfo.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("st_wait_k01");

			//初期化
			VerticalLayoutGroup layoutGroup = m_scrollrect.content.gameObject.AddComponent<VerticalLayoutGroup>();
			// The layout stacks the scroll content from the top in sibling order, with 10 units
			// between children, and leaves each child's size to the child.
			layoutGroup.childAlignment = TextAnchor.UpperLeft;
			layoutGroup.childControlHeight = false;
			layoutGroup.childControlWidth = false;
			layoutGroup.childForceExpandHeight = true;
			layoutGroup.childForceExpandWidth = false;
			layoutGroup.spacing = 10f;

			ContentSizeFitter fitter = m_scrollrect.content.gameObject.AddComponent<ContentSizeFitter>();
			fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
			// The content height follows its children's preferred height, so the scroll range
			// grows as objects are added.
			fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			StartCoroutine(UpdateLoad());
		}

		/// <summary>
		/// タイトル表示　表示処理　ボタン上のGO
		/// </summary>
		/// <returns></returns>
		private IEnumerator UpdateLoad()
		{

			GameObject buttonObjectGroup = Instantiate(m_buttonObjectGroupPrefab);
			buttonObjectGroup.transform.SetParent(this.transform, false);
			// The button group goes under this object rather than into the scroll content. It
			// reads the billing data in SetStart.
			buttonObjectGroup.GetComponent<ChargesButtonGroupController>().SetStart();
			
			yield return null;



			//文章
			GameObject textAreaObject = Instantiate(m_textAreaPrefab);
			// This is added after the flyer moved into the content in Start, so it sits below the
			// flyer in the vertical layout.
			textAreaObject.transform.SetParent( m_scrollrect.content, false);


			yield return null;

			// The info prefab is added last and so ends up at the bottom of the scroll content.
			Instantiate(m_chargeInfoPrefab).transform.SetParent(m_scrollrect.content, false);

			AbsoluteLayout layout = (m_catchUguiInfo.View as ToolSystem.Gfx.AbsoluteLayout);

			for (int i = 0; i < layout.viewCount; i++)
			{
				ViewBase vb = layout[i];

				// Only the direct children of the flyer layout that are AbsoluteLayout play their
				// entry animation, which ends in st_stop.
				if (vb is AbsoluteLayout)
				{
					vb.StartAnimGoStop("go_in", "st_stop");
				}
			}
		}

		/// <summary>
		/// スクロールエリアのアニメーション
		/// </summary>
		/// <param name="isEntry"></param>
		private void ScrollAreaAnimation(bool isEntry)
		{
			if (isEntry)
			{
				(m_scrollUguiInfo.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("st_wait_k01", "st_stop");
			}
			else if (!isEntry)
			{
				(m_scrollUguiInfo.View as ToolSystem.Gfx.AbsoluteLayout).StartAllAnimGoStop("go_out", "st_out");
			}
		}
	}
}
