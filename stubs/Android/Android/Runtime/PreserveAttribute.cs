// Stands in for Mono.Android's Android.Runtime.PreserveAttribute (keeps a member from the linker; no linker here).
using System;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
		public bool Conditional { get; set; }
	}
}
