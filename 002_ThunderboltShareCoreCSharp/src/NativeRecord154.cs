using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 154)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord154
{
	/// <summary>
	/// Size = 154 fixes the struct at 154 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
