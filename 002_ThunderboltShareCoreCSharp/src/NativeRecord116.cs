using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 116)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord116
{
	/// <summary>
	/// Size = 116 fixes the struct at 116 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
