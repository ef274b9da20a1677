/*
 * Shows one word slot of the sentence game: word and explanation text, a correct or incorrect
 * mark, a plate background, and whether it accepts pointer input. Start fills the texts from
 * answerBlock, using its own word when selectWordID is 0 or entry correctID - 1 of the list
 * SentenceDataManager returns for that ID, then CoStart sizes hitObj one frame later. Other code
 * then drives the slot through ChangePlate, SetIcon, SetRaycastHit and the text setters, which
 * write to every Text in the matching list. CoMove tweens the parent transform rather than this
 * object.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using UnityEngine.Events;

using ToolSystem.Gfx;
using ToolSystem.File;

using Project.Common;

namespace Project.SentenceGame
{
    public class GrammarWordPlace : MonoBehaviour
    {

        [SerializeField]
        private List<UguiInfoComponent> iconList;

        /// <summary>
        /// Every Text here gets the same word, alignment, size and visibility, so duplicate Text
        /// views stay in step.
        /// </summary>
        [SerializeField]
        private List<Text> wordList;

        [SerializeField]
        private List<Text> clusterList;

        public Sprite normalSprite;
        public Sprite graySprite;
        public Sprite fixationSprite;

        public Image bgImage;
        public GameObject blancObj;
        public GameObject arrowObj;
        public GameObject grayObj;
        public GameObject baseObj;

        public GameObject ansImageObj;
        public Sprite correctSprite;
        public Sprite incorrectSprite;
        /// <summary>
        /// Must be assigned before Start runs, since Start reads it to pick and fill the texts.
        /// </summary>
        [HideInInspector]
        public QuestionByLevel.AnswerBlock answerBlock;
        /// <summary>
        /// Consulted only by SetPictogram to check an image ID; "plain" is not a key and is handled
        /// before the lookup.
        /// </summary>
        readonly Dictionary<string, string> imageIDToLabel = new Dictionary<string, string>()
        {
            {"genzai", "00"},
            {"kako",   "01"},
            {"kakobun","02"},
            {"genbun", "03"},
            {"santan", "04"},
            {"gen",    "05"},
            {"hikaku", "06"},
            {"saijo",  "07"},
            {"basho",  "08"},
            {"jikan",  "09"},
            {"tansu",  "10"},
            {"hukusu", "11"},
            {"tanpuku","12"},
            {"hukasan","13"}
        };

        /// <summary>
        /// Starts as "plain", the same value Start passes when the block has no select list.
        /// </summary>
        string currentImageID = "plain";

        public string CurrentImageID
        {
            get
            {
                return currentImageID;
            }
        }

        Icon currentIcon;
        public Icon CurrentIcon
        {
            get
            {
                return currentIcon;
            }
        }

        Plate currentPlate;

        List<RawImageEx> iconImages = new List<RawImageEx>();

        CanvasGroup canvasGroup;

        [SerializeField]
        RectTransform hitObj;

        public enum Icon
        {
            Non,
            Correct,
            Incorrect,
            
        }

        public enum Plate
        {
            Normal,
            Drag,
            GrayOut,
            In,//入っているとき
            Preview,
            Disable,
            Lock,
            Select,
        }

        public enum PlateState
        {
            Default,
            GrayOut,
            Blank,
            Lock,
            Disable,
        }

        readonly Vector2 OBJ_SIZE = new Vector2(508, 96);
        readonly Vector2 OBJ_PLATE_SIZE = new Vector2(508, 68);

        const string WORD_PLATE_OBJ_NAME = "WordPlate";
        const string WORD_OBJ_NAME = "txt_B_word (TextView)";
        const string CLUSTER_OBJ_NAME = "txt_explain (TextView)";
        const string PICTGRAM_OBJ_NAME = "tbl_pict (AbsoluteLayout)";
        const string ICON_OBJ_NAME = "tbl_img (AbsoluteLayout)";

        public void FontUpdate()
        {
            clusterList.ForEach(x => 
            {

            });

            wordList.ForEach(x => 
            {
                
            });
        }

        /// <summary>
        /// The CanvasGroup is added on first use; with blocksRaycasts false this object and its
        /// children stop receiving pointer events, which the carousel uses for side pages.
        /// </summary>
        public void SetRaycastHit(bool isHit)
        {
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            canvasGroup.blocksRaycasts = isHit;
        }

        public void SetWordText(string str)
        {
            wordList.ForEach(x => 
            {
                x.text = str;
            });
        }

        public void SetWordTextAnchor(TextAnchor anchor)
        {
            wordList.ForEach(x => 
            {
                x.alignment = anchor;
            });
        }


        public void SetTextVisible(bool isVisible)
        {
            wordList.ForEach(x => 
            {
                x.enabled = isVisible;
            });

            clusterList.ForEach(x => 
            {
                x.enabled = isVisible;
            });
        }

        public void SetPictgramVisible(bool isVisible)
        {
        }

        /// <summary>
        /// A UI Text always sits on a RectTransform, so the cast yields a value; sizeDelta is the
        /// actual size only when its anchors coincide.
        /// </summary>
        public void SetWordTextRectSize(Vector2 size)
        {
            wordList.ForEach(x => 
            {
                (x.transform as RectTransform).sizeDelta = size;
            });
        }

        public void SetClusterText(string str)
        {
            clusterList.ForEach(x =>
            {
                x.text = str;
            });
        }

        /// <summary>
        /// Non hides the mark and clears its sprite; Correct and Incorrect show it with the
        /// matching sprite.
        /// </summary>
        public void SetIcon(Icon iconType)
        {
            currentIcon = iconType;

            switch (iconType)
            {
                case Icon.Non:
                    ansImageObj.SetActive(false);
                    ansImageObj.GetComponent<Image>().sprite = null;
                    break;

                case Icon.Correct:
                    ansImageObj.SetActive(true);
                    ansImageObj.GetComponent<Image>().sprite = correctSprite;

                    break;

                case Icon.Incorrect:
                    ansImageObj.SetActive(true);
                    ansImageObj.GetComponent<Image>().sprite = incorrectSprite;
                    break;
            }
        }

        public void SetPlate(Plate plateType)
        {
            currentPlate = plateType;
        }

        public void SetIconView(bool enabled)
        {
        }

        public void PlayIconAnim()
        {
        }

        /// <summary>
        /// Reads the first word Text only, or returns zero for an empty list; SetWordTextRectSize
        /// gives all of them the same size.
        /// </summary>
        public Vector2 GetTextAreaSize()
        {
            if (wordList.Count == 0)
            {
                return Vector2.zero;
            }
            return (wordList[0].transform as RectTransform).sizeDelta;
        }

        /// <summary>
        ///  ImageIDをセットする
        /// </summary>
        public void SetPictogram(string imageID)
        {
            string tmpLabel = "";
            // "plain" skips the lookup; an unknown ID is only logged and is still stored.
            if (imageID != "plain")
            {
                if (!imageIDToLabel.TryGetValue(imageID, out tmpLabel))
                {
                    Debug.Log("存在しないImageIDです");
                }
            }

            currentImageID = imageID;
        }

        public IEnumerator CoMove(Vector3 toPos, float moveTime)
        {
            // Works in world space on the parent, so everything under that parent moves with this
            // slot.
            Vector3 start = transform.parent.position;
            Vector3 end = toPos;

            float time = 0;

            while (true)
            {
                time += Time.deltaTime;
                // Clamping lets time equal moveTime exactly so the check below ends the loop;
                // moveTime 0.3 at 60 fps takes about 18 frames.
                time = Mathf.Min(time, moveTime);

                transform.parent.position = ToolSystem.Math.Tween.Evaluate(ToolSystem.Math.Tween.EasingFunc.EaseInOutSine, start, end, time / moveTime );
                if (time == moveTime)
                {
                    yield break;
                }

                yield return null;
            }
        }

        public IEnumerator PlayPlateInAnim(UnityAction endAct)
        {
            yield return new WaitForSeconds(0.5f);
        }

        public IEnumerator PlayPlateEnterAnim()
        {
            yield return new WaitForSeconds(0.5f);
        }

        void Start()
        {
            
            // With selectWordID 0 the block supplies its own word and no explanation; otherwise
            // correctID counts from 1, so correctID 1 reads list[0].
            if (answerBlock.selectWordID == 0)
            {
                SetPictogram("plain");
                SetWordText(answerBlock.word);
                SetClusterText("");
            }
            else
            {
                var list = SentenceDataManager.Instance().GetSelectWordInfoList(answerBlock.selectWordID);
                SetPictogram(list[answerBlock.correctID - 1].imageId);
                SetWordText(list[answerBlock.correctID - 1].word);
                SetClusterText(list[answerBlock.correctID - 1].cluster);
            }


            StartCoroutine(CoStart());
        }

        IEnumerator CoStart()
        {
            // Waiting one frame means the size is read after the first frame's UI layout rather
            // than during Start; the hit area's y is reset to 0 while x is kept.
            yield return null;
            hitObj.sizeDelta = (transform as RectTransform).sizeDelta;
            hitObj.anchoredPosition = new Vector2(hitObj.anchoredPosition.x, 0);
        }


        /// <summary>
        /// Each state sets baseObj, blancObj, bgImage and the arrow and gray objects together, but
        /// GrayOut leaves grayObj unchanged and Disable only hides baseObj, so the other children
        /// keep whatever they showed before.
        /// </summary>
        public void ChangePlate(PlateState state, bool isAns = false)
        {
            switch (state)
            {
                case PlateState.Default:
                    baseObj.SetActive(true);
                    blancObj.SetActive(false);

                    bgImage.sprite = normalSprite;
                    arrowObj.SetActive(true);
                    grayObj.SetActive(false);
                break;

                case PlateState.GrayOut:
                    baseObj.SetActive(true);
                    blancObj.SetActive(false);

                    // グレーのスプライトに変更
                    bgImage.sprite = graySprite;
                    arrowObj.SetActive(false);

                break;

                case PlateState.Blank:
                    baseObj.SetActive(true);
                    blancObj.SetActive(true);

                    bgImage.sprite = normalSprite;
                    arrowObj.SetActive(true);
                    grayObj.SetActive(false);

                break;

                case PlateState.Lock:
                    baseObj.SetActive(true);
                    if (isAns)
                    {
                        // arrowObj is read before it is turned off below, so an answer plate keeps
                        // the normal sprite if its arrow was showing until now and gets the fixed
                        // sprite otherwise.
                        bgImage.sprite = arrowObj.activeSelf ? normalSprite : fixationSprite;
                    }
                    else
                    {
                        bgImage.sprite = fixationSprite;
                    }
                    blancObj.SetActive(false);
                    arrowObj.SetActive(false);
                    grayObj.SetActive(false);
                break;

                case PlateState.Disable:
                    baseObj.SetActive(false);
                break;
            }
        }
    }
}
