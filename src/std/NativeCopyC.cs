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
    internal struct NativeCopyC
    {
        public static unsafe void AssignFromC(NativeCopyC* target, NativeCopyC* source)
        {
            *target = *source;
        }
    }
}
