using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 34)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecord34
{
	/// <summary>
	/// Size = 34 fixes the struct at 34 bytes; this long covers only the first 8.
	/// </summary>
	private long _data;
}
