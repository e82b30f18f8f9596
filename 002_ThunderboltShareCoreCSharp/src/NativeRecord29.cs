using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 29)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord29
{
	/// <summary>
	/// Size = 29 fixes the struct at 29 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
