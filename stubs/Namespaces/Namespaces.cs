// Stand-in for namespaces that src names in a using line and takes nothing from (a namespace is only seen by another assembly through a type, hence one internal marker each).
namespace TMPro { internal static class NamespaceMarker { } }
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace DG.DemiLib { internal static class NamespaceMarker { } }
namespace Zenject { internal static class NamespaceMarker { } }
namespace UniRx.Async { internal static class NamespaceMarker { } }
namespace DarkTonic.MasterAudio { internal static class NamespaceMarker { } }
namespace UnityEngine.Advertisements { internal static class NamespaceMarker { } }
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Ocsp { internal static class NamespaceMarker { } }
namespace BestHTTP.FormUpload { internal static class NamespaceMarker { } }
namespace BestHTTP.WebSocket { internal static class NamespaceMarker { } }
namespace OpenCVForUnityExample { internal static class NamespaceMarker { } }
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace EasingCore { internal static class NamespaceMarker { } }
