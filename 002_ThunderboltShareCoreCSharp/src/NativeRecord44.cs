using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord44
{
	/// <summary>
	/// Size = 44 fixes the struct at 44 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
