/*
 * Diagnoses partial-discharge defects per channel. The device-level Analize runs every enabled
 * channel in parallel. It either converts the channel's stored PD matrix into a transfer matrix
 * (MatrixSum mode) or builds domains from the channel's pulses (Matrix mode, also used when the
 * device has no non-empty matrix). Each domain goes through the private Analize, which takes rule
 * pairs from FilterDefects and scores each with AnalizeOneDefect, optionally at three 120-degree
 * phase shifts. When no major defect is found, domains are split by a flood fill around the
 * strongest matrix cell, and StartClusterMethod may attach a built-in repetitive-discharge defect.
 */
using JalvaRel.Data;
using JalvaRel.PdExpert.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.PdExpert
{
	public sealed class PdExpert
	{
		/// <summary>
		/// Serializes the three-pass shifted analysis, which writes group.Matrix.Shift, across the
		/// parallel channel workers.
		/// </summary>
		private readonly object _lock = new object();
		/// <summary>
		/// Requested processing mode. Analize copies it into a local and may fall back to Matrix
		/// for one call without changing this field, while AnalizeOneDefect reads the field
		/// directly.
		/// </summary>
		private ProcessingMode _mode = ProcessingMode.MatrixSum;
		/// <summary>
		/// Channel filter. When it is null or empty, every enabled channel is analysed; otherwise
		/// only the listed channel numbers are.
		/// </summary>
		private uint[] _enabledChannels = null;
		private bool _canSubdevideFullPrpdMatrix = false;

		public ProcessingMode Mode
		{ get { return _mode; } set { _mode = value; } }

		/// <summary>
		/// Allocation of discharges and defects
		/// </summary>
		/// <param name="pulses">импульсы для анализа</param>
		/// <param name="settings">Параметры расчётов</param>
		/// <returns>Результат</returns>
		public PdExpertResult Analize(IPdDevice<IComplexPulse> pulses, PdExpertSettings settings) => Analize(pulses, settings, null, null);

		/// <summary>
		/// Name and description given to the built-in repetitive defect; loaded from resources at
		/// type initialisation and re-read by SetDefaultName.
		/// </summary>
		static string defaultDefectName = Resources.DEFAULT_PD_NAME;
		static string defaultDefectDescription = Resources.DEFAULT_PD_DESC;

		public static void SetDefaultName()
		{
			defaultDefectName = Resources.DEFAULT_PD_NAME;
			defaultDefectDescription = Resources.DEFAULT_PD_DESC;
		}

		public static string DefaultDefectName => defaultDefectName;
		public static string DefaultDefectDescription => defaultDefectDescription;

		public uint[] EnabledChannels { get => _enabledChannels; set => _enabledChannels = value; }

		public bool UseFilters { get; set; }

		public bool CanSubdevideFullPrpdMatrix { get => _canSubdevideFullPrpdMatrix; set => _canSubdevideFullPrpdMatrix = value; }

		/// <summary>
		/// Decides whether a channel's stored matrix is worth converting. Non-HF matrices always
		/// qualify. An HF matrix qualifies only if some non-empty cell lies outside a seven-row
		/// band around the middle row; for example, My = 128 gives the band 61..67. Any exception
		/// also counts as usable.
		/// </summary>
		private static bool CanUsePdMatrix(IPdMatrix matrix)
		{
			try
			{
				if (matrix.IsHf)
				{
					var smin = matrix.My / 2 - 3;
					var smax = matrix.My / 2 + 3;

					foreach (var item in matrix.Items)
					{
						if (item.Count > 0)
						{
							if (item.Y < smin || item.Y > smax)
							{
								return true;
							}
						}
					}

					return false;
				}
				else
				{
					return true;
				}
			}
			catch
			{
				return true;
			}
		}

		/// <summary>
		/// Дробит импульсы канала на домены
		/// </summary>
		public static List<PDDomain> ProcessChannel(PdChannel<IComplexPulse> channel, PdExpertSettings settings, bool useFilters)
		{
			// Returns an empty list for a channel without pulses. With useFilters the device
			// filters select the pulses; otherwise only pulses whose FilterState is Void are
			// dropped. The remaining pulses are then carved into domains.
			var result = new List<PDDomain>();

			if (channel.Count > 0)
			{
				var filtered = useFilters ? channel.UseDedviceFilters() : channel.Where(p => p.FilterState != FilterState.Void).ToArray();

				filtered = SubdevideIntoDomains(channel, settings, result, filtered);
			}

			return result;
		}

		/// <summary>
		/// Peels domains off the pulse set, at most 16 of them. Each pass builds a matrix of the
		/// remaining pulses and flood-fills from its maximum cell. The domain is kept only if its
		/// amplitude sum exceeds 10 percent of the power of the pulses passed in, which is computed
		/// once before the loop. Example: with power 1000, a first domain of 150 (15 percent) is
		/// kept, and a next one of 80 (8 percent) ends the loop.
		/// </summary>
		public static IComplexPulse[] SubdevideIntoDomains(PdChannel<IComplexPulse> channel, PdExpertSettings settings, List<PDDomain> result, IComplexPulse[] filtered)
		{
			var power = filtered.Power();
			for (int i = 0; i < 16; i++)
			{
				PulseMatrixItem max = null;

				var newGroup = new PDDomain(channel.Number, channel);

				if (filtered.Length > 0)
				{
					var mxs = -1;
					var mys = -1;
					// When the builder reports negative coordinates, max stays null and this pass
					// adds nothing.
					var matrix = filtered.BuildMatrix(25, channel, out mxs, out mys);

					if (mxs >= 0 && mys >= 0)
					{
						// A fresh visited map for each pass; the flood fill marks cells here so
						// that each cell is collected at most once.
						var used = new bool[matrix.GetLength(0), matrix.GetLength(1)];

						max = matrix[mxs, mys];
						var group = GetArea(matrix, settings, max, max, used);
						newGroup.Add(max);
						// The start cell is never marked in used, so the flood fill can reach it
						// again from a neighbour; ExceptOne keeps it from being added twice.
						newGroup.AddRange(ExceptOne(group, max));
					}
				}

				if (max != null)
				{
					if (newGroup.Any)
					{
						var p = newGroup.AmpSum / power * 100;
						if (p > 10)
						{
							result.Add(newGroup);
							// Removing the accepted pulses makes the next pass find the strongest
							// cluster among the rest.
							filtered = filtered.Except(newGroup.Pulses).ToArray();
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}

				if (filtered.Any() == false)
				{
					break;
				}
			}

			return filtered;
		}

		public PdExpertResult Analize(IPdDevice<IComplexPulse> pulses, PdExpertSettings settings, string deviceType, List<uint> groups)
		{
			PdExpertResult result = new PdExpertResult(settings);

			var mode = _mode;

			// MatrixSum needs at least one stored matrix with items; otherwise this call falls
			// back to pulse-based Matrix processing.
			if (mode == ProcessingMode.MatrixSum)
			{
				if (pulses == null || pulses.Matrix == null || pulses.Matrix.Any(m => m.Items.Count > 0) == false)
				{
					mode = ProcessingMode.Matrix;
				}
			}

			if (pulses.Any(c => c.IsEnabled))
			{
				// Channels run concurrently and add their domains straight into the shared result.
				// Exceptions are caught per channel, so a failing channel does not stop the
				// others.
				Parallel.ForEach(pulses.Where(c => c.IsEnabled), channel =>
				{
					try
					{
						var useCurrentChannel = true;

						if (_enabledChannels != null)
						{
							if (_enabledChannels.Length > 0)
							{
								if (_enabledChannels.Contains((uint)channel.Number) == false)
								{
									useCurrentChannel = false;
								}
							}
						}

						if (useCurrentChannel)
						{
							if (mode == ProcessingMode.MatrixSum)
							{
								if (pulses.Matrix != null)
								{
									// Only the first enabled matrix with this channel number is
									// used.
									var matrix = pulses.Matrix.FirstOrDefault(m => m.Channel == channel.Number && m.IsEnabled);

									if (matrix != null && CanUsePdMatrix(matrix))
									{
										var converted = TransferMatrix.Convert(matrix, 256, 128, true);

										if (converted != null)
										{
											// The power starts as null and is filled by the first
											// call that is allowed to set it. With a 256-column
											// split, it is taken from the whole matrix first, so both
											// halves are scaled against one total instead of each
											// against its own.
											var power = default(double?);
											if (settings.SplitMode == HalfSplitMode.SplitInto256colums && channel.IsHF == false)
											{
												power = PDMatrix.Convert(converted, null).TotalPowerUnfiltered;
												// Each half is analysed with isSourcePower false, so
												// the whole-matrix power set above is not
												// overwritten.
												var splits = converted.SplitIntoHalf(true);

												foreach (var item in splits)
												{
													var group = this.AnalyseTransferMatrix(settings, deviceType, groups, channel, item, true, ref power, false);
													if (group != null)
													{
														result.AddDomain(channel.Number, group);
													}
												}
											}
											else
											{
												// Without splitting, power is still null and
												// isSourcePower is true, so the call fills it from
												// its own converted matrix.
												var group = this.AnalyseTransferMatrix(settings, deviceType, groups, channel, converted, true, ref power, true);
												if (group != null)
												{
													result.AddDomain(channel.Number, group);
												}
											}
										}
									}
								}
							}
							else
							{
								// Matrix mode first treats all usable pulses of the channel as one
								// domain. UseFilters selects pulses by CanUsePulse; otherwise only
								// Void pulses are dropped.
								var newGroup = new PDDomain(channel.Number, channel, UseFilters ? channel.Where(p => p.CanUsePulse()) : channel.Where(p => p.FilterState != FilterState.Void));

								AnalyseSingleDomain(settings, deviceType, groups, result, channel, newGroup);

								// The channel is split into smaller domains only when the
								// whole-channel domain shows no major defect. The cluster method
								// runs only when none of the split domains shows one either.
								if (newGroup.DefectDescription.Any(dd => dd.Items.Any(d => d.IsMajorDefect)) == false)
								{
									var doms = ProcessChannel(channel, settings, UseFilters);
									foreach (var g in doms)
									{
										AnalyseSingleDomain(settings, deviceType, groups, result, channel, g);
									}

									if (doms.SelectMany(g => g.DefectDescription).Any(dd => dd.Items.Any(d => d.IsMajorDefect)) == false)
									{
										StartClusterMethod(doms);
									}
								}
							}
						}
					}
					catch (Exception exc)
					{
						// OutDebugMessage has an empty body, so the exception is dropped; domains
						// already added for this channel stay in the result.
						OutDebugMessage(exc);
					}
				});
			}

			return result;
		}

		/// <summary>
		/// Returns null for a null source or for one that CanProcess rejects. Otherwise it wraps
		/// the PD matrix, converted with the given power, in a domain for the channel.
		/// </summary>
		public PDDomain ConvertTransferMatrix(TransferMatrix source, IPdChannel<IComplexPulse> channel, double? power)
		{
			var list = new List<PDDomain>();

			if (source == null) return null;

			if (source.CanProcess())
			{
				var converted = PDMatrix.Convert(source, power);

				return new PDDomain(channel.Number, channel, converted);
			}

			return null;
		}

		/// <summary>
		/// Single-domain entry that passes no device type or rule groups and takes the equipment
		/// type from settings. If no result holds a major defect, StartClusterMethod may append a
		/// repetitive-defect entry to group.DefectDescription, which is not the returned list.
		/// </summary>
		public List<DefectDiagnosticResult> Analize(PDDomain group, PdExpertSettings settings, bool useShift, ExpertUsage usage = ExpertUsage.All)
		{
			var results = this.Analize(group, settings, null, null, useShift, settings.CurrentEquipmentType);

			if (results.Any(dd => dd.Items.Any(d => d.IsMajorDefect)) == false)
			{
				StartClusterMethod(group);
			}

			return results;
		}

		/// <summary>
		/// Eight neighbour offsets (dx, dy), walking round a cell in order and starting at the (-1,
		/// -1) diagonal.
		/// </summary>
		static int[][] directions = new int[][]
		{
			new int[]{ -1, -1 },
			new int[]{ -1,0 },
			new int[]{ -1,1 },
			new int[]{ 0,1 },
			new int[]{1,1 },
			new int[]{ 1,0 },
			new int[]{ 1,-1 },
			new int[]{ 0,-1 },
		};

		/// <summary>
		/// Depth-first flood fill: yields each fitting neighbour of center and recurses into it
		/// before moving to the next neighbour. Fit is always judged against max, not against the
		/// current cell, so the area spreads over connected cells that are strong relative to the
		/// peak. Enumeration is lazy, so cells are marked used only as the caller iterates.
		/// </summary>
		static IEnumerable<PulseMatrixItem> GetArea(PulseMatrixItem[,] matrix, PdExpertSettings settings, PulseMatrixItem center, PulseMatrixItem max, bool[,] used)
		{
			var surroundings = GetSurround(matrix, center.X, center.Y, matrix.GetLength(0), matrix.GetLength(1), used)
				.Where(s => MatrixItemFits(settings, max, s));

			foreach (var item in surroundings)
			{
				yield return item;

				foreach (var innerItem in GetArea(matrix, settings, item, max, used))
				{
					yield return innerItem;
				}
			}
		}

		/// <summary>
		/// Yields the in-bounds, non-null neighbours not yet visited, marking each probed cell as
		/// it goes.
		/// </summary>
		static IEnumerable<PulseMatrixItem> GetSurround(PulseMatrixItem[,] matrix, int x, int y, int xl, int yl, bool[,] used)
		{
			for (int i = 0; i < directions.Length; i++)
			{
				if (TryGetNeighbour(matrix, x + directions[i][0], y + directions[i][1], xl, yl, out var item, used))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// A cell fits only if both its Count and its AmpSum ratio to the peak cell, times 100,
		/// exceed 5. The comparison is strict, so a ratio of exactly 5 percent is rejected.
		/// </summary>
		static bool MatrixItemFits(PdExpertSettings settings, PulseMatrixItem max, PulseMatrixItem next)
		{
			if ((next.Count / max.Count) * 100 > 5 == false)
			{
				return false;
			}

			if ((next.AmpSum / max.AmpSum) * 100 > 5 == false)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Cells are marked used before the null check and before the caller's fit test, so empty
		/// or rejected cells are never revisited. Out-of-range coordinates are rejected without
		/// touching used.
		/// </summary>
		static bool TryGetNeighbour(PulseMatrixItem[,] matrix, int x, int y, int xl, int yl, out PulseMatrixItem item, bool[,] used)
		{
			item = null;

			if (x >= 0 && y >= 0 && x <= (xl - 1) && y <= (yl - 1))
			{
				if (used[x, y] == false)
				{
					used[x, y] = true;
					item = matrix[x, y];
					if (item != null)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Adds the domain to the result before analysing it, so the domain appears even if the
		/// analysis throws. The triple-shift analysis runs only for channels listed in
		/// TripeShiftChannels.
		/// </summary>
		private void AnalyseSingleDomain(PdExpertSettings settings, string deviceType, List<uint> groups, PdExpertResult result, PdChannel<IComplexPulse> channel, PDDomain newGroup)
		{
			try
			{
				result.AddDomain(channel.Number, newGroup);

				var descr = this.Analize(newGroup, settings, deviceType, groups, settings.TripeShiftChannels.Contains((uint)channel.Number), settings.CurrentEquipmentType);
				newGroup.DefectDescription = descr;
			}
			catch (Exception exc)
			{
				OutDebugMessage(exc);
			}
		}

		/// <summary>
		/// Returns null if CanProcess rejects the matrix. Otherwise it converts the matrix with the
		/// supplied power and, when isSourcePower is true, writes the converted matrix's unfiltered
		/// total back through the ref. useDefaultPdRuleOnly skips rule analysis and leaves an empty
		/// diagnosis.
		/// </summary>
		public PDDomain AnalyseTransferMatrix(PdExpertSettings settings, string deviceType, List<uint> groups, PdChannel<IComplexPulse> channel, TransferMatrix trensferMatrix, bool postProcess, ref double? totalPowerUnfiltered, bool isSourcePower, ExpertUsage usage = ExpertUsage.All, bool useDefaultPdRuleOnly = false)
		{
			if (trensferMatrix.CanProcess() == false) return null;

			var pdMatrix = PDMatrix.Convert(trensferMatrix, totalPowerUnfiltered);
			if (isSourcePower)
			{
				totalPowerUnfiltered = pdMatrix.TotalPowerUnfiltered;
			}

			var group = new PDDomain(channel.Number, channel, pdMatrix);

			List<DefectDiagnosticResult> diag = null;
			if (useDefaultPdRuleOnly)
			{
				diag = new List<DefectDiagnosticResult>();
			}
			else
			{
				diag = Analize(group, settings, deviceType, groups, settings.TripeShiftChannels.Contains((uint)channel.Number), settings.CurrentEquipmentType);
			}

			group.DefectDescription = diag;

			// With postProcess and no major defect, the domain is rebuilt before the cluster
			// method runs: from the same matrix in default-rule-only mode, or from the parent
			// matrix when this one is a partial pattern. diag is not copied onto a rebuilt domain.
			if (postProcess)
			{
				if (diag.Any(dd => dd.Items.Any(d => d.IsMajorDefect)) == false)
				{
					if (useDefaultPdRuleOnly)
					{
						pdMatrix = PDMatrix.Convert(trensferMatrix, totalPowerUnfiltered);
						if (isSourcePower)
						{
							totalPowerUnfiltered = pdMatrix.TotalPowerUnfiltered;
						}

						group = new PDDomain(channel.Number, channel, pdMatrix);
					}
					else
					{
						if (trensferMatrix.IsPartialPattern && trensferMatrix.Parent != null)
						{
							pdMatrix = PDMatrix.Convert(trensferMatrix.Parent, totalPowerUnfiltered);
							if (isSourcePower)
							{
								totalPowerUnfiltered = pdMatrix.TotalPowerUnfiltered;
							}

							group = new PDDomain(channel.Number, channel, pdMatrix);
						}
					}

					StartClusterMethod(group);
				}
			}

			return group;
		}

		static void StartClusterMethod(params PDDomain[] channelGroups)
		{
			StartClusterMethod(channelGroups.AsEnumerable());
		}

		/// <summary>
		/// The zone centre is 90 minus shift plus add, wrapped into 0..360, and the range spans
		/// diff on either side. Example: shift 100, add 0 and diff 30 give centre 350 and range 320
		/// to 20, so a range may wrap past 0.
		/// </summary>
		static PdRange GetRange(double shift, double add, double diff)
		{
			var p = (-shift + add + 90) % 360;
			if (p < 0) p += 360;

			return new PdRange(GetPhase(p - diff), GetPhase(p + diff));
		}

		/// <summary>
		/// C# % keeps the sign of the dividend, so negative results are lifted by 360; for example,
		/// -30 becomes 330.
		/// </summary>
		static double GetPhase(double value)
		{
			var r = value % 360;
			if (r < 0) r += 360;
			return r;
		}

		/// <summary>
		/// Gives the built-in repetitive defect, with power and reliability 100 and an undefined
		/// phase, to the first group that DefaultPDRule accepts, then stops. At most one group per
		/// call receives it. A group that throws is skipped and the next one is tried.
		/// </summary>
		static void StartClusterMethod(IEnumerable<PDDomain> channelGroups)
		{
			foreach (PDDomain group in channelGroups)
			{
				try
				{
					double shift;
					if (DefaultPDRule.IsPartialDischarge(group, out shift))
					{
						var defDesc = new DefectDiagnosticResult(group);

						var defect = CreateRepetitiveDefect(shift);
						defDesc.Items.Add(new DefectDiagnosticResult.RuleDefectResult(new PdDefectPair { Calculation = defect, Description = defect }, new DefectParameters(defect))
						{
							DefectPower = 100,
							DefectReliability = 100,
							IsDefect = true,
							IsPhaseUndefined = true
						});

						group.DefectDescription.Add(defDesc);

						break;
					}
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// int.MaxValue is the id that CreateRepetitiveDefect uses, so that id rebuilds the
		/// built-in defect at shift 0. An id not found in settings yields a bare Light defect
		/// carrying only that id.
		/// </summary>
		public static PdDefect DefectById(PdExpertSettings settings, int id)
        {
			if (id == int.MaxValue)
			{
				return CreateRepetitiveDefect(0);
			}
            else
            {
				var result = settings.Defects.FirstOrDefault(d => d.Id == id);
				if (result == null)
                {
					return new PdDefect
                    {					
						Id = id,
						Severity = PdDefectSeverity.Light
					};
                }

				return result;
			}
		}

		/// <summary>
		/// Builds four phase zones. Zones 0 and 1 are centred at 90 minus shift with half-widths 30
		/// and 45; zones 2 and 3 are centred 180 degrees further with the same widths. With shift 0
		/// this gives 60-120, 45-135, 240-300 and 225-315.
		/// </summary>
		public static PdDefect CreateRepetitiveDefect(double shift)
		{
			var result = new PdDefect
			{
				Id = int.MaxValue,
				Severity = PdDefectSeverity.Light,
				Name = defaultDefectName,
				Description = defaultDefectDescription,
			};

			result.Zones[0].PhaseRange = GetRange(shift, 0, 30);
			result.Zones[1].PhaseRange = GetRange(shift, 0, 45);

			result.Zones[2].PhaseRange = GetRange(shift, 180, 30);
			result.Zones[3].PhaseRange = GetRange(shift, 180, 45);

			return result;
		}

		/// <summary>
		/// Without useShift the domain is analysed once. With it, up to three passes run, labelled
		/// 0, 120 and 240: the first uses the matrix's current shift, and the matrix moves 120
		/// further after each pass. The loop stops at the first pass with a dangerous defect. Only
		/// one pass is kept: the first with a dangerous defect, else the first with any defect,
		/// else none, which leaves an empty list.
		/// </summary>
		private List<DefectDiagnosticResult> Analize(PDDomain group, PdExpertSettings settings, string deviceType, List<uint> groups, bool useShift, GeneralEquipmentType equipmentType)
		{
			var res = new List<DefectDiagnosticResult>();
			if (useShift)
			{
				lock (_lock)
				{
					var a = group.AdditionalShift;
					var shf = 0;
					try
					{
						for (int i = 0; i < 3; i++)
						{
							var diag = AnalizeOne(group, settings, deviceType, groups, equipmentType);
							diag.Shift = (CommonDomainShift)shf;
							res.Add(diag);
							shf += 120;
							switch (_mode)
							{
								default:
									group.Matrix.Shift = shf;
									break;
							}

							if (diag.Items.Any(d => d.IsDangerousDefect))
							{
								break;
							}
						}

						var ones = res.FirstOrDefault(one => one.Items.Any(d => d.IsDangerousDefect));
						var twos = res.FirstOrDefault(one => one.Items.Any(d => d.IsDangerousDefect));
						var threes = res.FirstOrDefault(one => one.Items.Any(d => d.IsDefect));

						if (ones != null)
						{
							res.Clear();
							res.Add(ones);
						}
						else if (twos != null)
						{
							res.Clear();
							res.Add(twos);
						}
						else if (threes != null)
						{
							res.Clear();
							res.Add(threes);
						}
						else
						{
							res.Clear();
						}
					}
					finally
					{
						// Resets Shift to 0 even when an exception escapes; shf is already 120
						// after the first pass completes.
						if (shf != 0)
						{
							group.Matrix.Shift = 0;
						}
					}
				}
			}
			else
			{
				res.Add(AnalizeOne(group, settings, deviceType, groups, equipmentType));
			}
			return res;
		}

		/// <summary>
		/// Builds the list of calculation and description pairs. Defects with Inherit set come
		/// first, so when an inheriting defect claims its base, the base id is recorded in added
		/// and the base is skipped when reached on its own. Defects without a base or not usable on
		/// this HF or non-HF source are dropped, as is a source whose id already appears as a
		/// listed description.
		/// </summary>
		private static List<PdDefectPair> FilterDefects(PdExpertSettings settings, bool isHf, ChannelPhase phase, GeneralEquipmentType equipmentType)
		{
			var res = new List<PdDefectPair>();

			var added = new List<int>();		

			foreach (var source in settings.Defects.OrderByDescending(i=>i.Inherit.HasValue))
			{
				if (added.Contains(source.Id))
				{
					continue;
				}
					
				var pair = new PdDefectPair { Calculation = source.GetBaseDefect(settings.Defects) };
				if (pair.Calculation == null)
				{
					continue;
				}

				if (pair.Calculation.CanUseOnSource(isHf) == false)
				{
					continue;
				}
					
				if (source.Id != pair.Calculation.Id)
				{
					// For an inheriting defect, SelectOne chooses the description from the source
					// and its base for the current equipment type, while the calculation comes
					// from the base.
					pair.Description = PdDefect.SelectOne(equipmentType, source, pair.Calculation);

					if (pair.IsInherited)
					{
						added.Add(pair.Calculation.Id);
					}
				}
				else
				{
					pair.Description = pair.Calculation;
				}

				// A rule restricted to equipment types is dropped unless it lists the current type
				// or Any. An Any current type accepts every rule.
				if (equipmentType != GeneralEquipmentType.Any)
				{
					if (pair.Description.EquipmentTypes != null && pair.Description.EquipmentTypes.Count > 0)
					{
						if (pair.Description.EquipmentTypes.Contains(GeneralEquipmentType.Any) == false)
						{
							if (pair.Description.EquipmentTypes.Contains(equipmentType) == false)
							{
								continue;
							}
						}
					}
				}

				if (res.Any(i => i.Description.Id == source.Id))
				{
					continue;
				}
				else
				{
					res.Add(pair);
				}
			}

			return res;
		}

		/// <summary>
		/// Scores every filtered pair against the domain, skipping rules whose AllowedChannels list
		/// is non-empty and lacks this channel. An exception ends the loop silently and returns the
		/// items collected so far.
		/// </summary>
		private DefectDiagnosticResult AnalizeOne(PDDomain group, PdExpertSettings settings, string deviceType, List<uint> groups, GeneralEquipmentType equipmentType)
		{
			var res = new DefectDiagnosticResult(group);
			try
			{
				foreach (var pair in FilterDefects(settings, group.Owner.IsHF, group.Owner.ChannelPhase, equipmentType))
				{
					var def = pair.Calculation;
					if (def.AllowedChannels.Count > 0)
					{
						if (def.AllowedChannels.Contains((uint)group.Channel) == false)
						{
							continue;
						}
					}
					// A nonzero PhaseShift moves the matrix temporarily: with Shift 120 and
					// PhaseShift 30 the rule is scored at 90, and the finally block puts Shift
					// back to 120.
					if(pair.Description.PhaseShift == 0)
                    {
						var result = AnalizeOneDefect(group, deviceType, groups, pair);
						res.Items.Add(result);
					}
                    else
                    {
						var shf = (int)group.Matrix.Shift;
						try
						{
							group.Matrix.Shift = shf - pair.Description.PhaseShift;
							var result = AnalizeOneDefect(group, deviceType, groups, pair);
							res.Items.Add(result);
						}
						finally
						{
							group.Matrix.Shift = shf;
						}
					}
				}
			}
			catch (Exception)
			{ }

			return res;
		}

		/// <summary>
		/// Rule outcomes are pooled by relation across all rule groups. Every And and InnerAnd rule
		/// must pass, at least one Or and one InnerOr rule must pass, and a relation with no rules
		/// counts as passed. Example: And rules that pass twice, with Or rules that fail then pass,
		/// give a defect if the spectrum check holds.
		/// </summary>
		private DefectDiagnosticResult.RuleDefectResult AnalizeOneDefect(PDDomain group, string deviceType, List<uint> groups, PdDefectPair pair)
		{
			var param = pair.Calculation.GetParameters(group, _mode);
			var result = new DefectDiagnosticResult.RuleDefectResult(pair, param);

			var passedRules = new List<KeyValuePair<RuleGroupRelation, bool>>();

			// If the condition check fails, no rule is evaluated, so every relation stays true and
			// IsDefect depends only on the spectrum check.
			if (pair.Calculation.CalculateAndCheckConditions(param))
			{
				foreach (var g in pair.Calculation.RuleGroups)
				{
					foreach (var r in g.Rules)
					{
						var res = r.Passes(param.Items, deviceType, groups);
						if (res)
						{
							result.PassedRules.Add(r);
							passedRules.Add(new KeyValuePair<RuleGroupRelation, bool>(g.Relation, true));
						}
						else
						{
							result.MissedRules.Add(r);
							passedRules.Add(new KeyValuePair<RuleGroupRelation, bool>(g.Relation, false));
						}
					}
				}
			}

			// Rules that need a spectrum check also require a 50 or 100 Hz component in the
			// parameters.
			var freqRes = pair.Calculation.SpectrumCheckNeeded ? param.Contains50Or100HzComponent : true;

			var and = true;
			var innerAnd = true;
			var or = true;
			var innerOr = true;

			if (passedRules.Any(i => i.Key == RuleGroupRelation.And))
			{
				and = passedRules.Where(i => i.Key == RuleGroupRelation.And).Any(i => i.Value == false) == false;
			}

			if (passedRules.Any(i => i.Key == RuleGroupRelation.InnerAnd))
			{
				innerAnd = passedRules.Where(i => i.Key == RuleGroupRelation.InnerAnd).Any(i => i.Value == false) == false;
			}

			if (passedRules.Any(i => i.Key == RuleGroupRelation.Or))
			{
				or = passedRules.Where(i => i.Key == RuleGroupRelation.Or).Any(i => i.Value == true);
			}

			if (passedRules.Any(i => i.Key == RuleGroupRelation.InnerOr))
			{
				innerOr = passedRules.Where(i => i.Key == RuleGroupRelation.InnerOr).Any(i => i.Value == true);
			}

			result.IsDefect = and && innerAnd && or && innerOr && freqRes;
			if (result.IsDefect)
			{
				// Power and reliability are computed only for a detected defect and are capped at
				// 100.
				result.DefectPower = Math.Min(pair.Calculation.DefectPower.Calculate(param.Items), 100);
				result.DefectReliability = Math.Min(pair.Calculation.DefectReliability.Calculate(param.Items), 100);
			}

			return result;
		}

		void OutDebugMessage(Exception exc)
		{
		}

		/// <summary>
		/// Lazily yields every element that compares unequal to item under the != operator.
		/// </summary>
		private static IEnumerable<PulseMatrixItem> ExceptOne(IEnumerable<PulseMatrixItem> items, PulseMatrixItem item)
		{
			foreach (var it in items)
			{
				if (it != item)
					yield return it;
			}
		}

		/// <summary>
		/// Returns the device unchanged.
		/// </summary>
		private IPdDevice<IComplexPulse> ApplyRelationFilters(IPdDevice<IComplexPulse> source)
		{
			return source;
		}
	}
}
