/*
 * Shows a loading overlay built from a layout prefab driven by LoadingTransController.
 * FirstAnimation puts the layout on the overlay canvas and adds a clear full-screen image that
 * catches touches. It plays Entry and, once that stops, switches to Stay and reports finished.
 * AfterAnimation plays Exit and destroys the canvas only when PlayData.isPageTop is Category.Non.
 * Otherwise it reports finished at once and leaves the overlay in place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// 白UIロード
        /// </summary>
        public class SceneTransitionLoading : SceneTransition
        {
            /// <summary>
            /// Instantiated layout that holds the LoadingTransController used by both animations.
            /// </summary>
            private GameObject m_childObj;

            public static SceneTransitionLoading Create()
            {
                var go = baseCreate();
                go.name = "LoadingObj";
                var transition = go.AddComponent<SceneTransitionLoading>();
                transition.init();

                return transition;

            }

            /// <summary>
            /// Finds the canvas by the name Create gives it, so an overlay already shown can be
            /// reached again instead of being built twice.
            /// </summary>
            public static SceneTransitionLoading Instance()
            {
                var child = SceneController.Instance.transform.Find("LoadingObj");

                if (child == null)
                {
                    return Create();
                }
                else
                {
                    return child.gameObject.GetComponent<SceneTransitionLoading>();
                }
            }


            public override void FirstAnimation()
            {
                IsRunning = true;

                //子オブジェクトの作成
                m_childObj = (GameObject)Instantiate(Resources.Load("Prefabs/000_Common/UI/root_loading_trans_layout_root"));

                //キャンバスに置く
                m_childObj.transform.SetParent(getCanvas().transform, false);

                // タッチの無効
                RectTransform rect = InterfaceUI.CreateUI(m_childObj.GetComponent<RectTransform>(), "tap");
                InterfaceRectTransform.SetType(rect, InterfaceRectTransformType.Free, new Vector2(0, 0), new Vector2(0, 0));

                // Clear but a raycast target, so taps cannot reach the UI underneath while the
                // overlay exists.
                Image img = rect.gameObject.AddComponent<Image>();
                img.color = Color.clear;
                img.raycastTarget = true;



                StartCoroutine(FirstAnimationCoroutine());
            }

            IEnumerator FirstAnimationCoroutine()
            {
                LoadingTransController ctrl = m_childObj.GetComponent<LoadingTransController>();
                ctrl.Entry();
                while (ctrl.isPlaying())
                {
                    yield return null;
                }

                // Stay starts after Entry finishes, before the load begins.
                ctrl.Stay();

                // 処理終了
                IsRunning = false;
            }

            /// <summary>
            /// Transition after scene creation
            /// </summary>
            public override void AfterAnimation()
            {
                if (PlayData.Instance.isPageTop == PlayData.Category.Non)
                {
                    StartCoroutine(AfterAnimationCoroutine());
                }
                else
                {
                    // On this path the canvas is not destroyed and stays under SceneController.
                    IsRunning = false;
                }

            }

            IEnumerator AfterAnimationCoroutine()
            {
                IsRunning = true;

                LoadingTransController ctrl = m_childObj.GetComponent<LoadingTransController>();
                ctrl.Exit();
                while (ctrl.isPlaying())
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;

                // Runs after the Exit animation stops playing.
                Destroy();

            }

        }
    }
}
