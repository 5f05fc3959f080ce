// Stands in for Java.Interop's Java.Interop.IJavaPeerable.
using System;

namespace Java.Interop
{
	public interface IJavaPeerable : IDisposable
	{
	}
}
