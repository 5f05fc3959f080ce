/*
 * Holds the start and save times of a signal-processing result; the parameterless constructor
 * leaves both at DateTime's default.
 */
using System;
namespace JalvaRel.Data
{
	[System.Serializable]
	public class BaseResult : IBasicSignalProcessingResult
	{
		public BaseResult() { }
		public BaseResult(DateTime startTime,DateTime saveTime)
			: this()
		{
			StartTime = startTime;
			SaveTime = saveTime;
		}
		public DateTime StartTime
		{
			get;
			set;
		}
		public DateTime SaveTime
		{
			get;
			set;
		}
	}
}
