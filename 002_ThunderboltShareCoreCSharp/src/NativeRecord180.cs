using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 180)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord180
{
	/// <summary>
	/// Size = 180 fixes the struct at 180 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
