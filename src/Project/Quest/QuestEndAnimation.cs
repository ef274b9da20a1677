/*
 * Plays a one-shot end-of-quest animation on this prefab's layout root as soon as it starts. All
 * animations enter, and after they finish there is a one-second hold before they exit. IsPlaying
 * lets callers poll until the exit animations finish.
 */
using System.Collections;
using Project.Common;
using ToolSystem.Gfx;
using UnityEngine;

namespace Project.Quest
{
    public class QuestEndAnimation : PrefabObjectBase
    {
        /// <summary>
        /// This starts true, so IsPlaying reports busy even before the coroutine's first step runs.
        /// </summary>
        bool isPlaying = true;

        void Start()
        {
            StartCoroutine(PlayGoodWork());
        }

        IEnumerator PlayGoodWork()
        {
            isPlaying = true;
            AbsoluteLayout abs = this.GetComponent<LayoutUGUIRuntime>().Layout.Root;

            abs.StartAllAnimGoStop("go_in", "st_stop");
            // The loop waits frame by frame until every entry animation has stopped. Only then
            // does the one-second hold begin.
            while (abs.IsPlayingAll())
            {
                yield return null;
            }
            yield return new WaitForSeconds(1);
            abs.StartAllAnimGoStop("go_out", "st_out");
            while (abs.IsPlayingAll())
            {
                yield return null;
            }
            isPlaying = false;
        }

        public bool IsPlaying()
        {
            return isPlaying;
        }
    }
}
