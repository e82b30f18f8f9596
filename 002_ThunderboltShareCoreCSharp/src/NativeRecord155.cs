using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 155)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord155
{
	/// <summary>
	/// Size = 155 fixes the struct at 155 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
