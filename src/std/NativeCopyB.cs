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
    internal struct NativeCopyB
    {
        public static unsafe void AssignFromB(NativeCopyB* target, NativeCopyB* source)
        {
            *target = *source;
        }
    }
}
