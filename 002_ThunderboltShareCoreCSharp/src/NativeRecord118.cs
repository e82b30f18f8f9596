using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 118)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord118
{
	/// <summary>
	/// Size = 118 fixes the struct at 118 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
