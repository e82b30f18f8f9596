using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 143)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord143
{
	/// <summary>
	/// Size = 143 fixes the struct at 143 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
