using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL;

/// <summary>
/// An opaque 8-byte native handle. Release passes it to the native module to be freed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CHandle
{
	private long _data;

	[SpecialName]
	public static unsafe void Release(CHandle* handle)
	{
		NativeModule.ReleaseHandle(handle);
	}
}
