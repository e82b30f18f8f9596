using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 147)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord147
{
	/// <summary>
	/// Size = 147 fixes the struct at 147 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
