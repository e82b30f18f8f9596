using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 179)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord179
{
	/// <summary>
	/// Size = 179 fixes the struct at 179 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
