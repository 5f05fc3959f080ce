using System;

namespace JalvaRel.PdExpert
{
	public class SetProgressEventArgs : EventArgs
	{
		public SetProgressEventArgs(double progress)
		{
			Progress = progress;
		}

		public double Progress { get; }
	}
}
