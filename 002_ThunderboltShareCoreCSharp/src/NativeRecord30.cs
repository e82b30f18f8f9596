using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 30)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord30
{
	/// <summary>
	/// Size = 30 fixes the struct at 30 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
