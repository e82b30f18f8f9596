using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 121)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord121
{
	/// <summary>
	/// Size = 121 fixes the struct at 121 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
