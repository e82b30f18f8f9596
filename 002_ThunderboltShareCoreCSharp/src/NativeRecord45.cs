using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 45)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord45
{
	/// <summary>
	/// Size = 45 fixes the struct at 45 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
