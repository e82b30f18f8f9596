using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 146)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord146
{
	/// <summary>
	/// Size = 146 fixes the struct at 146 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
