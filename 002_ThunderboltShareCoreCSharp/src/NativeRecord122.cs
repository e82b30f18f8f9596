using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 122)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord122
{
	/// <summary>
	/// Size = 122 fixes the struct at 122 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
