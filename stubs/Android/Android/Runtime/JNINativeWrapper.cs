// Stands in for Mono.Android's Android.Runtime.JNINativeWrapper (wraps a callback Java would call; Java never calls here).
using System;

namespace Android.Runtime
{
	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate (Delegate dlg)
		{
			return dlg;
		}
	}
}
