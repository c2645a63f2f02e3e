// Stand-in for the Unity engine (UnityEngine): namespaces that HPR.cs names with `using` and
// uses nothing from. Each holds one empty internal marker so that the namespace exists.
namespace UnityEngine.AI { internal static class NamespaceMarker { } }
namespace UnityEngine.Audio { internal static class NamespaceMarker { } }
namespace UnityEngine.Events { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
