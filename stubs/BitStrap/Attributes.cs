// Stand-in for BitStrap's inspector attributes: [Button] marks a method the inspector (here the console's `call`) can run; [ReadOnly] a field shown read-only.
using System;

namespace BitStrap
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ButtonAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ReadOnlyAttribute : Attribute
	{
	}
}
