/*
 * A test threshold that tracks the voltage and the q02 value. It waits for the voltage to enter
 * VoltageRange, then holds for Duration seconds. It ends as Ok, or as Faulted if q02 goes above
 * Value while the voltage stays in range. Leaving the range before that resets the threshold to
 * Pending. Thresholds sort by their lower voltage bound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace JalvaRel.IO.OnlineTest
{
	

	public class OnlineTestThreshold : OnlineTestBase, IComparable
	{

		/// <summary>
		/// The State setter clamps to 0 through 2. Example: -5 becomes 0 and 7 becomes 2. AllStates
		/// offers only 1 and 2.
		/// </summary>
		private int _state = 2;
		private double _value = 10;
		private OnlineTestRange _voltageRange = new OnlineTestRange(0, 1000);
		private OnlineTestThresholdStatus _status;
		private double _duration = 30;

		
		[XmlAttribute("state")]
		public int State
		{
			get => _state;
			set
			{
				_state = value;
				if (_state < 0) _state = 0;
				if (_state > 2) _state = 2;
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public IEnumerable<int> AllStates
		{
			get
			{
				yield return 1;
				yield return 2;
				yield break;
			}
		}
			
		[XmlAttribute("value")]
		public double Value { get => _value; set 
			{ 
				_value = value;
				OnPropertyChanged();
			}
		}
		public OnlineTestRange VoltageRange { get => _voltageRange; set 
			{ 
				_voltageRange = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("duration")]
		public double Duration
		{
			get => _duration;
			set
			{
				_duration = value;
				OnPropertyChanged();
			}
		}


		[XmlIgnore]
		public double MinVoltage { get => VoltageRange.Min; set { VoltageRange.Min = value; OnPropertyChanged(); } }
		[XmlIgnore]
		public double MaxVoltage { get => VoltageRange.Max; set { VoltageRange.Max = value; OnPropertyChanged(); } }

		[XmlIgnore]
		public string VoltageInfo => $"{MinVoltage}-{MaxVoltage}";


		[XmlIgnore]
		public OnlineTestThresholdStatus Status { get => _status; set { _status = value; OnPropertyChanged(); } }

		[XmlIgnore]
		public Stopwatch Watch { get; } = new Stopwatch();

		/// <summary>
		/// Truncates to whole seconds. Example: with Duration 30 and 12.7 s elapsed, 17.3 becomes
		/// "00:00:17". When the watch is stopped, the full Duration is shown.
		/// </summary>
		[XmlIgnore]
		public string LeftSeconds
		{
			get
			{
				if (!Watch.IsRunning) return TimeSpan.FromSeconds((int)Duration).ToString();

				return TimeSpan.FromSeconds((int)(Math.Max(Duration - Watch.Elapsed.TotalSeconds, 0))).ToString();
			}
		}
		/// <summary>
		/// Watch raises no change events, so a caller has to invoke this to refresh a bound
		/// countdown.
		/// </summary>
		public void Refresh()
		{
			OnPropertyChanged(nameof(LeftSeconds));
		}


		/// <summary>
		/// Returns true only on the Pending to Processing step. Within one call the q02 check runs
		/// after the duration check, so Faulted overrides Ok. Ok and Faulted are left unchanged
		/// until Reset is called.
		/// </summary>
		public bool UpdateStatus(double voltage, double q02)
		{
			bool triggeredChange = false;
			switch (Status)
			{
				case OnlineTestThresholdStatus.Pending:
					if (VoltageRange.IsIn(voltage))
					{
						Status = OnlineTestThresholdStatus.Processing;
						Watch.Restart();
						triggeredChange = true;
					}
					break;
				case OnlineTestThresholdStatus.Processing:
					if (VoltageRange.IsIn(voltage))
					{
						if (Watch.Elapsed.TotalSeconds >= Duration)
						{
							Status = OnlineTestThresholdStatus.Ok;
							Watch.Stop();
						}

						if (q02 > Value)
						{
							Status = OnlineTestThresholdStatus.Faulted;
							Watch.Stop();
						}

					}
					else Reset();
					break;

			}

			return triggeredChange;
		}

		public void Reset()
		{
			Status = OnlineTestThresholdStatus.Pending;
			Watch.Stop();
			Watch.Reset(); 
		}

		/// <summary>
		/// Orders by MinVoltage. Any other object compares as smaller than this one.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj is OnlineTestThreshold th)
			{
				return MinVoltage.CompareTo(th.MinVoltage);
			}
			return -1;
		}
	}
}
