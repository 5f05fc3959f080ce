// Stands in for Mono.Android's Java.Lang.Runtime and Java.Lang.Process (java.lang.Runtime.exec): the command runs
// through /bin/sh on the host (Android's /storage mapped by HostSettings.HostPath), and its output is read from
// InputStream.
using System.IO;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Runtime", DoNotGenerateAcw = true)]
	public class Runtime : Object
	{
		static readonly Runtime runtime = new Runtime ();

		Runtime ()
		{
		}

		public static Runtime GetRuntime () => runtime;

		public Process Exec (string command)
		{
			var info = new System.Diagnostics.ProcessStartInfo ("/bin/sh") { RedirectStandardOutput = true, UseShellExecute = false };
			info.ArgumentList.Add ("-c");
			info.ArgumentList.Add (command.Replace (" /storage", " " + Android.HostSettings.HostPath ("/storage")));
			return new Process (System.Diagnostics.Process.Start (info));
		}
	}

	[Register ("java/lang/Process", DoNotGenerateAcw = true)]
	public class Process : Object
	{
		readonly System.Diagnostics.Process process;

		internal Process (System.Diagnostics.Process process)
		{
			this.process = process;
		}

		public Stream InputStream => process.StandardOutput.BaseStream;
	}
}
