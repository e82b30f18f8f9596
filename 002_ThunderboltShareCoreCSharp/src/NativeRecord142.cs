using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 142)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord142
{
	/// <summary>
	/// Size = 142 fixes the struct at 142 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
