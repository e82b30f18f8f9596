using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 148)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord148
{
	/// <summary>
	/// Size = 148 fixes the struct at 148 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
