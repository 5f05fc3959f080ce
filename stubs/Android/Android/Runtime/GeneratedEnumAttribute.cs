// Stands in for Mono.Android's Android.Runtime.GeneratedEnumAttribute (marks a parameter bound from a Java int enum).
using System;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}
