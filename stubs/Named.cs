// Stand-ins for namespaces the scripts only name in a using: UnityEngine.Serialization and
// Unity.Profiling, one type each.
namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace Unity.Profiling
{
    public struct ProfilerMarker { public ProfilerMarker(string name) { } }
}
