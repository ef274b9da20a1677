/*
 * Drives one draggable letter ball. SetImageID picks the normal or phonics look from the id. Start
 * hooks a BeginDrag trigger onto both ball backgrounds. A drag runs Ball_Drag, which records the
 * home position, raises PointerDown and starts CoBall_Drag. CoBall_Drag follows the first touch or
 * the mouse each frame until release, then calls Ball_PointerUp to raise PointerUp with the
 * release point. ReturnBall and MoveBall tween the ball with CoMoveBall, and raycasting stays off
 * while the ball is held or moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using UnityEngine.Events;
using ToolSystem.Math;
using Project.Common;
using UnityEngine.EventSystems;

namespace Project.PhonicsGame
{
	public class AlphabetBallInfo : PrefabObjectBase
	{
		/// <summary>
		/// Raised at the end of Ball_Drag, after the sibling order and the select animations are
		/// already set.
		/// </summary>
		public UnityAction<AlphabetBallInfo> PointerDown = null;
		/// <summary>
		/// Raised from Ball_PointerUp with the release position, which is Vector3.zero when no
		/// touch and no mouse button were held in the frame of release.
		/// </summary>
		public UnityAction<AlphabetBallInfo, Vector3> PointerUp = null;
		
		/// <summary>兄弟の並び順を合わせるために使用するTransform</summary>
		[HideInInspector]
		public Transform setSiblingTransform = null;

		/// <summary>
		/// Duration in seconds of every CoMoveBall tween; it is both the clamp for elapsed time and
		/// the divisor for the easing progress.
		/// </summary>
		[SerializeField]
		private float returnTime = 0.4f;
		[SerializeField]
		private UguiInfoComponent root = null;
		[SerializeField]
		private UguiInfoComponent phonicsBall = null;
		[SerializeField]
		private UguiInfoComponent selectPhonics = null;
		/// <summary>
		/// The four looping select layers are found by child name in Start and stay null until
		/// then.
		/// </summary>
		private UguiInfoComponent selectPhonicsAnim = null;
		private UguiInfoComponent selectPhonicsBgAnim = null;
		[SerializeField]
		private UguiInfoComponent normalBall = null;
		[SerializeField]
		private UguiInfoComponent selectNormal = null;
		private UguiInfoComponent selectNormalAnim = null;
		private UguiInfoComponent selectNormalBgAnim = null;
		/// <summary>
		/// Set by SetImageID: ids above 25 select the phonics ball, 0 to 25 the normal letter ball.
		/// </summary>
		private bool isPhonics = false;
		[HideInInspector]
		public RectTransform rect = null;
		private RectTransform parentRect = null;
		/// <summary>
		/// Handle of a running return tween, kept so a new drag can stop it.
		/// </summary>
		private Coroutine returnCoroutine = null;

		private int imageID = -1;
		/// <summary>
		/// Captured on the first drag; Vector3.zero means not captured yet, and ReturnBall then
		/// does nothing.
		/// </summary>
		private Vector3 initPos = Vector3.zero;
		/// <summary>
		/// Index 0 is the normal ball's background image and index 1 the phonics one's; both are
		/// filled in Start, so RaycastTarget needs Start to have run.
		/// </summary>
		private RawImageEx[] raycastObj = new RawImageEx[2];

		public bool isVisible
		{
			get { return root.View.enabled; }
			set { root.View.enabled = value; }
		}
		/// <summary>trueでイベントを受け取る</summary>
		public bool RaycastTarget
		{
			// Reads only the first image because the setter keeps both equal.
			get { return raycastObj[0].raycastTarget; }
			set { for (int i = 0; i < 2; ++i) raycastObj[i].raycastTarget = value; }
		}
		public bool IsPhonics
		{
			get { return isPhonics; }
		}
		public int ImageID
		{
			get { return imageID; }
		}
		/// <summary>
		/// <para>文字表示</para>
		/// <para>IdがAの時は「0」</para>
		/// <para>IdがZの時は「25」</para>
		/// </summary>
		/// <param name="id"></param>
		public void SetImageID(int id)
		{
			imageID = id;
			// Example: id 3 sets isPhonics false and plays "00" then "003" on the root layers; id
			// 30 sets it true and plays "01" then "030".
			if (imageID > 25) {
				isPhonics = true;
				(root.View as AbsoluteLayout).StartAllAnimGoStop("01");
				(root.View as AbsoluteLayout).StartAllAnimGoStop((imageID).ToString("d3"));
					(phonicsBall.View as AbsoluteLayout).StartAnimGoStop("00");
				(selectPhonics.View as AbsoluteLayout).StartAnimGoStop("00");
			} else {
				isPhonics = false;
				(root.View as AbsoluteLayout).StartAllAnimGoStop("00");
				(root.View as AbsoluteLayout).StartAllAnimGoStop((imageID).ToString("d3"));
					(normalBall.View as AbsoluteLayout).StartAnimGoStop("00");
				(selectNormal.View as AbsoluteLayout).StartAnimGoStop("00");
			}
		}
		private void Start()
		{
			// The component sits one level below the object that moves, so drags and tweens target
			// the parent.
			rect = (transform.parent as RectTransform);
			parentRect = (rect.parent as RectTransform);

			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.BeginDrag;
			// One BeginDrag entry is shared by both ball backgrounds, so a drag on either sprite starts
			// Ball_Drag.
			entry.callback.AddListener((x) => {
				Ball_Drag();
			});

			// These child names must match the prefab, or Find returns null and the lookup fails.
			GameObject bgObj = normalBall.transform.Find("bg_f_ball1 (ImageView)").gameObject;
			EventTrigger trigger = bgObj.AddComponent<EventTrigger>();
			raycastObj[0] = bgObj.GetComponent<RawImageEx>();
			raycastObj[0].raycastTarget = true;
			trigger.triggers.Add(entry);

			bgObj = phonicsBall.transform.Find("bg_f_ball2 (ImageView)").gameObject;
			trigger = bgObj.AddComponent<EventTrigger>();
			raycastObj[1] = bgObj.GetComponent<RawImageEx>();
			raycastObj[1].raycastTarget = true;
			trigger.triggers.Add(entry);
			
			// Both select objects use the same child names, so the same two paths are looked up
			// under each.
			selectNormalAnim = selectNormal.transform.Find("tbl_ball1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
			selectNormalBgAnim = selectNormal.transform.Find("bg_f_ball1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
			selectPhonicsAnim = selectPhonics.transform.Find("tbl_ball1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();
			selectPhonicsBgAnim = selectPhonics.transform.Find("bg_f_ball1 (AbsoluteLayout)").GetComponent<UguiInfoComponent>();

			StartCoroutine(CoStart());
		}
		private IEnumerator CoStart()
		{
			// Disables every child image for 0.1 seconds and then enables all of them, including
			// any that were disabled before.
			RawImageEx[] images = GetComponentsInChildren<RawImageEx>();
			for (int i = 0; i < images.Length; ++i) {
				images[i].enabled = false;
			}

			yield return new WaitForSeconds(0.1f);

			for (int i = 0; i < images.Length; ++i) {
				images[i].enabled = true;
			}
		}

		/// <summary>文字掴み</summary>
		public void Ball_Drag()
		{
			// Stops a return tween still in flight so it cannot keep moving the ball during the
			// drag.
			if (returnCoroutine != null) {
				StopCoroutine(returnCoroutine);
				returnCoroutine = null;
			}
			// On the first drag only, the horizontal layout above is disabled so it no longer
			// positions the ball, and the laid-out position becomes home.
			if (initPos == Vector3.zero) {
				rect.GetComponentInParent<HorizontalLayoutGroup>().enabled = false;
				initPos = rect.position;
			}

			// Raycasting is off while held, so pointer events can reach objects under the ball.
			RaycastTarget = false;
			rect.SetAsLastSibling();
			parentRect.SetSiblingIndex(setSiblingTransform.GetSiblingIndex() - 1);

			// Frames 0 to 14 loop on the select layers while the ball is held.
			if (isPhonics) {
				(phonicsBall.View as AbsoluteLayout).StartAnimGoStop("01");
				(selectPhonics.View as AbsoluteLayout).StartAnimGoStop("01");
				(selectPhonicsAnim.View as AbsoluteLayout).StartAnimLoopFrame(0, 14);
				(selectPhonicsBgAnim.View as AbsoluteLayout).StartAnimLoopFrame(0, 14);
			} else {
				(normalBall.View as AbsoluteLayout).StartAnimGoStop("01");
				(selectNormal.View as AbsoluteLayout).StartAnimGoStop("01");
				(selectNormalAnim.View as AbsoluteLayout).StartAnimLoopFrame(0, 14);
				(selectNormalBgAnim.View as AbsoluteLayout).StartAnimLoopFrame(0, 14);
			}

			if (PointerDown != null)
				PointerDown(this);

			StartCoroutine(CoBall_Drag());
		}
		/// <summary>文字を隠す</summary>
		public void HideFont()
		{
			(normalBall.View as AbsoluteLayout).StartAllAnimGoStop("non");
			(phonicsBall.View as AbsoluteLayout).StartAllAnimGoStop("non");
		}
		/// <summary>文字を表示する</summary>
		public void ShowFont()
		{
			SetImageID(ImageID);
		}
		/// <summary>
		/// 文字を初期位置に戻す
		/// </summary>
		/// <param name="isAll">extレイヤー使用(PhonicsGameButtonControllerのみ)</param>
		public void ReturnBall(bool isAll = false)
		{
			// 初期位置情報無しは何もしない(他のボールが入っているパイプにある文字はこの関数を通らない為)
			if (initPos == Vector3.zero)
				return;
			
			// Scale and visibility are restored because a ball stored in a pipe is hidden.
			rect.localScale = new Vector3(1f, 1f, 1f);
			isVisible = true;
			
			// With isAll true the sound and the sibling reordering are skipped.
			if (!isAll) {
				SoundManager.Instance.PlaySE(SoundManager.AudioData.ReturnBall);
				rect.SetAsLastSibling();
				parentRect.SetSiblingIndex(setSiblingTransform.GetSiblingIndex() - 1);
			}
			RaycastTarget = true;
			// Stored so Ball_Drag can cancel the return if the ball is grabbed again mid-flight.
			returnCoroutine = StartCoroutine(CoMoveBall(initPos));
		}
		/// <summary>
		/// 文字を指定位置に戻す
		/// </summary>
		/// <param name="toPos">指定位置</param>
		/// <param name="moveAct">文字位置が移動処理完了時のコールバック関数</param>
		public void MoveBall(Vector3 toPos, UnityAction<AlphabetBallInfo> moveAct = null)
		{
			// Raycasting stays off for the whole move; CoMoveBall turns it back on after moveAct
			// runs.
			RaycastTarget = false;
			StartCoroutine(CoMoveBall(toPos, moveAct));
		}
		private IEnumerator CoMoveBall(Vector3 toPos, UnityAction<AlphabetBallInfo> moveAct = null)
		{
			// Eases from the current position to toPos. Because t is clamped, the last frame lands
			// exactly on returnTime and the equality check ends the loop. Example: with returnTime
			// 0.4 and 0.016-second frames, the tween ends after about 25 frames.
			Vector3 s = rect.position;
			Vector3 e = toPos;
			float t = 0;
			while (true) {
				t += Time.deltaTime;
				t = Mathf.Min(t, returnTime);
				rect.position = Tween.Evaluate(Tween.EasingFunc.EaseOutCubic, s, e, t / returnTime);

				if (t == returnTime) {
					if (moveAct != null)
						moveAct(this);
					RaycastTarget = true;
					break;
				}
				yield return null;
			}
		}
		private IEnumerator CoBall_Drag()
		{
			rect.localScale = new Vector3(1f, 1f, 1f);

			while (true) {
				Vector3 touchPos = Vector3.zero;
				bool isUp = false;
				// No touch and no button held means release, with touchPos left at zero.
				if (Input.touchCount == 0 && !Input.GetMouseButton(0)) {
					isUp = true;
				} else if (Input.touchCount > 0) {
					Touch touch = Input.GetTouch(0);
					isUp = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
					touchPos = touch.position;
				} else {
					isUp = !Input.GetMouseButton(0);
					touchPos = Input.mousePosition;
				}

				if (isUp == true) {
					Ball_PointerUp(touchPos);
					break;
				}

				// The ball follows the raw screen position of the pointer.
				rect.position = touchPos;
				yield return null;
			}
		}
		/// <summary>
		/// Restores the "00" look and raycasting, then hands the release point to PointerUp; the
		/// ball stays where it was released until a listener moves or returns it.
		/// </summary>
		private void Ball_PointerUp(Vector3 touchPos)
		{
			parentRect.SetSiblingIndex(setSiblingTransform.GetSiblingIndex() - 1);
			if (isPhonics) {
				(phonicsBall.View as AbsoluteLayout).StartAnimGoStop("00");
				(selectPhonics.View as AbsoluteLayout).StartAnimGoStop("00");
			} else {
				(normalBall.View as AbsoluteLayout).StartAnimGoStop("00");
				(selectNormal.View as AbsoluteLayout).StartAnimGoStop("00");
			}
			RaycastTarget = true;
			if (PointerUp != null)
				PointerUp(this, touchPos);
		}
	}
}
