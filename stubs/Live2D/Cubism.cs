// Stand-in for the Live2D Cubism SDK for Unity (a renderer): models and controllers are plain components whose parameters are stored and read back.
using UnityEngine;

namespace Live2D.Cubism.Core
{
    /// <summary>Marks the root of a Live2D model.</summary>
    public class CubismModel : MonoBehaviour { }
}

namespace Live2D.Cubism.Framework
{
    public class CubismEyeBlinkController : MonoBehaviour
    {
        /// <summary>0 closed to 1 open.</summary>
        public float EyeOpening = 1f;
    }
}

namespace Live2D.Cubism.Framework.MouthMovement
{
    public class CubismMouthController : MonoBehaviour
    {
        /// <summary>0 closed to 1 open.</summary>
        public float MouthOpening;
    }

    /// <summary>Lip-sync from an audio source; nothing is drawn, so it only names its source.</summary>
    public class CubismAudioMouthInput : MonoBehaviour
    {
        public AudioSource AudioInput;
    }
}

// Namespaces the game's files name and use nothing from (another assembly only sees a namespace through a type).
namespace Live2D.Cubism.Framework.Expression { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.Json { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.Motion { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.MotionFade { internal static class NamespaceMarker { } }
namespace Live2D.Cubism.Framework.Physics { internal static class NamespaceMarker { } }
