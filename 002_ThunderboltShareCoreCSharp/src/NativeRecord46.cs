using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 46)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord46
{
	/// <summary>
	/// Size = 46 fixes the struct at 46 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
