/*
 * Lazily resolves the Transform that screen UI is placed under and caches it in m_main. A value
 * assigned in the Inspector skips the search entirely.
 */
using UnityEngine;

namespace Project.Common
{
    /// <summary>
    /// シーンの UI の親（uGuiCanvas/Main）を返す。無ければキャンバスごと作る
    /// </summary>
    public class InitializeUI : MonoBehaviour
    {
        const string CANVAS_NAME = "uGuiCanvas";
        const string MAIN_NAME = "Main";

        [SerializeField]
        Transform m_main = null;

        public Transform GetMain()
        {
            if (m_main == null)
            {
                // GameObject.Find returns only active objects, so an inactive Main is not found
                // and a new one is created. An existing canvas is reused, and a canvas is created
                // only when none is found.
                GameObject main = GameObject.Find(CANVAS_NAME + "/" + MAIN_NAME);
                if (main == null)
                {
                    GameObject canvas = GameObject.Find(CANVAS_NAME);
                    if (canvas == null)
                    {
                        canvas = new GameObject(CANVAS_NAME);
                        canvas.AddComponent<Canvas>();
                    }
                    main = new GameObject(MAIN_NAME);
                    main.transform.SetParent(canvas.transform, false);
                }
                m_main = main.transform;
            }
            return m_main;
        }
    }
}
