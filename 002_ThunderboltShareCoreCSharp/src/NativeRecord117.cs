using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 117)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord117
{
	/// <summary>
	/// Size = 117 fixes the struct at 117 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
