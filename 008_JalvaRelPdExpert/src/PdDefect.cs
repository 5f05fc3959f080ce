/*
 * Holds one defect definition that can be bound to a UI and serialized to XML: its equipment
 * types, rule groups, phase zones, spectrum-check flags, power values and an optional parent
 * defect. Property setters raise PropertyChanged, so bound views follow edits. SelectOne picks a
 * defect for an equipment type, and GetBaseDefect follows the Inherit chain by Id. GetParameters
 * reads a PDDomain's matrix to fill a DefectParameters with the spectrum component and per-zone
 * values. Clone copies only some of the state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JalvaRel.PdExpert
{
  public class PdDefect : INotifyPropertyChanged
  {
    /// <summary>
    /// Marked XmlIgnore, so it is not serialized, and it has no setter, so callers fill it in
    /// place. Clone does not copy it.
    /// </summary>
    private readonly List<uint> _allowedChannels = new List<uint>();
    private ObservableCollection<Data.GeneralEquipmentType> _equipmentTypes = new ObservableCollection<Data.GeneralEquipmentType>();
    private int _id;
    private int? _inherit;
    /// <summary>
    /// Both checks start enabled, so a new defect needs a spectrum check until one flag is cleared.
    /// </summary>
    private bool _use50HzCheck = true, _use100HzCheck = true;
    private ObservableCollection<RuleGroup> _ruleGroups = new ObservableCollection<RuleGroup>();
    private DefectPower _defectReliability = new DefectPower();
    private DefectPower _defectPower = new DefectPower();
    private string _name;
    private string _description;
    private PdDefectSeverity _severity = PdDefectSeverity.Dangerous;
    private PdDefectSource _source;
    private ObservableCollection<string> _tags = new ObservableCollection<string>();
    /// <summary>
    /// Zones 0 and 1 cover phase 0–90, and zones 2 and 3 cover 200–240. GetParameters pairs zone 0
    /// with 2 and zone 1 with 3 when it sums power.
    /// </summary>
    private PdDefectZone[] _zones = new[]
    {
      new PdDefectZone { Id = 0, PhaseRange = new PdRange(0, 90) },
      new PdDefectZone { Id = 1, PhaseRange = new PdRange(0, 90) },
      new PdDefectZone { Id = 2, PhaseRange = new PdRange(200, 240) },
      new PdDefectZone { Id = 3, PhaseRange = new PdRange(200, 240) },
    };

    private int _phaseShift;

    [XmlIgnore]
    public List<uint> AllowedChannels => _allowedChannels;

    public ObservableCollection<Data.GeneralEquipmentType> EquipmentTypes
    {
      get { return _equipmentTypes; }
      set { _equipmentTypes = value; }
    }

    /// <summary>
    /// Order of preference: an exact equipment-type match (skipped for Any), then a generic
    /// defect (no types or Any), then the first defect. Returns null for an empty array.
    /// </summary>
    public static PdDefect SelectOne(Data.GeneralEquipmentType equipmentType, params PdDefect[] defects)
    {
      // Any is skipped here and falls through to the generic search. Example: for defects
      // A{Transformer} and B{}, Transformer returns A and Cable returns B. If no type matches and
      // no defect is generic, the first defect is returned.
      if (equipmentType != Data.GeneralEquipmentType.Any)
      {
        var f = defects.FirstOrDefault(d => d.EquipmentTypes.Contains(equipmentType));
        if (f != null)
          return f;
      }

      var d0 = defects.FirstOrDefault(d => d.EquipmentTypes.Count == 0 || d.EquipmentTypes.Contains(Data.GeneralEquipmentType.Any));
      if (d0 == null)
        return defects.FirstOrDefault();
      return d0;
    }

    /// <summary>
    ///   Searches first non-inherited defect
    /// </summary>
    public PdDefect GetBaseDefect(IEnumerable<PdDefect> deffects)
    {
      // Follows Inherit recursively until it reaches a defect without Inherit. Example: C inherits
      // 2, defect 2 inherits 1, and defect 1 has none, so the result is defect 1. A defect that
      // inherits its own Id, or whose parent is not in the list, is returned as is.
      if (Inherit.HasValue)
      {
        if (Inherit.Value == Id)
          return this;
        var d = deffects.FirstOrDefault(f => f.Id == Inherit.Value);
        if (d != null) return d.GetBaseDefect(deffects);
        return this;
      }
      return this;
    }

    public bool CanUseOnSource(bool isHf)
    {
      // HF defects apply only to HF input and UHF defects only to non-HF input. Any other source
      // value applies to both.
      switch (Source)
      {
        case PdDefectSource.HF:
          return isHf;
        case PdDefectSource.UHF:
          return !isHf;
        default:
          return true;
      }
    }

    public bool Use50HzCheck
    {
      get { return _use50HzCheck; }
      set
      {
        _use50HzCheck = value;
        OnPropertyChanged("Use50HzCheck");
      }
    }

    public bool Use100HzCheck
    {
      get { return _use100HzCheck; }
      set
      {
        _use100HzCheck = value;
        OnPropertyChanged("Use100HzCheck");
      }
    }

    [XmlIgnore]
    public bool SpectrumCheckNeeded
    {
      get { return _use50HzCheck || _use100HzCheck; }
    }

    public int Id
    {
      get { return _id; }
      set
      {
        _id = value;
        OnPropertyChanged("Id");
      }
    }

    /// <summary>
    ///   If this property is !null - it's an INHERITED defect
    /// </summary>
    public int? Inherit
    {
      get { return _inherit; }
      set
      {
        // IsInheritedRule and IsBaseRule are derived from Inherit, so they are announced here as
        // well.
        _inherit = value;
        OnPropertyChanged("Inherit");
        OnPropertyChanged("IsInheritedRule");
        OnPropertyChanged("IsBaseRule");
      }
    }

    /// <summary>
    ///   If this property is true - it's an INHERITED defect
    /// </summary>
    [XmlIgnore]
    public bool IsInheritedRule
    {
      get { return Inherit.HasValue; }
    }

    [XmlIgnore]
    public bool IsBaseRule
    {
      get { return !Inherit.HasValue; }
    }

    /// <summary>
    ///   Rules, which describes defect
    /// </summary>
    public ObservableCollection<RuleGroup> RuleGroups
    {
      get { return _ruleGroups; }
      set
      {
        _ruleGroups = value;
        OnPropertyChanged("RuleGroups");
      }
    }

    /// <summary>
    ///   Reliability power, which defect get, when all rules are satisfied
    /// </summary>
    public DefectPower DefectReliability
    {
      get { return _defectReliability; }
      set
      {
        _defectReliability = value;
        OnPropertyChanged("DefectReliability");
      }
    }

    /// <summary>
    ///   Defect power - the power defect get, when all rules are satisfied
    /// </summary>
    public DefectPower DefectPower
    {
      get { return _defectPower; }
      set
      {
        _defectPower = value;
        OnPropertyChanged("DefectPower");
      }
    }

    public string Name
    {
      get { return _name; }
      set
      {
        _name = value;
        OnPropertyChanged("Name");
      }
    }

    public string Description
    {
      get { return _description; }
      set
      {
        _description = value;
        OnPropertyChanged("Description");
      }
    }

    public PdDefectSeverity Severity
    {
      get { return _severity; }
      set
      {
        _severity = value;
        OnPropertyChanged("Severity");
      }
    }

    public PdDefectSource Source
    {
      get { return _source; }
      set { _source = value; }
    }

    [XmlIgnore]
    public object Tag { get; set; }


    /// <summary>
    ///   Tags for any purposes
    /// </summary>
    public ObservableCollection<string> Tags
    {
      get { return _tags; }
      set
      {
        _tags = value;
        OnPropertyChanged("Tags");
      }
    }

    public void RefreshTags()
    {
      OnPropertyChanged("Tags");
    }

    public bool CalculateAndCheckConditions(DefectParameters parameters)
    {
      // Passes when no spectrum check is enabled. Otherwise it needs the parameters to report a 50
      // or 100 Hz component.
      return !SpectrumCheckNeeded || SpectrumCheckNeeded && parameters.Contains50Or100HzComponent;
    }

    public DefectParameters GetParameters(PDDomain group, ProcessingMode mode)
    {
      var p = new DefectParameters(this);
      double power50Hz, power100Hz;
      // With both checks on, the component is AnyOf50Or100Hz whatever the powers are. With only
      // one check on, it is set only when that frequency's power is strictly greater. Example:
      // only the 100 Hz check is on, power50 = 3 and power100 = 2, so Component stays as
      // DefectParameters set it. Equal powers also leave it unset.
      if (SpectrumCheckNeeded && group.Matrix.IsContains10050Component(out power50Hz, out power100Hz))
      {
        if (Use100HzCheck && Use50HzCheck) p.Component = SpectrumComponent.AnyOf50Or100Hz;
        else
        if (Use100HzCheck)
        {
          if (power100Hz > power50Hz) p.Component = SpectrumComponent.Component100Hz;
        }
        else
        if (Use50HzCheck && power50Hz > power100Hz) p.Component = SpectrumComponent.Component50Hz;
      }

      // Zone values are filled when the spectrum condition passes, or when the matrix has no total
      // power. Otherwise Items stay as the constructor made them.
      if (CalculateAndCheckConditions(p) || !group.Matrix.TotalPower.HasValue)
      {
        // Assigns by array index, so Items needs a slot for each zone.
        for (var z = 0; z < _zones.Length; z++)
          p.Items[z] = group.Matrix.GetParameters(_zones[z]);
        // Example: zone powers 1, 2, 3 and 4 for Ids 0–3 give power0_2 = 4 and power1_3 = 6. Every
        // item then gets both totals and the group's average frequency.
        double power0_2 = 0, power1_3 = 0;
        var zone0 = p.Items.Where(i => i.ZoneId == 0 || i.ZoneId == 2);
        if (zone0.Any()) power0_2 = zone0.Sum(i => i.Power);
        var zone1 = p.Items.Where(i => i.ZoneId == 1 || i.ZoneId == 3);
        if (zone1.Any()) power1_3 = zone1.Sum(i => i.Power);
        foreach (var param in p.Items)
        {
          param.TotalPower_0_2 = power0_2;
          param.TotalPower_1_3 = power1_3;
          param.Group_Freq = group.FreqAvg;
        }
      }

      return p;
    }


    /// <summary>
    /// Unlike most setters, this one raises no change notification.
    /// </summary>
    public PdDefectZone[] Zones
    {
      get { return _zones; }
      set { _zones = value; }
    }

    public int PhaseShift
    {
      get { return _phaseShift; }
      set
      {
        _phaseShift = value;
        OnPropertyChanged("PhaseShift");
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this,
        new PropertyChangedEventArgs(propertyName));
    }

    public override string ToString()
    {
      return Name;
    }


    public PdDefect Clone()
    {
      return new PdDefect
      {
        EquipmentTypes = new ObservableCollection<Data.GeneralEquipmentType>(_equipmentTypes),
        DefectPower = DefectPower,
        DefectReliability = DefectReliability,
        Description = Description,
        Id = Id,        
        Source = Source,
        Name = Name,
        Severity = Severity,
        Zones = Zones,
        Inherit = Inherit
      };
    }
  }
}
