/*
 * Plays the transition overlay's wait, entry, stay and exit animations across every view in
 * m_fadeList. Each public method records the new status and starts a coroutine. The coroutine
 * waits for running animations to end and then plays that status's clips, unless a newer status
 * has been set meanwhile; exit plays at once. FadeManager polls isPlaying to tell when entry and
 * exit have finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ToolSystem.Gfx;

namespace Project.Common
{
    public class LoadingTransController : PrefabObjectBase
    {
        public enum Status
        {
            wait,
            entry,
            stay,
            exit
        }

        [SerializeField]
        private List<UguiInfoComponent> m_fadeList;

        private Status m_status;

        void Start()
        {
            Wait();
        }

        public void Wait()
        {
            m_status = Status.wait;
            StatusChange(Status.wait);
        }

        public void Entry()
        {
            m_status = Status.entry;
            StatusChange(Status.entry);
        }

        public void Stay()
        {
            m_status = Status.stay;
            StatusChange(Status.stay);
        }

        public void Exit()
        {
            m_status = Status.exit;
            StatusChange(Status.exit);
        }

        private void StatusChange(Status status)
        {
            StartCoroutine(AnimStart(status));
        }

        private IEnumerator AnimStart(Status status)
        {
            // Exit skips the wait, so it interrupts the looping stay animation immediately.
            if (m_status != Status.exit)
            {
                while (isPlaying())
                {
                    yield return null;
                }

                // A superseded request drops out: if Stay is called while Entry's coroutine waits,
                // Entry's coroutine sees stay here and stops, so only stay's clips play.
                if (m_status != status)
                {
                    yield break;
                }
            }

            foreach (UguiInfoComponent com in m_fadeList)
            {
                switch (status)
                {
                    case Status.wait:
                        com.View.StartAnimGoStop("go_in", "go_in");
                        break;
                    case Status.entry:
                        com.View.StartAnimGoStop("go_in", "st_in");
                        break;
                    case Status.stay:
                        com.View.StartAnimLoop("logo", "loen");
                        break;
                    case Status.exit:
                        com.View.StartAnimGoStop("go_out", "st_out");
                        break;
                }
            }
        }

        public bool isPlaying()
        {
            bool isPlay = false;
            // True if any view plays; an empty list gives false, which FadeManager reads as
            // finished.
            foreach (UguiInfoComponent com in m_fadeList)
            {
                if (com.View.IsPlaying() == true)
                {
                    isPlay = true;
                    break;
                }
            }

            return isPlay;
        }
    }
}
