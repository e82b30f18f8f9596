using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord33
{
	/// <summary>
	/// Size = 33 fixes the struct at 33 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
