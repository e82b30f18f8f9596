using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 126)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord126
{
	/// <summary>
	/// Size = 126 fixes the struct at 126 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
