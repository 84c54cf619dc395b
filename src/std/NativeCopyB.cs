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
    internal struct NativeCopyB
    {
        public static unsafe void AssignFromB(NativeCopyB* target, NativeCopyB* source)
        {
            Module1.bmd(target, source);
        }
    }
}
