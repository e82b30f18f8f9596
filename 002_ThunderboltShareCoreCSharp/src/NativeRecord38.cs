using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord38
{
	/// <summary>
	/// Size = 38 fixes the struct at 38 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
