using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord40
{
	/// <summary>
	/// Size = 40 fixes the struct at 40 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
