/*
 * Holds a list of RFM signal items with their time step, which defaults to 10, plus registration
 * parameters, an accumulation flag, an optional sync group and a waveform master flag.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
	public class RfmData
	{
		private readonly List<RfmDataItem> _items = new List<RfmDataItem>();

		private double _dt = 10;

		public double Dt
		{
			get => _dt;
			set => _dt = value;
		}

		/// <summary>
		/// The list object is fixed, but callers add and remove items directly.
		/// </summary>
		public List<RfmDataItem> Items => _items;

		public RfmDataRegParams Parameters { get; } = new RfmDataRegParams();

		public bool CanAccumulate { get; set; } = true;

		public int? SyncGroupId { get; set; }

		public bool IsWaveformMaster { get; set; } = false;
	}
}
