/*
 * Plays rating animations on the child layouts of this object's absolute layout. Start caches the
 * layout from the UguiInfoComponent and shows the opening state. Each public rating method then
 * sends a matching pair of animation names to those children. Start therefore has to run before
 * any rating method is called.
 */
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Quest
{
    public class EvalControl : MonoBehaviour
    {
        public enum Eval
        {
            Start,
            Bad,
            NotBad,
            Good,
            Excellent,
            Woderful
        }

        /// <summary>
        /// The root layout is taken from the UguiInfoComponent's view in Start. ExecuteEvalAnim
        /// walks through its direct children.
        /// </summary>
        private AbsoluteLayout mLayout;

        private void Start()
        {
            mLayout = GetComponent<UguiInfoComponent>().View as AbsoluteLayout;
            ExecuteEvalAnim(Eval.Start);
        }

        public void Bad()
        {
            ExecuteEvalAnim(Eval.Bad);
        }

        public void NotBad()
        {
            ExecuteEvalAnim(Eval.NotBad);
        }

        public void Good()
        {
            ExecuteEvalAnim(Eval.Good);
        }

        public void Excellent()
        {
            ExecuteEvalAnim(Eval.Excellent);
        }

        public void Wonderful()
        {
            ExecuteEvalAnim(Eval.Woderful);
        }

        /// <summary>
        /// Each rating maps to a numbered pair, running from Woderful as 01 down to Bad as 05. For
        /// example, Good passes go_in_k03 and st_in_k03. Eval.Start passes only st_in_k01, which is
        /// the same stop name that Woderful uses.
        /// </summary>
        private void ExecuteEvalAnim(Eval eval)
        {
            for (var i = 0; i < mLayout.viewCount; i++)
            {
                var viewBase = mLayout[i];
                // Children that are not themselves AbsoluteLayout get no animation call.
                if (!(viewBase is AbsoluteLayout))
                {
                    continue;
                }

                switch (eval)
                {
                    case Eval.Start:
                        viewBase.StartAnimGoStop("st_in_k01");
                        break;
                    case Eval.Woderful:
                        viewBase.StartAnimGoStop("go_in_k01", "st_in_k01");
                        break;
                    case Eval.Excellent:
                        viewBase.StartAnimGoStop("go_in_k02", "st_in_k02");
                        break;
                    case Eval.Good:
                        viewBase.StartAnimGoStop("go_in_k03", "st_in_k03");
                        break;
                    case Eval.NotBad:
                        viewBase.StartAnimGoStop("go_in_k04", "st_in_k04");
                        break;
                    case Eval.Bad:
                        viewBase.StartAnimGoStop("go_in_k05", "st_in_k05");
                        break;
                }
            }
        }
    }
}
