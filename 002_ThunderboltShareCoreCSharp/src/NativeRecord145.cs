using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 145)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord145
{
	/// <summary>
	/// Size = 145 fixes the struct at 145 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
