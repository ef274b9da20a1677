/*
 * Plays the overlay for the end of a Solvitra talk, using the first Animator found in the
 * root_loading_trans_SolvitraTalkEnd prefab. FirstAnimation attaches the prefab to the overlay
 * canvas and holds SceneController until layer 0 completes one pass. When PlayData.isPageTop is
 * Category.Non, AfterAnimation waits until the current pass ends and then removes the canvas.
 * Otherwise it only clears IsRunning.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// 異人格ポップ終了
        /// </summary>
        public class SceneTransitionSolvitraTalkEnd : SceneTransition
        {
            /// <summary>
            /// タッチ後のフェードアニメーター
            /// </summary>
            private Animator _animator = null;

            /// <summary>
            /// Target normalizedTime for the running wait: 1 before the load, and the next whole
            /// number after it.
            /// </summary>
            private float _num = 0.0f;

            private GameObject m_childObj;


            public static SceneTransitionSolvitraTalkEnd Create()
            {
                GameObject go = baseCreate();
                go.name = "SolvitraTalkEnd";
                var transition = go.AddComponent<SceneTransitionSolvitraTalkEnd>();
                transition.init();

                return transition;

            }

            /// <summary>
            /// Reuses an existing canvas named SolvitraTalkEnd rather than creating a duplicate.
            /// </summary>
            public static SceneTransitionSolvitraTalkEnd Instance()
            {
                var child = SceneController.Instance.transform.Find("SolvitraTalkEnd");

                if (child == null)
                {
                    return Create();
                }
                else
                {
                    return child.gameObject.GetComponent<SceneTransitionSolvitraTalkEnd>();
                }
            }

            public override void FirstAnimation()
            {
                IsRunning = true;

                //子オブジェクトの作成
                m_childObj = (GameObject)Instantiate(Resources.Load("Prefabs/000_Common/UI/root_loading_trans_SolvitraTalkEnd"));
                // Looked up before reparenting. Layer 0 of this Animator is the only thing the
                // coroutines watch.
                _animator = m_childObj.GetComponentInChildren<Animator>();

                m_childObj.transform.SetParent(getCanvas().transform, false);
                StartCoroutine(FirstAnimationCoroutine());

            }

            private IEnumerator FirstAnimationCoroutine()
            {
                _num = 1.0f;
                // Example: a normalizedTime of 0.4 keeps waiting, while 1.0 or more ends the wait
                // and frees the controller.
                while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _num)
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;
            }


            /// <summary>
            /// 後片付け
            /// </summary>
            public override void AfterAnimation()
            {
                if (PlayData.Instance.isPageTop == PlayData.Category.Non)
                {
                    StartCoroutine(AfterAnimationCoroutine());
                }
                else
                {
                    // The canvas is kept on this path.
                    IsRunning = false;
                }
            }

            private IEnumerator AfterAnimationCoroutine()
            {
                IsRunning = true;

                // Example: at 3.7 the target is 4, so the loop in progress finishes before the
                // canvas goes.
                _num = Mathf.Ceil(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _num)
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;

                // Removes the prefab instance and the canvas together.
                Destroy();
            }
        }
    }
}
