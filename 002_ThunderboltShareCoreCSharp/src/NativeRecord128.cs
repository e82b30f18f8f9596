using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 128)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord128
{
	/// <summary>
	/// Size = 128 fixes the struct at 128 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
