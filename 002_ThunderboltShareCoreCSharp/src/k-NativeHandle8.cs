using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ATL;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandle8
{
	private long _data;

	[SpecialName]
	public static unsafe void Release(NativeHandle8* handle)
	{
		Module1.gdf(handle);
	}
}
