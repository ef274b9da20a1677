/*
 * Provides the base class for the overlays that cover a scene change, plus a colour fade built on
 * it. Each overlay is a canvas prefab instantiated under SceneController by baseCreate and drawn
 * above other UI by init. SceneController calls FirstAnimation, waits while IsRunning, loads the
 * scene, then calls AfterAnimation and waits again. SceneTransitionColorFade fills the screen with
 * a tinted image and raises its alpha from 0 to 1 over the duration. After the load it lowers the
 * alpha back and destroys the canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Project
{
    namespace Common
    {
        public abstract class SceneTransition : MonoBehaviour
        {
            /// <summary>
            /// Must already be true when FirstAnimation or AfterAnimation returns with an animation
            /// playing, because SceneController polls it on the following frames. Clearing it
            /// releases the controller.
            /// </summary>
            [HideInInspector]
            public bool IsRunning;

            /// <summary>
            /// 表示前遷移アニメーション
            /// </summary>
            public abstract void FirstAnimation();

            /// <summary>
            /// 表示後遷移アニメーション
            /// </summary>
            public abstract void AfterAnimation();


            public static GameObject baseCreate()
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/000_Common/UI/uGuiCanvas")) as GameObject;
                // Parenting under the controller keeps the overlay alive across the load when the
                // controller object is the DontDestroyOnLoad one that Instance creates.
                go.transform.SetParent(SceneController.Instance.transform, false);
                return go;
            }

            protected GameObject getCanvas()
            {
                return this.gameObject;
            }

            protected void init()
            {
                // Sorts the overlay above canvases with a lower sorting order.
                this.gameObject.GetComponent<Canvas>().sortingOrder = 20000;
            }

            public void Destroy()
            {
                foreach (Transform childTransform in this.gameObject.transform)
                {
                    // Children are destroyed explicitly as well as the root. Unity carries out
                    // both at the end of the frame.
                    Destroy(childTransform.gameObject);
                }

                Destroy(this.gameObject);
            }
        }

        // --------------
        // フェード遷移
        // --------------
        public class SceneTransitionColorFade : SceneTransition
        {
            // 遷移時間
            float duration;

            // フェードカラー
            Color color;

            // フェードパネル
            Image mChildImage = null;

            public static SceneTransitionColorFade Create(float duration, Color color)
            {
                GameObject go = baseCreate();
                go.name = "ColorFade";
                SceneTransitionColorFade transition = go.AddComponent<SceneTransitionColorFade>();
                transition.duration = duration;
                transition.color = color;
                transition.init();
                return transition;
            }

            //-----------------------------
            // 表示前遷移アニメーション
            //-----------------------------
            public override void FirstAnimation()
            {
                IsRunning = true;

                // 子オブジェクトの作成
                GameObject baseCanvas = new GameObject("ColoFadeImage");
                baseCanvas.transform.SetParent(getCanvas().transform, false);

                // オブジェクトがもつUgui系
                mChildImage = baseCanvas.AddComponent<Image>();

                RectTransform rect = baseCanvas.GetComponent<RectTransform>();
                rect.localScale = new Vector3(1, 1, 1);
                rect.pivot = new Vector2(0.5f, 0.5f);
                // Anchors at 0 and 1 with a zero sizeDelta make the image fill the whole overlay
                // canvas.
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.anchoredPosition = Vector2.zero;
                rect.sizeDelta = Vector2.zero;
                rect.localPosition = new Vector3(0, 0, 0);

                // Starts transparent; the coroutine raises the alpha.
                color.a = 0.0f;
                mChildImage.sprite = Resources.Load<Sprite>("Texture/000_Common/img_color");
                mChildImage.color = color;



                StartCoroutine(FirstAnimationCoroutine());
            }

            //----------------------------
            // 表示前遷移アニメーション
            //----------------------------
            private System.Collections.IEnumerator FirstAnimationCoroutine()
            {
                // フェードアウト
                float elapsedTime = 0.0f;
                // Example with duration 0.2 and 0.05 s frames: alpha reads 0, 0.25, 0.5, 0.75 and
                // 1 on five frames, then the loop ends. A duration of 0 or less jumps to 1 on the
                // first frame.
                while (color.a < 1.0f)
                {
                    yield return null;

                    color.a = duration > 0.0f ? Mathf.Lerp(0.0f, 1.0f, elapsedTime / duration) : 1.0f;
                    mChildImage.color = color;
                    elapsedTime += Time.deltaTime;
                }

                // 処理終了
                color.a = 1.0f;
                mChildImage.color = color;
                // The screen is fully covered, so SceneController may now load the next scene.
                IsRunning = false;
            }

            //-----------------------------
            // 表示後遷移アニメーション
            //------------------------------
            public override void AfterAnimation()
            {
                // StartCoroutine runs the coroutine up to its first yield before returning, so
                // IsRunning is already true when SceneController checks it.
                StartCoroutine(AfterAnimationCoroutine());
            }


            private System.Collections.IEnumerator AfterAnimationCoroutine()
            {
                IsRunning = true;

                // フェードイン
                float elapsedTime = 0.0f;
                while (color.a > 0.0f)
                {
                    yield return null;

                    // Same timing as the fade out, run from 1 down to 0.
                    color.a = duration > 0.0f ? Mathf.Lerp(1.0f, 0.0f, elapsedTime / duration) : 0.0f;
                    mChildImage.color = color;
                    elapsedTime += Time.deltaTime;
                }

                // 処理終了
                yield return null;
                IsRunning = false;

                Destroy();
            }
        }
    }
}
