/*
 * Turns a raw measurement buffer into an OxyPlot line chart of a spectrum and keeps the plotted
 * points for saving. GetPlotModel runs PrepareModel on a worker thread, which reads the 16-byte
 * coefficient header, turns the remaining bytes into 16-bit samples and scales them into the
 * series and into Points. The chosen data type picks which header step spaces the x axis, and its
 * index is static, so a new instance starts on the last type chosen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaRel.Data;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace JalvaRel.BLE.Gui.ViewModels
{
	public class SpectrumPageViewModel : BaseViewModel
	{
		private double _progress;
		private SelectedItemId _dataType;

		public List<KeyValuePair<float, float>> Points { get; } = new List<KeyValuePair<float, float>>();

		public SpectrumPageViewModel()
		{
			DataTypes = new List<SelectedItemId>
			{
				new SelectedItemId
				{
					Id = 2,
					Name = Translate.Get("SShort")
				},
				new SelectedItemId
				{
					Id = 1,
					Name = Translate.Get("SLong")
				}
			};

			DataType = DataTypes[SelectedIndex];
		}

		public double Progress
		{
			get => _progress;
			set
			{
				_progress = value;
				OnPropertyChanged(nameof(Progress));
			}
		}

		public async Task<PlotModel> GetPlotModel(byte[] rawData, int type)
		{
			if (rawData == null) return null;

			try
			{
				// PrepareModel clears and refills Points off the UI thread, so Points shouldn't be
				// read while this task runs.
				return await Task.Run(() => PrepareModel(rawData, type));
			}
			finally
			{
				// Runs even when preparation throws, so CanSave is re-evaluated against whatever
				// Points now holds.
				SetCanSave();
			}
		}

		private PlotModel PrepareModel(byte[] raw, int type)
		{
			Points.Clear();

			PlotModel model = new PlotModel();

			byte[] head = new byte[16];
			// The buffer must be at least 16 bytes: the header comes first, then the samples.
			byte[] rawMasurement = new byte[raw.Length - 16];

			Buffer.BlockCopy(raw, 0, head, 0, 16);
			Buffer.BlockCopy(raw, 16, rawMasurement, 0, rawMasurement.Length);

			T_FDM_BT_Coef conf = head.Deserialize<T_FDM_BT_Coef>();

			LinearAxis yLeftAxis = new LinearAxis
			{
				Position = AxisPosition.Left,
				MajorGridlineStyle = LineStyle.Solid,
				MinorGridlineStyle = LineStyle.Solid,
				MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
				TextColor = OxyColors.Red,
				TitleColor = OxyColors.Transparent,
				TickStyle = TickStyle.Inside,
				Minimum = 0
			};
			model.Axes.Add(yLeftAxis);

			var xAxis = new LinearAxis
			{
				MajorGridlineStyle = LineStyle.Solid,
				MinorGridlineStyle = LineStyle.Solid,
				MinorGridlineColor = OxyColor.FromArgb(128, 211, 211, 211),
				Position = AxisPosition.Bottom,
				TextColor = OxyColors.Blue,
				TitleColor = OxyColors.Transparent,
				TickStyle = TickStyle.Inside,
			};
			model.Axes.Add(xAxis);

			// Two bytes make one sample, read in platform byte order.
			ushort[] adc = new ushort[rawMasurement.Length/2];
			Buffer.BlockCopy(rawMasurement, 0, adc, 0, rawMasurement.Length);

			LineSeries series = new LineSeries
			{
				StrokeThickness = 2,
				Color = OxyColors.Red,
				Decimator = CustomDecimator.Decimate
			};

			// Type 2, the first listed type, uses the H step; any other value uses the L step.
			float xStep = type == 2 ? conf.HSpectrStep : conf.LSpectrStep;

			// A zero step or coefficient would collapse every point onto x = 0 or y = 0, so 1 is
			// used instead.
			if (xStep == 0)
				xStep = 1;

			if (conf.ADCToIKoef == 0)
				conf.ADCToIKoef = 1;

			for (int i = 0; i < adc.Length; i++)
			{
				// With a step of 0.5 and a coefficient of 2, sample 3 holding 100 plots at (1.5,
				// 200).
				float x = i * xStep;
				float y = adc[i] * conf.ADCToIKoef;

				series.Points.Add(new DataPoint(x, y));
				Points.Add(new KeyValuePair<float, float>(x, y));
			}

			model.Series.Add(series);
			return model;
		}

		public bool CanSave => Points.Count > 0;

		public void SetCanSave()
		{
			OnPropertyChanged(nameof(CanSave));
		}

		public SelectedItemId DataType
		{
			get => _dataType;
			set
			{
				_dataType = value;
				OnPropertyChanged(nameof(DataType));
				SelectedIndex = DataTypes.IndexOf(_dataType);
			}
		}

		/// <summary>
		/// Static, so the selection is shared by every instance and outlives this one.
		/// </summary>
		public static int SelectedIndex { get; private set; }

		public List<SelectedItemId> DataTypes { get; }
	}

	public class SelectedItemId
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
