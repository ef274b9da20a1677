/*
 * Drives one word slot of the sentence scramble game: duplicated word and explanation texts,
 * pictogram layouts, result icons and a plate background that change together. On Start it fills
 * the texts and pictogram from answerBlock, then a coroutine hides icon and pictogram images for
 * one frame while the hit area is resized. Other scripts then call the setters to switch icons,
 * plate states, visibility and raycast blocking, and run the move and plate animation coroutines.
 * Icon and Plate values are turned into two-digit animation labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ToolSystem.Gfx;
using ToolSystem.Math;
using Project.Common;

namespace Project.SentenceGame
{
	public class WordPlace : PrefabObjectBase
	{
		[SerializeField] private List<UguiInfoComponent> iconList = new List<UguiInfoComponent>();
		[SerializeField] private List<UguiInfoComponent> pictgramList = new List<UguiInfoComponent>();
		[SerializeField] private List<Text> wordList = new List<Text>();
		[SerializeField] private List<Text> clusterList = new List<Text>();
		[SerializeField] private UguiInfoComponent inPlate;
		[SerializeField] private UguiInfoComponent inPlateBase;

		[HideInInspector] public QuestionByLevel.AnswerBlock answerBlock;

		/// <summary>
		/// Maps pictogram image IDs to the animation labels played on each pictogram layout; an ID
		/// not listed here is only logged by SetPictogram.
		/// </summary>
		private readonly Dictionary<string , string> imageIDToLabel = new Dictionary<string , string>() {{"genzai" , "00"} , {"kako" , "01"} , {"kakobun" , "02"} , {"genbun" , "03"} , {"santan" , "04"} , {"gen" , "05"} , {"hikaku" , "06"} , {"saijo" , "07"} , {"basho" , "08"} , {"jikan" , "09"} , {"tansu" , "10"} , {"hukusu" , "11"} , {"tanpuku" , "12"} , {"hukasan" , "13"}};
		/// <summary>
		/// "plain" means no pictogram; SetPictgramVisible does nothing while the ID stays plain.
		/// </summary>
		private string currentImageID = "plain";
		private Icon currentIcon;
		private Plate currentPlate;
		private List<RawImageEx> iconImages = new List<RawImageEx>();
		public string CurrentImageID { get { return currentImageID; } }
		public Icon CurrentIcon { get { return currentIcon; } }
		private CanvasGroup canvasGroup;

		// 黒四角の大きさ{配置場所}
		private readonly Vector2 OBJ_SIZE = new Vector2(508 , 96);
		private readonly Vector2 OBJ_PLATE_SIZE = new Vector2(508 , 68);
		// ゲームオブジェクトの取得指定時に使用する文字列
		private const string WORD_PLATE_OBJ_NAME = "WordPlate";
		private const string WORD_OBJ_NAME = "txt_B_word (TextView)";
		private const string CLUSTER_OBJ_NAME = "txt_explain (TextView)";
		private const string PICTGRAM_OBJ_NAME = "tbl_pict (AbsoluteLayout)";
		private const string ICON_OBJ_NAME = "tbl_img (AbsoluteLayout)";


		// --- 外部スクリプトから呼び出し用スクリプト ----------------------------

		// フォント情報アップデート
		public void FontUpdate() {
			foreach(var o in clusterList) {
				Font_Ctr.Instance.SetFontParam(o , Font_Ctr.FNSC_SENTENCE_SCRAMBLE , Font_Ctr.LOC_SENTENCE_EXPLAIN , Font_Ctr.FontType.AUTO);
			}
			foreach(var o in wordList) {
				Font_Ctr.Instance.SetFontParam(o , Font_Ctr.FNSC_SENTENCE_SCRAMBLE , Font_Ctr.LOC_SENTENCE_WORD , Font_Ctr.FontType.AUTO);
			}
		}


		// RaycastTargetの有効化/無効化
		public void SetRaycastHit(bool isHit) {
			// The CanvasGroup is added on the first call and reused afterwards, so repeated calls
			// never stack components; blocksRaycasts false lets input pass through the whole slot,
			// children included.
			if(canvasGroup == null) {
				canvasGroup = gameObject.AddComponent<CanvasGroup>();
			}
			canvasGroup.blocksRaycasts = isHit;
		}


		// 単語テキストの文章設定
		public void SetWordText(string str) {
			wordList.ForEach((x) => {
				x.text = str;
			});
		}


		// 単語テキストのTextAnchor設定
		public void SetWordTextAnchor(TextAnchor anchor) {
			wordList.ForEach((x) => {
				x.alignment = anchor;
			});
		}


		// 単語テキスト・説明テキストの表示設定
		public void SetTextVisible(bool isVisible) {
			wordList.ForEach((x) => {
				x.enabled = isVisible;
			});
			clusterList.ForEach((x) => {
				x.enabled = isVisible;
			});
		}


		// ピクトグラムの表示設定
		public void SetPictgramVisible(bool isVisible) {
			// Skipped for "plain" so that showing the slot cannot bring back pictogram views that
			// SetPictogram switched off.
			if(currentImageID != "plain") {
				pictgramList.ForEach((x) => {
					x.View.enabled = isVisible;
				});
			}
		}


		// 単語テキストのサイズ設定
		public void SetWordTextRectSize(Vector2 size) {
			wordList.ForEach((x) => {
				(x.transform as RectTransform).sizeDelta = size;
			});
		}


		// 説明テキストの文章設定
		public void SetClusterText(string str) {
			clusterList.ForEach((x) => {
				x.text = str;
			});
		}


		// 四角を押した後に表示するアイコン設定
		public void SetIcon(Icon iconType) {
			currentIcon = iconType;
			// The label is "0" plus the enum number, so Icon.Incorrect2 (3) plays "03".
			iconList.ForEach((x) => {
				(x.View as AbsoluteLayout).StartAllAnimGoStop("0" + ((int)iconType).ToString());
			});
		}

		public void SetPlate(Plate plateType) {
			// The stored plate is reapplied by the plate animation coroutines; Plate.Lock (6)
			// plays sibling animation "06".
			currentPlate = plateType;
			(inPlate.View as AbsoluteLayout).StartSiblingAnimGoStop("0" + ((int)plateType).ToString());
		}

		// 四角を押した後に表示するアイコンの表示
		public void SetIconView(bool enabled) {
			iconList.ForEach((x) => {
				x.View.enabled = enabled;
			});
		}


		// 四角を押した後に表示するアイコンのアニメーション再生
		public void PlayIconAnim() {
			iconList.ForEach((x) => {
				(x.View as AbsoluteLayout).StartAllAnimGoStop("go_in" , "st_in");
			});
		}


		// テキストエリアのサイズ取得
		public Vector2 GetTextAreaSize() {
			// SetWordTextRectSize gives every word text the same size, so the first one stands for
			// all; with no texts assigned it reports zero.
			if(wordList.Count == 0) {
				return Vector2.zero;
			}

			return (wordList[0].transform as RectTransform).sizeDelta;
		}


		// ピクトグラム表示設定
		public void SetPictogram(string imageID) {
			var label = "";
			if(imageID == "plain") {
				pictgramList.ForEach((x) => {
					x.View.enabled = false;
				});
			}
			else if(imageIDToLabel.TryGetValue(imageID , out label)) {
				foreach(var o in pictgramList){
					o.View.enabled = true;
					(o.View as AbsoluteLayout).StartAllAnimGoStop(label);
				}
			}
			else {
				Debug.Log("存在しないImageIDです");
			}

			// Stored even when the ID was unknown, so later visibility checks treat it as a
			// non-plain pictogram.
			currentImageID = imageID;
		}


		// ------------------------------------------------------------





		// --- 便利機能 -------------------------------------

		// 移動
		public IEnumerator CoMove(Vector3 toPos , float moveTime) {
			// Moves the parent transform, not this object, easing from the parent's position at
			// the start toward toPos.
			Vector3 s = transform.parent.position;
			Vector3 e = toPos;

			var moveTimeCounter = 0f;
			while(true) {
				moveTimeCounter += Time.deltaTime;
				// Clamping makes the last step land exactly on moveTime so the equality check ends
				// the loop at the target; for example, with moveTime 0.5 a counter of 0.52 becomes
				// 0.5, giving t = 1.
				moveTimeCounter = Mathf.Min(moveTimeCounter , moveTime);

				transform.parent.position = Tween.Evaluate(Tween.EasingFunc.EaseOutCubic , s , e , moveTimeCounter / moveTime);

				if(moveTimeCounter == moveTime) {
					break;
				}

				yield return null;
			}
		}

		public IEnumerator PlayPlateInAnim(UnityEngine.Events.UnityAction endAct) {
			var plate = inPlate.View as AbsoluteLayout;
			// Plays sibling animation "03", the label SetPlate gives Plate.In, with the in
			// animation; after half a second the stored plate state returns and endAct runs if
			// given.
			plate.StartSiblingAnimGoStop("03");
			plate.StartAllAnimGoStop("go_in" , "st_in");

			var plateBase = inPlateBase.View;

			yield return new WaitForSeconds(0.5f);
			SetPlate(currentPlate);

			endAct?.Invoke();
		}

		/// <summary>
		/// Same sequence as PlayPlateInAnim, but with the k02 in animations and no callback.
		/// </summary>
		public IEnumerator PlayPlateEnterAnim() {
			var plate = inPlate.View as AbsoluteLayout;
			plate.StartSiblingAnimGoStop("03");
			plate.StartAllAnimGoStop("go_in_k02" , "st_in_k02");

			var plateBase = inPlateBase.View;
			yield return new WaitForSeconds(0.5f);
			SetPlate(currentPlate);
		}



		// ------------------------------------------------------------



		// ----- unity標準機能 -----


		private void Start() {

			// A selectWordID of 0 shows the block's own word with no pictogram or explanation;
			// otherwise correctID is 1-based into the word info list, so correctID 2 reads index
			// 1.
			if(answerBlock.selectWordID == 0){
				SetPictogram("plain");
				SetWordText(answerBlock.word);
				SetClusterText("");
			} else {
				var wordInfoList = SentenceDataManager.Instance().GetSelectWordInfoList(answerBlock.selectWordID);
				SetPictogram(wordInfoList[answerBlock.correctID - 1].imageId);
				SetWordText(wordInfoList[answerBlock.correctID - 1].word);
				SetClusterText(wordInfoList[answerBlock.correctID - 1].cluster);
			}
			// Needs at least three icon layouts; inactive children are included so CoStart can
			// hide and later show all of them.
			iconImages.AddRange(iconList[0].GetComponentsInChildren<RawImageEx>(true));
			iconImages.AddRange(iconList[1].GetComponentsInChildren<RawImageEx>(true));
			iconImages.AddRange(iconList[2].GetComponentsInChildren<RawImageEx>(true));

			StartCoroutine(CoStart());
		}

		IEnumerator CoStart() {
			var images = pictgramList[0].GetComponentsInChildren<RawImageEx>(true);
			for(int i = 0 ; i<images.Length ; i++) {
				images[i].enabled = false;
			}

			iconImages.ForEach((x) => {
				x.enabled = false;
			});

			// Images stay hidden for one frame; then hitObj takes this slot's size and its y is
			// reset to 0 before the icons and the first pictogram layout's images are shown again.
			yield return null;

			hitObj.sizeDelta = (transform as RectTransform).sizeDelta;
			hitObj.anchoredPosition = new Vector2(hitObj.anchoredPosition.x , 0f);

			iconImages.ForEach((x) => {
				x.enabled = true;
			});

			for(int i = 0 ; i<images.Length ; i++) {
				images[i].enabled = true;
			}
		}

		[SerializeField]
		private RectTransform hitObj;


		// ----------------------------------------------------



		// 画像部分種別
		public enum Icon
		{
			/// <summary>
			/// Order matters because SetIcon turns the numeric value into the label, so Non plays
			/// "00".
			/// </summary>
			Non ,
			Correct ,
			Incorrect ,
			Incorrect2 ,
			Lock ,
		}

		// プレート部分種別
		public enum Plate
		{
			/// <summary>
			/// Normal maps to "00" and In to "03", the label the plate in animations also use
			/// directly.
			/// </summary>
			Normal ,
			Drag ,
			GrayOut ,
			In ,
			Preview ,
			Disable ,
			Lock ,
			Select ,
		}

	}
}
