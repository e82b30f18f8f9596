using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 160)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord160
{
	/// <summary>
	/// Size = 160 fixes the struct at 160 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
