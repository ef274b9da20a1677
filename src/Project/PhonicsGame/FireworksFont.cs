/*
 * Shows an animated word built from letter images. Alphabet sets each image's animation by name.
 * Fire picks the normal or phonics set and starts the k01 stage, and AllAnimComplete moves on to
 * k02. Reset jumps the root's siblings to frame 0.
 */
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.PhonicsGame
{
	/// <summary>
	/// 残るという言葉が再生される時の処理
	/// </summary>
	public class FireworksFont : PrefabObjectBase
	{
		[SerializeField]
		private List<UguiInfoImageComponent> fnt = new List<UguiInfoImageComponent>();
		[SerializeField]
		private UguiInfoComponent fntSet = null;
		[SerializeField]
		private UguiInfoComponent root = null;

		/// <summary>アニメーションが再生中かを取得する。</summary>
		public bool IsPlaying
		{
			get { return ((root.View as AbsoluteLayout).IsPlaying()); }
		}
		public bool IsVisible
		{
			// Toggles the runtime layout's root, not this GameObject.
			get { return GetComponent<LayoutUGUIRuntime>().Layout.Root.enabled; }
			set { GetComponent<LayoutUGUIRuntime>().Layout.Root.enabled = value; }
		}

		/// <summary>表示する文字。各文字画像をその文字のアニメーションにする</summary>
		public string Alphabet
		{
			set
			{
				foreach (var f in fnt)
				{
					// Every image gets the same value string as its animation name.
					f.View.StartAnimGoStop(value);
				}
			}
		}

		private void Start()
		{
		}
		/// <summary>リセット</summary>
		public void Reset()
		{
			(root.View as AbsoluteLayout).StartSiblingAnimGoStopFrame(0, 0);
		}
		/// <summary>言葉再生開始</summary>
		public void Fire(bool isPhonics)
		{
			(fntSet.View as AbsoluteLayout).StartSiblingAnimGoStop(isPhonics ? "001" : "000");
			(root.View as AbsoluteLayout).StartSiblingAnimGoStop("go_in_k01", "st_stop_k01");
		}
		/// <summary>文字が一つ再生し終わった時出す。</summary>
		public void AllAnimComplete()
		{
			(root.View as AbsoluteLayout).StartSiblingAnimGoStop("go_in_k02", "st_in_k02");
		}

		private void Update()
		{

		}
	}

}
