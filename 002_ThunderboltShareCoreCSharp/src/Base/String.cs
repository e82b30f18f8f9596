/*
 * Declares a 24-byte sequential value type for a native string, whose destruction is passed by
 * pointer to NativeModule.DestroyString.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Base
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal unsafe struct String
    {
        private long m_Storage;

        public static void DestroyNative(String* self)
        {
            NativeModule.DestroyString(self);
        }
    }
}
