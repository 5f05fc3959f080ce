/*
 * Holds the values computed for one defect across zones and lets rules read them by ParameterType.
 * DefectParameters keeps the defect, the spectrum component it targets, and an array of Parameter
 * entries, each storing one zone's totals, counts and power-centre data. The Parameter indexer
 * maps each ParameterType to its stored value. GetParameterName maps the same types to localized
 * display strings from resources.
 */
using JalvaRel.PdExpert.Properties;

namespace JalvaRel.PdExpert
{
	public sealed class DefectParameters
	{
		/// <summary>
		/// Starts as four empty slots; the setter may swap in an array of any length, so readers
		/// should not assume four filled entries.
		/// </summary>
		private Parameter[] _items = new Parameter[4];
		public DefectParameters(PdDefect defect)
		{
			Defect = defect;
		}
		/// <summary>
		/// Settable only inside the assembly, so the targeted component is fixed by this library's
		/// own code.
		/// </summary>
		public SpectrumComponent Component { get; internal set; }

		/// <summary>
		/// True for the 50 Hz, 100 Hz and either-of components; any other component value gives
		/// false.
		/// </summary>
		public bool Contains50Or100HzComponent
		{
			get
			{
				switch (Component)
				{
					case SpectrumComponent.Component50Hz:
					case SpectrumComponent.AnyOf50Or100Hz:
					case SpectrumComponent.Component100Hz:
						return true;
					default:
						return false;
				}
			}
		}

		public PdDefect Defect { get; private set; }
		
		public Parameter[] Items
		{
			get
			{
				return _items;
			}
			set
			{
				_items = value;
			}
		}

		/// <summary>
		/// Gives the localized label shown for a parameter type; types without a case fall back to
		/// the enum member's name via ToString, so new types still get a readable label.
		/// </summary>
		public static string GetParameterName(ParameterType type)
		{
			switch (type)
			{
				case ParameterType.TotalIn_0_2:
					return Resources.PDP_FullZonePower;
				case ParameterType.TotalIn_1_3:
					return Resources.PDP_FullZonePower2;
				case ParameterType.Count:
					return Resources.PDP_ZonePulses;
				case ParameterType.AmpPowerCenter:
					return Resources.PDP_AmpPowCenter;
				case ParameterType.Q02:
					return Resources.PDP_Amp;
				case ParameterType.PhasePowerCenter:
					return Resources.PDP_PhasePowCenter;
				case ParameterType.Power:
					return Resources.PDP_Power;
				case ParameterType.TotalCount:
					return Resources.PDP_TotalPulses;
				case ParameterType.TotalPower:
					return Resources.PDP_TotalPower;
				case ParameterType.P15Cm:
					return Resources.PDP_Power15_All;
				case ParameterType.P15CMz0:
					return Resources.PDP_Power15_1;
				case ParameterType.P15CMz1:
					return Resources.PDP_Power15_2;
				case ParameterType.P15CMz2:
					return Resources.PDP_Power15_3;
				case ParameterType.P15CMz3:
					return Resources.PDP_Power15_4;
				case ParameterType.AC1:
					return Resources.PDP_AmpPowCenter1;
				case ParameterType.PC1:
					return Resources.PDP_PhasePowCenter1;
				case ParameterType.PWCM1:
					return Resources.PDP_POWER_1_4;
				case ParameterType.AC2:
					return Resources.PDP_AmpPowCenter2;
				case ParameterType.PC2:
					return Resources.PDP_PhasePowCenter2;
				case ParameterType.PWCM2:
					return Resources.PDP_POWER_2_4;
				case ParameterType.AC3:
					return Resources.PDP_AmpPowCenter3;
				case ParameterType.PC3:
					return Resources.PDP_PhasePowCenter3;
				case ParameterType.PWCM3:
					return Resources.PDP_POWER_3_4;
				case ParameterType.AC4:
					return Resources.PDP_AmpPowCenter4;
				case ParameterType.PC4:
					return Resources.PDP_PhasePowCenter4;
				case ParameterType.PWCM4:
					return Resources.PDP_POWER_4_4;
				case ParameterType.Group_Freq:
					return Resources.PDP_Group_Freq;
				default:
					return type.ToString();
			}
		}
		/// <summary>
		/// One zone's values; ZoneId is fixed at construction while every measured value stays
		/// settable.
		/// </summary>
		public class Parameter
		{
			public Parameter(int zoneId)
			{
				ZoneId = zoneId;
			}

			public int ZoneId { get; private set; }

			public double TotalCount { get; set; }

			public double TotalPower { get; set; }

			public double TotalPower_0_2 { get; set; }
            public double TotalPower_1_3 { get; set; }

            public double Power { get; set; }

			public double Count { get; set; }

			public double Q02 { get; set; }

			public double Group_Freq { get; set; }

			/// <summary>
			/// Whole-zone power centre, read by the PhasePowerCenter, AmpPowerCenter and P15Cm
			/// lookups.
			/// </summary>
			public PowerCenter PowerCenter { get; set; }

			/// <summary>
			/// Four sub-zone power centres; the indexer reads slots 0 to 3 for the AC, PC, PWCM and
			/// P15CMz types.
			/// </summary>
			private PowerCenter[] _powerCenters = new PowerCenter[4];
			public PowerCenter[] PowerCenters
			{
				get
				{
					return _powerCenters;
				}
				set
				{
					_powerCenters = value;
				}
			}

			/// <summary>
			/// Read-only lookup used to feed rule variables. The numbered suffixes differ in base:
			/// AC1, PC1 and PWCM1 read slot 0, whereas P15CMz0 reads slot 0 and P15CMz3 reads slot
			/// 3. Because the zone-indexed cases reach slot 3, a replaced PowerCenters array needs
			/// at least four entries. TotalIn_0_2 and TotalIn_1_3 read the TotalPower_0_2 and
			/// TotalPower_1_3 fields.
			/// </summary>
			public double this[ParameterType type]
			{
				get
				{
					switch (type)
					{
						case ParameterType.TotalIn_0_2:
							return TotalPower_0_2;
                        case ParameterType.TotalIn_1_3:
                            return TotalPower_1_3;
                        case ParameterType.Count:
							return Count;
						case ParameterType.Q02:
							return Q02;
						case ParameterType.Power:
							return Power;
						case ParameterType.PhasePowerCenter:
							return PowerCenter.Phase;
						case ParameterType.TotalCount:
							return TotalCount;
						case ParameterType.TotalPower:
							return TotalPower;
						case ParameterType.AmpPowerCenter:
							return PowerCenter.Amp;
						case ParameterType.P15Cm:
							return PowerCenter.PowerInRange;
						case ParameterType.P15CMz0:
							return _powerCenters[0].PowerInRange;
						case ParameterType.P15CMz1:
							return _powerCenters[1].PowerInRange;
						case ParameterType.P15CMz2:
							return _powerCenters[2].PowerInRange;
						case ParameterType.P15CMz3:
							return _powerCenters[3].PowerInRange;
						case ParameterType.AC1:
							return _powerCenters[0].Amp;
						case ParameterType.PC1:
							return _powerCenters[0].Phase;
						case ParameterType.PWCM1:
							return _powerCenters[0].Power;
						case ParameterType.AC2:
							return _powerCenters[1].Amp;
						case ParameterType.PC2:
							return _powerCenters[1].Phase;
						case ParameterType.PWCM2:
							return _powerCenters[1].Power;
						case ParameterType.AC3:
							return _powerCenters[2].Amp;
						case ParameterType.PC3:
							return _powerCenters[2].Phase;
						case ParameterType.PWCM3:
							return _powerCenters[2].Power;
						case ParameterType.AC4:
							return _powerCenters[3].Amp;
						case ParameterType.PC4:
							return _powerCenters[3].Phase;
						case ParameterType.PWCM4:
							return _powerCenters[3].Power;
						case ParameterType.Group_Freq:
							return Group_Freq;
						// A type with no case here reads as 0.0 instead of throwing, so an
						// unmapped type silently contributes zero to any rule using it.
						default:
							return 0.0;
					}
				}
			}
		}
	}
}
