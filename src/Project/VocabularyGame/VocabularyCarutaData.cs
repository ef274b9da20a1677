/*
 * A clickable caruta card. Init wires the Button's click to TapEvent and finds the QuestionText
 * and BaseImage children by name if they are not already set. TapEvent passes the card's sibling
 * index to the context controller. Reset, Success and Failed swap the base texture.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Project.VocabularyGame
{
	public class VocabularyCarutaData : MonoBehaviour
	{
		public Button ButtonCmp;
		public Text QuestionText;
		public RawImage BaseImage;
		public Texture NormalBase;
		public Texture SuccessBase;
		public Texture FailedBase;

		public bool isEnable = false;

		public int Id;

        public VocabularyGameButtonController context;

        public void Init()
		{
			ButtonCmp = this.gameObject.GetComponent<Button>();
			
			if ( !QuestionText )
			{
				QuestionText = this.gameObject.transform.Find("QuestionText").GetComponent<Text>();
			}
			if ( !BaseImage )
			{
				BaseImage = this.gameObject.transform.Find("BaseImage").GetComponent<RawImage>();
			}

			ButtonCmp.onClick.AddListener (TapEvent);
			SetFontStatus ();
		}

		private void SetFontStatus()
		{
		}

		public void TapEvent()
		{
			// Taps are ignored while the card is disabled or while the controller's audio source
			// is still playing.
			if (isEnable && !context.isAudioSource.isPlaying)
			{
				Debug.Log ("TapEvent " + this.transform.GetSiblingIndex ());
				context.carutaTap (this.transform.GetSiblingIndex());
			}
		}

		public void Reset()
		{
			BaseImage.texture = NormalBase;
		}
		public void Success()
		{
			BaseImage.texture = SuccessBase;
		}
		public void Failed()
		{
			BaseImage.texture = FailedBase;
		}
	}
}
