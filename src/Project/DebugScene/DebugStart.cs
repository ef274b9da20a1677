/*
 * When this scene's component starts, it sets the shared quest-debug flag to false. Any value set
 * earlier in the session is cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Project.Common;
using BestHTTP;

namespace Project.DebugScene
{

    public class DebugStart : MonoBehaviour
    {
        public Canvas               isCanvas;
        //--------------------------------------------------
        void Start()
        {
            Project.Common.PlayData.Instance.isQuestDebug = false;
        }
        //--------------------------------------------------
    }
}
