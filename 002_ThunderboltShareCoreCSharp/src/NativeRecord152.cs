using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord152
{
	/// <summary>
	/// Size = 152 fixes the struct at 152 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
