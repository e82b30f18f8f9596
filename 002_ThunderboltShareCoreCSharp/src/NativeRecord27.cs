using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 27)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord27
{
	/// <summary>
	/// Size = 27 fixes the struct at 27 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
