/*
 * Manages one slot that a letter ball can be dropped into. On an unlocked pipe, Start hooks Drag,
 * PointerEnter, PointerExit, Drop and PointerUp on the hit object and forwards them through the
 * public actions. A locked pipe instead shows a preset letter after two frames. BallIn, BallOut,
 * BallReturn and BallSwap move an AlphabetBallInfo in and out of inBall. While a ball is stored it
 * is hidden and inBallEff shows it in the pipe. After an exit, isOnEnter is cleared in LateUpdate,
 * so a PointerUp handled in the same frame still counts as a drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using Project.Common;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Project.PhonicsGame
{
	public class AlphabetPipeInfo : PrefabObjectBase
	{
		[SerializeField]
		public UguiInfoComponent tblPipe = null;
		[SerializeField]
		private UguiInfoComponent firePiller = null;
		[SerializeField]
		private GameObject fireWorksTail = null;
		[SerializeField]
		private UguiInfoComponent lockIcon = null;
		[SerializeField]
		private UguiInfoComponent eff = null;
		/// <summary>
		/// Carries the event triggers; its raycastTarget is what RaycastTarget toggles.
		/// </summary>
		[SerializeField]
		private LayoutUGUIHitOnly hitObj;
		[SerializeField]
		public AlphabetBallEff inBallEff = null;

		public UnityAction<AlphabetPipeInfo> PointerEnter = null;
		public UnityAction<AlphabetPipeInfo> PointerExit = null;
		public UnityAction<AlphabetPipeInfo> PointerDown = null;
		public UnityAction<AlphabetPipeInfo> PointerDrop = null;
		/// <summary>
		/// Letter of a locked pipe; ImageID returns it only while no ball is inside.
		/// </summary>
		private int lockImageID = -1;

		/// <summary>ダミー(ボールが配置されるだけで使用しない</summary>
		[HideInInspector]
		public bool isDummy = false;
		/// <summary>
		/// Set on PointerEnter and cleared in LateUpdate after a PointerExit; PointerUp raises
		/// PointerDrop only while it is true.
		/// </summary>
		[HideInInspector]
		public bool isOnEnter = false;
		[HideInInspector]
		public AlphabetBallInfo inBall = null;
		private bool isPipeExit = false;
		private RawImageEx[] raycastObj = new RawImageEx[2];
		private static string[] raycastObjName = new string[] { "mg_f_pipe1 (ImageView)", "mg_f_pipe2 (ImageView)" };

		[HideInInspector]
		public bool isLock = false;

		/// <summary>ポインターオーバー時のエフェクト表示</summary>
		public bool pointerOverEffect
		{
			set { eff.View.enabled = value; }
		}
		/// <summary>ボールの入れるカスタマイズスプライトの名前(ボール追従用)</summary>
		public static string[] RaycastObjName
		{
			get { return raycastObjName; }
		}
		/// <summary>trueでイベントを受け取る</summary>
		public bool RaycastTarget
		{
			// A locked pipe reports false and ignores writes.
			get { return (isLock ? false : hitObj.raycastTarget); }
			set { if (isLock) return; hitObj.raycastTarget = value; }
		}
		/// <summary>
		/// <para>入っているボールに表示されている文字</para>
		/// <para>AはImageIDが0、ZはImageIDが25</para>
		/// </summary>
		public int ImageID
		{
			get
			{
				// A stored ball wins, then the locked letter, otherwise -1 for an empty pipe.
				if (inBall != null)
					return inBall.ImageID;
				else if (isLock)
					return lockImageID;
				else
					return -1;
			}
		}
		/// <summary>指定文字にしボールにセットする。</summary>
		/// <param name="imageId">指定文字</param>
		public void SetImageID(int imageId)
		{
			// Ids above 25 play the "01" layer set and others "00", then the three-digit id, e.g.
			// 7 becomes "007"; the lock icon is hidden only on unlocked pipes.
			if (imageId > 25) {
				(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("01");
				if (isLock == false)
					lockIcon.View.enabled = false;
				(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop(imageId.ToString("d3"));
			} else {
				(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("00");
				if (isLock == false)
					lockIcon.View.enabled = false;
				(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop(imageId.ToString("d3"));
			}
		}
		/// <summary>再生中かを取得する</summary>
		public bool IsPlayingAll
		{
			get
			{
				// Reflects only the fireworks tail layout, not the pipe or the fire pillar.
				return fireWorksTail.GetComponent<LayoutUGUIRuntime>().Layout.IsPlayingAll();
			}
		}
		/// <summary>パイプをロック状態にしボールセットする。</summary>
		/// <param name="imageId">ボールにセットする文字ID</param>
		public void LockBall(int imageID)
		{
			// Takes full effect only before Start, which reads isLock to skip the event hooks and
			// run CoLockBall.
			isLock = true;
			lockImageID = imageID;
			lockIcon.View.enabled = true;
		}
		public void AnimPause()
		{
			// Freezes the tail and each direct child of the fire pillar; AnimResume sets them to
			// 1, not the 1.1 that Fire gives the tail.
			fireWorksTail.GetComponent<LayoutUGUIRuntime>().TimeScale = 0f;
			AbsoluteLayout abs = firePiller.View as AbsoluteLayout;
			for (int i = 0; i < abs.viewCount; ++i)
				abs[i].TimeScale = 0f;
		}
		public void AnimResume()
		{
			fireWorksTail.GetComponent<LayoutUGUIRuntime>().TimeScale = 1f;
			AbsoluteLayout abs = firePiller.View as AbsoluteLayout;
			for (int i = 0; i < abs.viewCount; ++i)
				abs[i].TimeScale = 1f;
		}

		private IEnumerator CoLockBall()
		{
			// Waits two frames before placing and showing the locked letter.
			yield return null;
			yield return null;
			inBallEff.SetInBallPos();
			inBallEff.SetImageID(lockImageID);
			inBallEff.isVisible = true;
			SetImageID(lockImageID);
		}

		private void Start()
		{
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("ques1");
			eff.View.enabled = false;
			inBallEff.isVisible = false;

			if (isLock == false) {
				lockIcon.View.enabled = false;
				// The EventTrigger is added at runtime, so only unlocked pipes get these hooks.
				EventTrigger trigger = hitObj.gameObject.AddComponent<EventTrigger>();

				EventTrigger.Entry entry = new EventTrigger.Entry();
				// The Drag event, not a press, raises the PointerDown action.
				entry.eventID = EventTriggerType.Drag;
				entry.callback.AddListener((x) => {
					if (PointerDown != null)
						PointerDown(this);
				});
				trigger.triggers.Add(entry);
				
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerEnter;
				entry.callback.AddListener((x) => {
					isOnEnter = true;
					if (PointerEnter != null)
						PointerEnter(this);
				});
				trigger.triggers.Add(entry);
				
				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerExit;
				entry.callback.AddListener((x) => {
					isPipeExit = true;
					if (PointerExit != null)
						PointerExit(this);
				});
				trigger.triggers.Add(entry);

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.Drop;
				entry.callback.AddListener((x) => {
					if(PointerDrop != null)
						PointerDrop(this);
				});
				trigger.triggers.Add(entry);					

				entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.PointerUp;
				entry.callback.AddListener((x) => {
					// このパイプに降りる前に掴んでいたパイプのボールを戻すため
					// このパイプに降りた直後に降りたパイプのボールを戻すと
					// Dropでこのパイプを選んだ事になっているため
					// 移動中の判定セットを2つ持っても良かったけど、
					// 実機みて簡易判定に
					if (isOnEnter)
					{
						if (PointerDrop != null)
							PointerDrop(this);
					}
				});
				trigger.triggers.Add(entry);
			} else {
				StartCoroutine(CoLockBall());
			}

			StartCoroutine(CoStart());
		}
		private IEnumerator CoStart()
		{
			RawImageEx[] images = GetComponentsInChildren<RawImageEx>();
			for (int i = 0; i < images.Length; ++i) {
				images[i].enabled = false;
			}

			yield return new WaitForSeconds(0.1f);

			for (int i = 0; i < images.Length; ++i) {
				images[i].enabled = true;
			}
		}
		private void LateUpdate()
		{
			if (isPipeExit) {
				isOnEnter = false;
				isPipeExit = false;
			}
		}

		/// <summary>ボールセット時のアニメーションを再生する</summary>
		public void PlayBallInAnim()
		{
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("go_in1", "st_in1");
		}

		/// <summary>
		/// Plays "00" on all layers, then "ques1", returning the pipe to its empty look.
		/// </summary>
		private void SetNoBallPipe()
		{
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("00");
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("ques1");
			if (isLock == false)
				lockIcon.View.enabled = false;
		}
		/// <summary>スコアゲート使用時のパイプアニメーション</summary>
		public void Fire()
		{
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("go_in3", "st_in3");
			// Hides the inner ball and runs the tail at time scale 1.1.
			inBallEff.isVisible = false;
			LayoutUGUIRuntime layout = fireWorksTail.GetComponent<LayoutUGUIRuntime>();
			layout.TimeScale = 1.1f;
			layout.Layout.StartAllAnimGoStop("go_in", "st_in");
		}
		/// <summary>花火アニメーションの開始をする。</summary>
		public void FirePiller()
		{
			(tblPipe.View as AbsoluteLayout).StartAllAnimGoStop("go_in3", "st_in3");
			(firePiller.View as AbsoluteLayout).StartAllAnimGoStop("go_in3", "st_in3");
			(firePiller.View as AbsoluteLayout).StartAllAnimGoStop("go_in", "st_in");
		}
		/// <summary>
		/// <para>ボールを入れる</para>
		/// <para>isSwapはtrueでボールプレビュー移動なし、falseで移動あり</para>
		/// </summary>
		/// <param name="ball">ボール</param>
		/// <param name="isSwap">移動なし</param>
		public void BallIn(AlphabetBallInfo ball, bool isSwap)
		{
			// すでにボールを入れている
			if (inBall != null) {
				// A ball already here is moved to the inner image's position and sent home before
				// the new one takes its place.
				inBall.rect.position = inBallEff.transform.position;
				inBall.ReturnBall();
			}

			inBall = ball;
			// The real ball is hidden; inBallEff, switched to the matching normal or phonics view,
			// shows it inside the pipe.
			inBall.isVisible = false;
			inBallEff.ChangeView(!inBall.IsPhonics);
			SetImageID(inBall.ImageID);
			pointerOverEffect = false;
			inBallEff.isVisible = true;
			// isSwap true snaps both the inner image and the ball into place and plays sound and
			// animation at once; false animates the inner image in and plays them when that move
			// completes.
			if (isSwap) {
				inBallEff.SetInBallPos();
				ball.rect.position = inBallEff.transform.position;
				SoundManager.Instance.PlaySE(SoundManager.AudioData.BallIn);
				PlayBallInAnim();
			} else {
				inBallEff.MoveInBall(() => {
					SoundManager.Instance.PlaySE(SoundManager.AudioData.BallIn);
					PlayBallInAnim();
				});
			}
		}
		/// <summary>ボールを出す。</summary>
		public void BallOut()
		{
			SetNoBallPipe();
			pointerOverEffect = true;
			inBall.isVisible = true;
			// Ball_Drag starts a drag at once, so the ball taken out stays under the pointer.
			inBall.Ball_Drag();
			inBall = null;
			inBallEff.isVisible = true;
			inBallEff.SetPreviewPos();
		}
		/// <summary>ボールを戻す。</summary>
		/// <param name="isAll">大元から読んでいるか</param>
		public void BallReturn(bool isAll = false)
		{
			// An empty pipe is left untouched.
			if (inBall == null)
				return;
			SetNoBallPipe();
			pointerOverEffect = false;
			inBall.ReturnBall(isAll);
			inBall = null;
			inBallEff.isVisible = false;
			inBallEff.SetInBallPos();
		}
		/// <summary>ボールの入れ替え</summary>
		/// <param name="swapPipe">入れ替えるパイプ</param>
		/// <param name="swapBall">入れ替えるボール</param>
		public void BallSwap(AlphabetPipeInfo swapPipe, AlphabetBallInfo swapBall)
		{
			// This pipe takes swapBall and swapPipe takes the old ball. inBall is cleared before
			// BallIn so the old ball is not sent home. The old ball is hidden at the inner image's
			// start position while swapPipe's inner image carries its letter across. When that
			// move ends, swapPipe.BallIn stores it with isSwap true.
			swapBall.isVisible = false;

			AlphabetBallInfo tmpBall = inBall;
			inBall = null;
			BallIn(swapBall, false);

			tmpBall.isVisible = false;
			tmpBall.rect.position = inBallEff.InitPos;
			swapPipe.inBallEff.SetImageID(tmpBall.ImageID);
			swapPipe.inBallEff.isVisible = true;

			swapPipe.inBallEff.SwapMoveBall(this, () => {
				swapPipe.BallIn(tmpBall, true);
			});
		}
	}

}
