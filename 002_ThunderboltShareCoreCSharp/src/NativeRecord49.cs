using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 49)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord49
{
	/// <summary>
	/// Size = 49 fixes the struct at 49 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
