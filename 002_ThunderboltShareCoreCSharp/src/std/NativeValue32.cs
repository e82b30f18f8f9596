using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std;

[StructLayout(LayoutKind.Sequential, Size = 32)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeValue32
{
	private long _data;

	[SpecialName]
	public static unsafe void AssignFrom(NativeValue32* target, NativeValue32* source)
	{
		// A null target makes this a no-op; source is passed on unchecked.
		if (target != null)
		{
			NativeModule.AssignValue(target, source);
		}
	}
}
