// Stand-in for Unity.Burst's attributes: jobs marked for the Burst compiler run as plain C# here.
using System;

namespace Unity.Burst
{
    public sealed class BurstCompileAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class BurstDiscardAttribute : Attribute { }
}
