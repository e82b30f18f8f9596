using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord32
{
	/// <summary>
	/// Size = 32 fixes the struct at 32 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
