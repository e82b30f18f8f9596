using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord37
{
	/// <summary>
	/// Size = 37 fixes the struct at 37 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
