/*
 * Builds a voice-text test panel inside a scroll view when PlayData reports a debug build and
 * VoiceText.StartVoiceText returns true. SetDebug places prefab parts from DataManager under one
 * voiceTextUI container, each at a fixed vertical offset. It also creates four parameter sliders
 * from SliderInfo records. Each slider gets its label, value text and integer range from the
 * matching record.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Project.Common;


namespace Project.DebugScene
{
	/// <summary>
	/// デバック画面スタートシーン(ボタン表示）
	/// </summary>
	public class VoiceTextTestStart : MonoBehaviour
	{
		//テキスト参照
		[HeaderAttribute("Path")]
		public Canvas isCanvas;          // 複製元UIテンプレート

		//生成先情報
		public RectTransform voiceTextUI;		// VoiceText

		/// <summary>
		/// 開始
		/// </summary>
		void Start()
		{
			// In non-debug builds nothing is created and voiceTextUI keeps whatever the inspector
			// assigned.
			if(PlayData.Instance.isDebugBuild) {
				SetDebug();
			}
		}

		/// <summary>
		/// VoiceTextスクロールビュー作成
		/// </summary>
		private void SetDebug()
		{
			// If the voice engine fails to start, the method returns before creating any UI.
			if( !VoiceText.StartVoiceText() ) {
				return;
			}
			
			// ベースオブジェクト
			RectTransform parentRect = isCanvas.GetComponent<RectTransform>();

			// 背景を透明にする
			InterfaceUI.CreateImage( parentRect, "debugBg", "Textures/000_Common/img_color").color = Color.clear;
			InterfaceRectTransform.SetType( parentRect, InterfaceRectTransformType.Free, new Vector2( 0.0f, -50.0f ), new Vector2(0.0f, -100));

			// Scrollビューの作成
			ScrollRect scrollRect = InterfaceUI.CreateScrollView(parentRect, "scrollrect");
			VerticalLayoutGroup verticalLayoutGroup = scrollRect.content.gameObject.GetComponent<VerticalLayoutGroup>();
			verticalLayoutGroup.padding = new RectOffset(  0, 0, 100, 0);
			verticalLayoutGroup.spacing = 0;

			// ベース
			voiceTextUI    = InterfaceUI.CreateUI( scrollRect.transform.Find("Viewport/Content").GetComponent<RectTransform>(), "VoiceTextUI", InterfaceRectTransformType.FreeCenter, new Vector2( 0.0f, 0 ), new Vector2( 0.0f, 0.0f ));

			// 音声部品
			RectTransform toggle = DataManager.Instance.GetObject("ActorsToggle").GetComponent<RectTransform>();
			// SetParent with no second argument keeps world position, so parts placed by GetObject
			// stay where they were created.
			toggle.SetParent( voiceTextUI );

			// 音声部品
			RectTransform Text = DataManager.Instance.GetObject("MessageArea").GetComponent<RectTransform>();
			Text.SetParent( voiceTextUI );

			// 音声部品
			RectTransform InputPanel = DataManager.Instance.GetObject("InputPanel",new Vector3(0,-320,0)).GetComponent<RectTransform>();
			InputPanel.SetParent( voiceTextUI );

			// 音声部品
			RectTransform VoiceTypeToggle = DataManager.Instance.GetObject("VoiceTypeToggle",new Vector3(0,-415,0)).GetComponent<RectTransform>();
			VoiceTypeToggle.SetParent( voiceTextUI );

			// Each record gives a slider's object name, label, fixed position and integer range;
			// positions step down 90 units from −505.
			List<SliderInfo> paramSliders = new List<SliderInfo>();
			paramSliders.Add( new SliderInfo{ name="Pitch",  label="音声の高低",     position = new Vector3( 0, -505,0 ),minValue = 50,  maxValue = 200, defaultParam = 100} );
			paramSliders.Add( new SliderInfo{ name="Speed",  label="音声の速度",     position = new Vector3( 0, -595,0 ),minValue = 50,  maxValue = 400, defaultParam = 100} );
			paramSliders.Add( new SliderInfo{ name="Volume", label="音声の音量",     position = new Vector3( 0, -685,0 ),minValue = 0,   maxValue = 500, defaultParam = 100} );
			paramSliders.Add( new SliderInfo{ name="Pause",  label="音声の文章間ポーズ", position = new Vector3( 0, -775,0 ),minValue = 0,   maxValue = 65535, defaultParam = 800} );

			foreach ( SliderInfo paramSlider in paramSliders ) {
				// スライダー作成
				GameObject slider = DataManager.Instance.GetObject("ParamSlider",paramSlider.position );
				slider.GetComponent<RectTransform>().SetParent( voiceTextUI );

				slider.name = paramSlider.name;
				slider.transform.Find("Label").GetComponent<Text>().text = paramSlider.label;
				// Pause shows milliseconds and the others percent, e.g. "800msec" for Pause and
				// "100%" for Pitch.
				slider.transform.Find("Text").GetComponent<Text>().text = paramSlider.defaultParam.ToString() + ((paramSlider.name.Equals("Pause"))?"msec":"%");

				Slider sliderSlider = slider.transform.Find("Slider").GetComponent<Slider>();
				// Whole numbers keep slider values integral, matching the int fields in
				// SliderInfo.
				sliderSlider.wholeNumbers = true;
				sliderSlider.minValue = paramSlider.minValue;
				sliderSlider.maxValue = paramSlider.maxValue;
				// The value is set after min and max, so it is checked against the new range;
				// Pause's 800 is inside 0 to 65535.
				sliderSlider.value = paramSlider.defaultParam;
			}

			// 音声部品
			RectTransform ButtonGroup = DataManager.Instance.GetObject("ButtonGroup", new Vector3(0,-890,0) ).GetComponent<RectTransform>();
			ButtonGroup.SetParent( voiceTextUI );
 
		}
	}

	/// <summary>
	/// Plain data holder for one slider's name, label, position, range and starting value.
	/// </summary>
	public class SliderInfo {
		public string name;
		public string label;
		public Vector3 position;
		public int minValue;
		public int maxValue;
		public int defaultParam;
	}
}
