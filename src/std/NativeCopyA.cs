using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    /// <summary>
    /// Copies *source into *target; both pointers must stay valid throughout.
    /// </summary>
    [DebugInfoInPDB]
    [MiscellaneousBits(64)]
    [NativeCppClass]
    internal struct NativeCopyA
    {
        public static unsafe void AssignFromA(NativeCopyA* target, NativeCopyA* source)
        {
            *target = *source;
        }
    }
}
