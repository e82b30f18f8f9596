using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 133)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord133
{
	/// <summary>
	/// Size = 133 fixes the struct at 133 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
