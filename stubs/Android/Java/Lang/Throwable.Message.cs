// Stands in for Mono.Android's Java.Lang.Throwable / Exception / IOException message constructors
// (a Java exception raised by managed code).
using System;

namespace Java.Lang
{
	public partial class Throwable
	{
		public Throwable (string message) : base (message)
		{
		}
	}

	public partial class Exception
	{
		public Exception (string message) : base (message)
		{
		}
	}
}

namespace Java.IO
{
	public partial class IOException
	{
		public IOException (string message) : base (message)
		{
		}
	}

	[Android.Runtime.Register ("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
	public class FileNotFoundException : IOException
	{
		public FileNotFoundException (string message) : base (message)
		{
		}
	}
}

namespace Java.Lang
{
	public partial class RuntimeException
	{
		public RuntimeException (string message) : base (message)
		{
		}
	}
}

namespace Java.Lang
{
	public partial class IllegalArgumentException
	{
		public IllegalArgumentException (string message) : base (message)
		{
		}
	}
}

namespace Java.Lang
{
	public partial class IllegalStateException
	{
		public IllegalStateException (string message) : base (message)
		{
		}
	}
}
