/*
 * Loads one PRPD classifier per settings set, classifies phase-resolved matrices with the
 * classifier picked by threshold usage, and turns each class into a severity-rated defect attached
 * to a PDDomain. Init must run first; with an empty AllClassifiers, GetByUsage finds nothing and
 * both Analize overloads return empty results. One Analize overload handles a single prepared
 * domain, the other fans out over device channels in parallel, either from stored matrices
 * (MatrixSum) or from raw pulses. Both paths end in Convert, which applies mapping levels and
 * threshold gates and decides whether a defect is produced. DisableThresholdCheck and
 * ClassifierType are shared settings read by every path.
 */
using JalvaRel.Data;
using JalvaRel.PdExpert;
using netExtensionLib.Plugin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Classification
{
	public class DefaultClassifierPlugin : IClassifierPlugin
	{
		/// <summary>
		/// Filled by Init, replaced by Reset, and read concurrently by the Parallel.ForEach workers
		/// in Analize. ConcurrentBag keeps no insertion order, so when several entries match,
		/// FirstOrDefault may return any of them.
		/// </summary>
		internal ConcurrentBag<ClassifierAndSettings> AllClassifiers { get; private set; } = new ConcurrentBag<ClassifierAndSettings>();

		public DefaultClassifierPlugin ()
		{
		}
		/// <summary>
		/// When true, CanOutMatrix always passes and Convert skips the pulse count, F12, noise gap
		/// and amplitude checks.
		/// </summary>
		public DefaultClassifierPlugin (bool disableThresholdCheck)
			=> DisableThresholdCheck = disableThresholdCheck;

		/// <summary>
		/// When set, Init instantiates this type for every settings set instead of searching plugin
		/// types for the name stored in the settings.
		/// </summary>
		public Type ClassifierType { get; set; }

		/// <summary>
		/// IsInitialized and CanUse both turn true once Init has added a classifier, and false
		/// again after Reset.
		/// </summary>
		public bool IsInitialized => AllClassifiers.Count > 0;

		public bool CanUse => AllClassifiers.Count > 0;

		public bool DisableThresholdCheck { get; set; }

		/// <summary>
		/// Returns at most one result. The list stays empty when the domain has no matrix, no
		/// classifier serves the usage, Convert rejects the class, GetInfo is empty, or an
		/// exception is caught.
		/// </summary>
		public List<DefectDiagnosticResult> Analize (
			PDDomain domain, PdExpertSettings settings,
			TransferMatrix tm, ExpertUsage expertUsage)
		{
			List<DefectDiagnosticResult> result = new List<DefectDiagnosticResult> ();
			try {
				if (domain.Matrix != null) {
					ThresholdUsage usage = (ThresholdUsage)expertUsage;
					double ampFactor = 1.0;
					// With Laboratory usage on a LaboratoryHF source, amplitudes are scaled by
					// 0.001 in Convert's amplitude comparisons, so an amplitude of 5000 is
					// compared as 5.
					if (expertUsage == ExpertUsage.Laboratory) {
						if (tm.Source != null && tm.Source.MeasurementType == MeasurementType.LaboratoryHF) {
							ampFactor = 0.001;
						}
					}
					// An Undefined usage is replaced here with HF or Default, depending on
					// tm.IsHf.
					if (usage == ThresholdUsage.Undefined) {
						usage = tm.IsHf ? ThresholdUsage.HF : ThresholdUsage.Default;
					}
					// Total power over the full Mx by My range is stored on the domain matrix
					// before classification.
					domain.Matrix.GetPower (new PdRange (0, domain.Matrix.Mx), new PdRange (0, domain.Matrix.My), out double powerFiltered, out double powerUnfiltered);
					domain.Matrix.TotalPower = powerFiltered;
					domain.Matrix.TotalPowerUnfiltered = powerUnfiltered;
					// A null classifier for the usage yields no classification and therefore no
					// result.
					ClassificationResult classificationMatrix = GetByUsage (usage)?.Classifier?.PrpdClass (tm);
					if (classificationMatrix != null) {
						domain.ClassificationResult = new PDDomainClassifierResult (classificationMatrix, settings, tm);
						// matrixCountCorrect is true here, so Convert performs no matrix-count
						// downgrade on this path.
						if (Convert (usage, ampFactor, domain, classificationMatrix,
							 GetByUsage (usage), tm, out PatternTypeMapping mapping, matrixCountCorrect: true)) {
							domain.ClassificationResult.SelectedOrConverted = mapping;
							if (domain.ClassificationResult.GetInfo ().Any ()) {
								result.Add (new DefectDiagnosticResult (domain));
							}
						}
					}
				}
			}
			catch (Exception exc) {
				OutDebugMessage (exc);
			}
			return result;
		}
		/// <summary>
		/// Each enabled channel allowed by enabledChannels is processed on its own parallel worker,
		/// and domains are added to the shared result through AddDomain. MatrixSum uses stored
		/// matrices; every other mode builds the transfer matrix from the channel's pulses.
		/// </summary>
		public PdExpertResult Analize (
			IPdDevice<IComplexPulse> pulses, PdExpertSettings settings,
			ProcessingMode actualMode, uint[] enabledChannels, bool useFilters)
		{
			PdExpertResult result = new PdExpertResult (settings);
			if (actualMode == ProcessingMode.MatrixSum) {
				// A missing or empty matrix set switches to the pulse path. The pulses.Any check
				// below then dereferences pulses, so pulses itself must not be null.
				if (pulses == null || pulses.Matrix == null || !pulses.Matrix.Any (m => m.Items.Count > 0)) {
					actualMode = ProcessingMode.Matrix;
				}
			}
			if (pulses.Any (c => c.IsEnabled)) {
				Parallel.ForEach (pulses.Where (c => c.IsEnabled), (channel) => {
					try {
						bool canUse = true;
						// A null or empty enabledChannels admits every enabled channel; otherwise
						// the channel number must be listed, so {1, 3} skips channel 2.
						if (enabledChannels != null && enabledChannels.Length > 0) {
							if (!enabledChannels.Contains ((uint)channel.Number)) {
								canUse = false;
							}
						}
						if (canUse) {
							ThresholdUsage usage = ThresholdUsage.Default;
							double ampFactor = 1.0;
							if (actualMode == ProcessingMode.MatrixSum) {
								if (pulses.Matrix != null) {
									// If no enabled matrix exists for the channel, it produces no
									// result in MatrixSum mode.
									IPdMatrix matrix = pulses.Matrix.FirstOrDefault (m => m.Channel == channel.Number && m.IsEnabled);
									if (matrix != null) {
										if (matrix.IsHf) {
											usage = ThresholdUsage.HF;
											if (matrix.MeasurementType == MeasurementType.LaboratoryHF) {
												ampFactor = 0.001;
											}
										}
										// A usage stored on the matrix overrides the HF choice
										// made from IsHf, unless it is Undefined.
										if (matrix.Usage != ExpertUsage.Undefined) {
											usage = (ThresholdUsage)matrix.Usage;
										}
										// A null conversion returns from the lambda, ending only
										// this channel's work.
										TransferMatrix tm = TransferMatrix.Convert (matrix, 256, 128, true);
										if (tm == null) {
											return;
										}
										ClassificationResult classificationMatrix = null;
										// Without a classifier for the usage, the Default
										// classifier is used, and usage switches too so that
										// thresholds are looked up for Default.
										ClassifierAndSettings classifier = GetByUsage (usage);
										if (classifier == null) {
											classifier = GetByUsage (ThresholdUsage.Default);
											usage = ThresholdUsage.Default;
										}
										// A preset class bypasses the classifier with a synthetic
										// result of Value 1, which gives 100 reliability, whose
										// AllClasses contains itself.
										if (!string.IsNullOrEmpty (matrix.Class)) {
											classificationMatrix = new ClassificationResult {
												Value = 1,
												Mapping = new ClassMapping {
													Name = matrix.Class
												}
											};
											classificationMatrix.AllClasses.Add (classificationMatrix);
										}
										else classificationMatrix = classifier?.Classifier.PrpdClass (tm);
										if (classificationMatrix != null) {
											// The matrix energy serves as both the filtered and
											// the unfiltered total power.
											double power = matrix.Energy;
											PDMatrix xmatrix = PDMatrix.Convert (tm, power);
											xmatrix.TotalPower = power;
											xmatrix.TotalPowerUnfiltered = power;
											// The outcome is passed to Convert as
											// matrixCountCorrect. False, while thresholds are
											// enabled, forces a drop to a lower-level mapping.
											bool outMatrix = CanOutMatrix (usage, tm, classificationMatrix, classifier, matrix.Class, matrix.Threshold);
											PDDomain domain = new PDDomain (channel.Number, channel, xmatrix) {
												ClassificationResult = new PDDomainClassifierResult (classificationMatrix, settings, tm)
											};
											if (Convert (usage, ampFactor, domain, classificationMatrix, classifier, tm, out PatternTypeMapping mapping, outMatrix, matrix.Threshold)) {
												domain.ClassificationResult.SelectedOrConverted = mapping;
												if (domain.ClassificationResult.GetInfo ().Any ()) {
													result.AddDomain (domain.Channel, domain);
												}
											}
										}
									}
								}
							}
							else {
								// HF channels use HF thresholds; an enabled matrix for this
								// channel in the owner's matrix set can override the usage.
								if (channel.IsHF) {
									usage = ThresholdUsage.HF;
									if (channel.MeasurementType == MeasurementType.LaboratoryHF) {
										ampFactor = 0.001;
									}
								}
								IPdMatrix matrix = channel.Owner?.Matrix?.FirstOrDefault (m => m.Channel == channel.Number && m.IsEnabled);
								if (matrix != null && matrix.Usage != ExpertUsage.Undefined) {
									usage = (ThresholdUsage)matrix.Usage;
								}
								ClassifierAndSettings classifier = GetByUsage (usage);
								if (classifier == null) {
									classifier = GetByUsage (ThresholdUsage.Default);
									usage = ThresholdUsage.Default;
								}
								// useFilters affects both the conversion and which pulses the
								// domain receives below.
								TransferMatrix tm = TransferMatrix.Convert (channel, 256, 128, useFilters);
								ClassificationResult classificationResult;
								if (!string.IsNullOrEmpty (channel.Class)) {
									classificationResult = new ClassificationResult {
										Value = 1,
										Mapping = new ClassMapping {
											Name = channel.Class
										}
									};
									classificationResult.AllClasses.Add (classificationResult);
								}
								else classificationResult = classifier?.Classifier.PrpdClass (tm);
								if (classificationResult != null) {
									// A classifier result with a mapping but no AllClasses gets
									// itself added, matching the preset-class shape.
									if (classificationResult.Mapping != null && classificationResult.AllClasses.Count == 0)
										classificationResult.AllClasses.Add (classificationResult);
									// With filters, only pulses accepted by CanUsePulse are kept;
									// without them, every pulse except Void ones is kept.
									PDDomain domain = new PDDomain (channel.Number, channel,
										useFilters ? channel.Where (p => ComplexPulseTools.CanUsePulse (p)) : channel.Where (p => p.FilterState != FilterState.Void))
									{ ClassificationResult = new PDDomainClassifierResult (classificationResult, settings, tm) };
									// Unlike the other paths, the domain is added here without
									// checking GetInfo.
									if (Convert (usage, ampFactor, domain, classificationResult, classifier, tm, out PatternTypeMapping mapping)) {
										domain.ClassificationResult.SelectedOrConverted = mapping;
										result.AddDomain (domain.Channel, domain);
									}
								}
							}
						}
					}
					catch (Exception exc) {
						OutDebugMessage (exc);
					}
				});
			}
			return result;
		}
		/// <summary>
		/// The next Init reloads, because Init only loads when the bag is empty.
		/// </summary>
		public void Reset () => AllClassifiers = new ConcurrentBag<ClassifierAndSettings> ();
		private readonly object initLock = new object ();
		/// <summary>
		/// The lock serialises concurrent calls, and the count check makes repeated calls do
		/// nothing until Reset. An exception is rethrown only with throwError; classifiers added
		/// before the failure stay loaded either way.
		/// </summary>
		public void Init (PdExpertSettings pdExpertSettings, bool throwError = false)
		{
			lock (initLock) {
				try {
					if (AllClassifiers.Count == 0) {
						if (pdExpertSettings?.ClassifierSettings != null) {
							foreach (PdExpertSettings set in pdExpertSettings.GetAllSettings ()) {
								ClassifierAndSettings pair = new ClassifierAndSettings {
									Settings = set.ClassifierSettings,
									ClassifierMappings = set.ClassifierMappings,
									Usage = set.ClassifierMappings.SelectMany (c => c.Thresholds.Where (t => !t.IsDisabled)).Select (t => t.Usage).Distinct ().ToArray ()
								};
								Type type = null;
								if (ClassifierType == null) {
									// Searches plugin types implementing IPdClassifier in the top
									// directory by full name; an unresolved name skips this
									// settings set.
									type = new PluginLoader ().LoadTypes (typeof (IPdClassifier), SearchOption.TopDirectoryOnly).FirstOrDefault (t => t.FullName == pair.Settings.ClassifierType);
									if (type == null) {
										continue;
									}
								}
								else type = ClassifierType;
								if (type != null) {
									// A type that is not an IPdClassifier becomes null through the
									// as cast and is skipped.
									pair.Classifier = Activator.CreateInstance (type) as IPdClassifier;
									if (pair.Classifier != null) {
										pair.Classifier.Init (pair.Settings);
										AllClassifiers.Add (pair);
									}
								}
							}
						}
					}
				}
				catch (Exception exc) {
					if (throwError) throw exc;
					OutDebugMessage (exc);
				}
			}
		}

		/// <summary>
		/// When no classifier declares any usage, the first one is returned whatever usage is asked
		/// for. Otherwise it returns the first classifier whose Usage contains the requested usage,
		/// or null.
		/// </summary>
		private ClassifierAndSettings GetByUsage (ThresholdUsage usage)
		{
			try {
				if (!AllClassifiers.Where (c => c.Usage != null).SelectMany (c => c.Usage).Any ()) {
					return AllClassifiers.FirstOrDefault ();
				}
				else return AllClassifiers.FirstOrDefault (c => c.Usage.Contains (usage));
			}
			catch {
				return AllClassifiers.FirstOrDefault (c => c.Usage.Contains (usage));
			}
		}
		/// <summary>
		/// Pulses-per-second gate for stored matrices. Disabled checks or a preset class pass,
		/// while a missing matrix or no mapping enabled for the usage fails. Otherwise all cells
		/// are summed and divided by Duration: cells summing 600 over a Duration of 60 give 10,
		/// which must exceed PPSThresholdFull.
		/// </summary>
		private bool CanOutMatrix (
			ThresholdUsage usage, TransferMatrix matrix,
			ClassificationResult result, ClassifierAndSettings
			settings, string preSetClass = null, ExpertThreshold eth = null)
		{
			if (DisableThresholdCheck) {
				return true;
			}
			if (!string.IsNullOrEmpty (preSetClass))
				return true;
			else if (matrix == null) return false;
			else {
				int mx = matrix.Matrix.GetLength (0), my = matrix.Matrix.GetLength (1);
				PatternTypeMapping mapping = settings.ClassifierMappings.FirstOrDefault (m => m.Class == result?.Mapping.Name && m.EnabledForUsage (usage));
				if (mapping == null) return false;
				PatternTypeThreshold threshold = mapping.Thresholds.FirstOrDefault (t => t.Usage == usage);
				// A null result from Check, or a non-positive PPSThresholdFull, lets the matrix
				// pass.
				threshold = threshold?.Check (eth);
				if (threshold != null && threshold.PPSThresholdFull > 0) {
					double powerSum = 0;
					for (int x = 0; x < mx; x++) {
						for (int y = 0; y < my; y++) {
							powerSum += matrix.Matrix [x, y];
						}
					}
					powerSum /= matrix.Duration;
					return powerSum > threshold.PPSThresholdFull;
				}
				return true;
			}
		}
		/// <summary>
		/// Picks the highest-level mapping for the class and usage, then applies gates that either
		/// reject (false) or downgrade to the highest lower-level mapping of the same class. It
		/// then computes the amplitude, builds a PdDefect whose severity is the mapping level (or 2
		/// on an alarm), and adds it to domain.DefectDescription. It returns true only when such a
		/// defect was added.
		/// </summary>
		private bool Convert (
			ThresholdUsage usage, double ampFactor, PDDomain domain,
			ClassificationResult classificationResult, ClassifierAndSettings settings,
			TransferMatrix tm, out PatternTypeMapping mapping, bool matrixCountCorrect = true,
			ExpertThreshold eth = null)
		{
			bool thresholdsEnabled = !DisableThresholdCheck;
			// With mappings at levels 0, 1 and 3 enabled for the usage, level 3 is chosen and
			// currentLevel becomes 3, so any downgrade picks level 1.
			mapping = settings.ClassifierMappings.Where (m => m.Class == classificationResult?.Mapping.Name && m.EnabledForUsage (usage)).OrderByDescending (i => i.Level).FirstOrDefault ();
			if (mapping == null)
				return false;
			int currentLevel = mapping.Level;
			PatternTypeThreshold threshold = mapping.Thresholds.FirstOrDefault (t => t.Usage == usage);
			threshold = threshold?.Check (eth);
			if (threshold != null && threshold.IsDisabled)
				return false;
			classificationResult.PulseCount = tm.GetCount ();
			classificationResult.Duration = tm.Duration;
			// With a threshold of 50 and 20 pulses, the mapping drops to the highest lower level;
			// if there is none, the result is false.
			if (threshold != null && threshold.PulseCountThreshold > 0 && thresholdsEnabled && classificationResult.PulseCount < threshold.PulseCountThreshold) {
				mapping = settings.ClassifierMappings.Where (m => {
					if (m.Level < currentLevel)
						if (m.Class == classificationResult?.Mapping.Name) return m.EnabledForUsage (usage);
					return false;
				}).OrderByDescending (i => i.Level).FirstOrDefault ();
			}
			// Both downgrades compare against the original currentLevel, so together they still
			// land on the same mapping rather than two levels down.
			if (!matrixCountCorrect && thresholdsEnabled) {
				mapping = settings.ClassifierMappings.Where (m => {
					if (m.Level < currentLevel)
						if (m.Class == classificationResult?.Mapping.Name) return m.EnabledForUsage (usage);
					return false;
				}).OrderByDescending (i => i.Level).FirstOrDefault ();
			}
			if (mapping == null)
				return false;
			// For level-above-zero mappings, F12 processing must report a positive Percent100 or
			// Percent50.
			if (mapping.Level > 0 && thresholdsEnabled && threshold != null && threshold.F12Threshold > 0) {
				PDProcessor50100.Result res50 = PDProcessor50100.ProcessMatrix (tm.Matrix, 50, threshold.F12Threshold);
				if (!(res50.Percent100 > 0 || res50.Percent50 > 0))
					return false;
			}
			int? outSeverity = null;
			classificationResult.IsHf = tm.IsHf;
			classificationResult.Amplitude = double.MaxValue;
			// Amplitude comes from the average amplitude when the threshold asks for it, else from
			// a source IPdMatrix's Amplitude (the MatrixSum path), else from CalculateQ02.
			if (threshold != null && threshold.UseAvgAmp) {
				classificationResult.Amplitude = domain.Matrix.CalculateAvgAmp ();
			}
			else {
				if ((domain.Matrix.Source as IPdMatrix) != null) {
					classificationResult.Amplitude = (domain.Matrix.Source as IPdMatrix)?.Amplitude ?? 0.0;
				}
				else {
					classificationResult.Amplitude = domain.Matrix.CalculateQ02 (false);
				}
			}
			// Rejects when tm.Max lies within NoiseAmpGap of FilterLevel: FilterLevel 10, Max 14
			// and gap 5 reject. With NoiseAmpGapUsage set, the test applies only below that level.
			// A NaN FilterLevel skips the test.
			if (thresholdsEnabled && !double.IsNaN (tm.FilterLevel) && threshold != null && threshold.NoiseAmpGap != null) {
				if (threshold.NoiseAmpGapUsage.HasValue) {
					if (tm.FilterLevel < threshold.NoiseAmpGapUsage.Value) {
						if (Math.Abs (tm.Max - tm.FilterLevel) < threshold.NoiseAmpGap.Value)
							return false;
					}
				}
				else if (Math.Abs (tm.Max - tm.FilterLevel) < threshold.NoiseAmpGap.Value)
					return false;
			}
			if (thresholdsEnabled) {
				// An amplitude below AmpThreshold on a level-above-zero mapping downgrades it.
				// Without a lower level, the mapping named "6 - external disturbance" is used in
				// any usage; failing that, the result is false.
				if (mapping.Level > 0 && threshold != null && classificationResult.Amplitude * ampFactor < threshold.AmpThreshold) {
					mapping = settings.ClassifierMappings.Where (m => {
						if (m.Level < currentLevel)
							if (m.Class == classificationResult?.Mapping.Name) return m.EnabledForUsage (usage);
						return false;
					}).OrderByDescending (i => i.Level).FirstOrDefault ();
					if (mapping == null) {
						mapping = settings.ClassifierMappings.FirstOrDefault (m => m.Class == "6 - external disturbance");
					}
					if (mapping == null) {
						return false;
					}
				}
				else if (threshold != null) {
					// Checked only when no amplitude downgrade happened; exceeding the alarm sets
					// severity 2 instead of the mapping level.
					if (threshold.AmpThresholdAlarm.HasValue) {
						if (classificationResult.Amplitude * ampFactor > threshold.AmpThresholdAlarm.Value) {
							outSeverity = 2;
						}
					}
				}
			}
			// Wraps into the range 0 to 360: -30 gives 330, and 390 gives 30.
			double GetPhase (double value)
			{
				double result = (value % 360);
				if (result < 0) {
					result = result + 360;
				}
				return result;
			}
			// Centre is add + 90 - shift, wrapped, widened by diff each side; GetRange(0, 0, 30)
			// gives 60 to 120, and GetRange(0, 180, 45) gives 225 to 315.
			PdRange GetRange (double shift, double add, double diff)
			{
				double x = (-shift + add + 90) % 360;
				if (x < 0) {
					x = x + 360;
				}
				return new PdRange (GetPhase (x - diff), GetPhase (x + diff));
			}
			if (outSeverity == null) {
				outSeverity = mapping.Level;
			}
			domain.ClassificationResult.FilterLevel = tm.FilterLevel;
			domain.ClassificationResult.ThresholdsEnabled = thresholdsEnabled;
			DefectDiagnosticResult result = new DefectDiagnosticResult (domain);
			PdDefect defect = new PdDefect {
				Id = mapping.Id,
				Severity = (PdDefectSeverity)outSeverity,
				Name = mapping.Name,
				Description = mapping.Description
			};
			// The zones are fixed at ±30 and ±45 around 90 and 270 degrees, whatever the data, and
			// the result is flagged IsPhaseUndefined.
			defect.Zones [0].PhaseRange = GetRange (0, 0, 30);
			defect.Zones [1].PhaseRange = GetRange (0, 0, 45);
			defect.Zones [2].PhaseRange = GetRange (0, 180, 30);
			defect.Zones [3].PhaseRange = GetRange (0, 180, 45);
			result.Items.Add (new DefectDiagnosticResult.RuleDefectResult (new PdDefectPair { Calculation = defect, Description = defect }, new DefectParameters (defect)) {
				// Reliability is the classifier Value as a percentage, so 0.85 becomes 85.
				DefectPower = 100,
				DefectReliability = (classificationResult.Value * 100),
				IsDefect = true,
				IsPhaseUndefined = true
			});
			domain.DefectDescription.Add (result);
			return true;
		}
		private static void OutDebugMessage (Exception exc)
		{
		}
	}
}
