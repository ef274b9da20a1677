/*
 * Shows a loading overlay played by an Animator inside the solvitra_loading_fade prefab.
 * FirstAnimation places the prefab on the overlay canvas and reports finished once the current
 * state of layer 0 has played through once. After the load, and only when PlayData.isPageTop is
 * Category.Non, it waits for the running loop to end and destroys the canvas. Otherwise it reports
 * finished and stays in place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// 異人格ロード
        /// </summary>
        public class SceneTransitionSolvitraLoading : SceneTransition
        {
            /// <summary>
            /// タッチ後のフェードアニメーター
            /// </summary>
            private Animator _animator = null;

            /// <summary>
            /// The normalizedTime the coroutines wait for.
            /// </summary>
            private float _num = 0.0f;

            private GameObject m_childObj;

            public static SceneTransitionSolvitraLoading Create()
            {
                var go = baseCreate();
                go.name = "SolvitraLoadingObj";
                var transition = go.AddComponent<SceneTransitionSolvitraLoading>();
                transition.init();

                return transition;

            }

            /// <summary>
            /// Looks up the canvas by the name Create assigns.
            /// </summary>
            public static SceneTransitionSolvitraLoading Instance()
            {
                var child = SceneController.Instance.transform.Find("SolvitraLoadingObj");

                if (child == null)
                {
                    return Create();
                }
                else
                {
                    return child.gameObject.GetComponent<SceneTransitionSolvitraLoading>();
                }
            }


            public override void FirstAnimation()
            {
                IsRunning = true;

                // The prefab is instantiated outside the canvas and then moved under it with its
                // local layout kept.
                m_childObj = (GameObject)Instantiate(Resources.Load("Prefabs/UI/solvitra_loading_fade"));

                //オブジェクト
                _animator = m_childObj.GetComponentInChildren<Animator>();

                //キャンバスに置く
                m_childObj.transform.SetParent(getCanvas().transform, false);
                StartCoroutine(FirstAnimationCoroutine());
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
                    // No exit wait and no Destroy on this path, so the canvas remains.
                    IsRunning = false;
                }

            }

            IEnumerator FirstAnimationCoroutine()
            {
                _num = 1.0f;
                // normalizedTime counts completed loops, so reaching 1.0 means one full pass.
                while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _num)
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;
            }

            IEnumerator AfterAnimationCoroutine()
            {
                IsRunning = true;

                // Rounds up to the end of the current loop: at 2.3 it waits for 3.0, and at
                // exactly 2.0 the wait ends at once.
                _num = Mathf.Ceil(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _num)
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;

                Destroy();

            }

        }
    }
}
