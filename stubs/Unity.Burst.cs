// Stand-in for Unity's Burst compiler package (Unity.Burst): the attribute only marks code, and
// this stand-in runs it as plain C#.
using System;

namespace Unity.Burst
{
    public class BurstCompileAttribute : Attribute { }
}

namespace Unity.Burst.Intrinsics
{
    internal static class Namespace { }
}
