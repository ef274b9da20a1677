/*
 * Plays the overlay for the start of a Solvitra talk, using the first Animator in the
 * root_loading_trans_SolvitraTalkStart prefab. FirstAnimation waits for one full pass of layer 0.
 * When PlayData.isPageTop is Category.Non, AfterAnimation waits for the current pass to end and
 * destroys the canvas. With any other isPageTop value it reports finished and leaves the overlay
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Project
{
    namespace Common
    {
        /// <summary>
        /// 異人格ポップ開始
        /// </summary>
        public class SceneTransitionSolvitraTalkStart : SceneTransition
        {
            /// <summary>
            /// タッチ後のフェードアニメーター
            /// </summary>
            private Animator _animator = null;

            /// <summary>
            /// Wait target for normalizedTime, set by each coroutine before its loop.
            /// </summary>
            private float _num = 0.0f;

            private GameObject m_childObj;

            public static SceneTransitionSolvitraTalkStart Create()
            {
                GameObject go = baseCreate();
                // Instance finds the canvas by this name, so the two must stay the same.
                go.name = "SolvitraTalkStart";
                var transition = go.AddComponent<SceneTransitionSolvitraTalkStart>();
                transition.init();

                return transition;

            }

            /// <summary>
            /// Reuses an existing canvas named SolvitraTalkStart rather than creating a duplicate.
            /// </summary>
            public static SceneTransitionSolvitraTalkStart Instance()
            {
                var child = SceneController.Instance.transform.Find("SolvitraTalkStart");

                if(child == null)
                {
                    return Create();
                }
                else
                {
                    return child.gameObject.GetComponent<SceneTransitionSolvitraTalkStart>();
                }
            }

            public override void FirstAnimation()
            {
                IsRunning = true;

                //子オブジェクトの作成
                m_childObj = (GameObject)Instantiate(Resources.Load("Prefabs/000_Common/UI/root_loading_trans_SolvitraTalkStart"));
                _animator = m_childObj.GetComponentInChildren<Animator>();

                // worldPositionStays false keeps the prefab's local layout inside the canvas.
                m_childObj.transform.SetParent(getCanvas().transform, false);
                StartCoroutine(FirstAnimationCoroutine());

            }

            private IEnumerator FirstAnimationCoroutine()
            {
                _num = 1.0f;
                // A pass counts as done at normalizedTime 1.0, so a value of 0.6 keeps waiting
                // another frame.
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
                    IsRunning = false;
                }

            }

            private IEnumerator AfterAnimationCoroutine()
            {
                IsRunning = true;

                // Ceil of 1.2 is 2, so the wait lasts to the end of the second pass. At a whole
                // number it ends immediately.
                _num = Mathf.Ceil(_animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < _num)
                {
                    yield return null;
                }

                // 処理終了
                IsRunning = false;

                // Called only after the current pass has ended.
                Destroy();
            }
        }
    }
}
