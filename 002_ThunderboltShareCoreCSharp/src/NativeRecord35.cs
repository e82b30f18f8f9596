using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord35
{
	/// <summary>
	/// Size = 35 fixes the struct at 35 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
