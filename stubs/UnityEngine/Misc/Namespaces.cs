// Stand-in for UnityEngine namespaces that src names in a using line and takes nothing from (one internal marker each).
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
namespace UnityEngine.Scripting { internal static class NamespaceMarker { } }
namespace UnityEngine.Serialization { internal static class NamespaceMarker { } }
