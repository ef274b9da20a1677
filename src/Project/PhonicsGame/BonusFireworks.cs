/*
 * Plays the full-screen bonus fireworks and shows the score figures given to SetInfo. Fire starts
 * the root layout and a coroutine that plays three explosion sounds. The second and third sounds
 * wait while the parent's PhonicsGameButtonController is in CorrectAnswer. abs is set in Start, so
 * IsPlayingAll, Fire and the pause methods need Start to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ToolSystem.Gfx;
using Project.Common;

namespace Project.PhonicsGame
{
	/// <summary>
	/// 文字・単語成功した場合に再生される花火(全体)
	/// </summary>
	[DisallowMultipleComponent]
	public class BonusFireworks : MonoBehaviour
	{
		/// <summary>アニメーションの情報</summary>
		public struct Info
		{
			public int letterNum;
			public int letterPoint;
			/// <summary>
			/// Shown as one whole digit and one tenths digit across answerScale.
			/// </summary>
			public float answerTimeScale;
			public int phonicsNum;
			public int phonicsPoint;
		}

		[SerializeField]
		private LayoutUGUINumber letterNum = null;
		[SerializeField]
		private LayoutUGUINumber letterPoint = null;
		[SerializeField]
		private LayoutUGUINumber[] answerScale = new LayoutUGUINumber[2];
		[SerializeField]
		private LayoutUGUINumber phonicsNum = null;
		[SerializeField]
		private LayoutUGUINumber phonicsPoint = null;

		private AbsoluteLayout abs = null;

		/// <summary>アニメーションが再生中かを取得する。</summary>
		public bool IsPlayingAll
		{
			get { return abs.IsPlayingAll(); }
		}
		/// <summary>アニメーション開始</summary>
		public void Fire()
		{
			abs.StartAllAnimGoStop("go_in", "st_in");
			StartCoroutine(CoFire());
		}
		public void AnimPause()
		{
			// Goes two levels down: each root child is cast to AbsoluteLayout and each of its
			// children is frozen.
			for (int i = 0; i < abs.viewCount; ++i) {
				AbsoluteLayout data = abs[i] as AbsoluteLayout;
				for (int j = 0; j < data.viewCount; ++j)
					data[j].TimeScale = 0f;
			}
		}
		public void AnimResume()
		{
			for (int i = 0; i < abs.viewCount; ++i) {
				AbsoluteLayout data = abs[i] as AbsoluteLayout;
				for (int j = 0; j < data.viewCount; ++j)
					data[j].TimeScale = 1f;
			}
		}
		private IEnumerator CoFire()
		{
			SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion2);

			yield return new WaitForSeconds(0.4f);
			// The controller is looked up on the direct parent after the first 0.4-second wait.
			PhonicsGameButtonController ctrl = transform.parent.GetComponent<PhonicsGameButtonController>();
			while (ctrl.GetState() == PhonicsGameButtonController.GameState.CorrectAnswer)
				yield return null;

			SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion2);
			yield return new WaitForSeconds(0.3f);

			while (ctrl.GetState() == PhonicsGameButtonController.GameState.CorrectAnswer)
				yield return null;

			SoundManager.Instance.PlaySE(SoundManager.AudioData.FireworksExplosion2);
		}
		/// <summary>Info設定</summary>
		/// <param name="info"></param>
		public void SetInfo(Info info)
		{
			letterNum.SetNumber(info.letterNum);
			letterPoint.SetNumber(info.letterPoint);
			// Example: 2.37 gives 2 here and 3 below, since 0.37 × 10 = 3.7 is truncated.
			answerScale[0].SetNumber((int)((decimal)info.answerTimeScale) / 1);
			answerScale[1].SetNumber((int)((decimal)info.answerTimeScale % 1m * 10m));
			phonicsNum.SetNumber(info.phonicsNum);
			phonicsPoint.SetNumber(info.phonicsPoint);
		}
		private void Start()
		{
			abs = GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
		}

		private void Update()
		{

		}
	}
}
