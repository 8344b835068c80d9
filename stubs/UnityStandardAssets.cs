// Stand-in for Unity's Standard Assets 2D namespace (UnityStandardAssets._2D): Follower imports it
// and uses nothing. C# needs a type for the namespace to exist; this one is never used.
namespace UnityStandardAssets._2D
{
    internal static class Namespace { }
}
