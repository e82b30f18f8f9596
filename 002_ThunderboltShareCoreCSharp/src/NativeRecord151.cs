using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 151)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord151
{
	/// <summary>
	/// Size = 151 fixes the struct at 151 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
