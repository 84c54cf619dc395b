using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    /// <summary>
    /// Forwards both pointers unchanged to native code; each must stay valid throughout.
    /// </summary>
    [DebugInfoInPDB]
    [MiscellaneousBits(64)]
    [NativeCppClass]
    internal struct NativeCopyC
    {
        public static unsafe void AssignFromC(NativeCopyC* target, NativeCopyC* source)
        {
            Module1.bmq(target, source);
        }
    }
}
