using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 120)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord120
{
	/// <summary>
	/// Size = 120 fixes the struct at 120 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
