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
    internal struct NativeCopyA
    {
        public static unsafe void AssignFromA(NativeCopyA* target, NativeCopyA* source)
        {
            Module1.azh(target, source);
        }
    }
}
