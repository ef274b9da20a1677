/*
 * Transition with no visuals, used by SceneController when none is given. FirstAnimation reports
 * finished at once; AfterAnimation only destroys its canvas.
 */
using UnityEngine;

namespace Project
{
    namespace Common
    {
        public class SceneTransitionNull : SceneTransition
        {
            public static SceneTransitionNull Create()
            {
                GameObject go = baseCreate();
                go.name = "Null";

                return go.AddComponent<SceneTransitionNull>();
            }


            public override void FirstAnimation()
            {
                IsRunning = false;
            }

            public override void AfterAnimation()
            {
                Destroy();
            }
        }
    }
}
