using UnityEngine;

namespace ToolSystem
{
    /// <summary>The framework's player: one object kept across scenes that runs the layout animations each frame.</summary>
    public class SystemManager : MonoBehaviour
    {
        static SystemManager s_instance;

        public static void Create()
        {
            if (s_instance != null) return;
            var go = new GameObject("SystemManager");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<SystemManager>();
        }

        void Update()
        {
            Gfx.FrameAnimation.UpdateAll(Time.deltaTime);
        }
    }
}
