using System.Collections.ObjectModel;
using JalvaRel.BLE.Mapping;

namespace JalvaRel.BLE.Gui.ViewModels
{
    /// <summary>
    /// The ViBlock's diagnosis from its last measure: condition, running time, maintenance date
    /// and the defects it found.
    /// </summary>
    public class ViBlockDiagnosticModel : BaseViewModel
    {
        /// <summary>
        /// Defect names by bit of stMeasureViBlock.defects.
        /// </summary>
        public static readonly string[] DefectKeys =
        {
            "D_RororImbalance", "D_Vert", "D_Axis", "D_Center", "D_Cross", "D_Bearing", "D_Belt", "D_Foundation",
            "D_ShaftDeform", "D_Gaps", "D_Electic", "D_Fan", "D_Gear", "D_Pump", "D_O", "D_P", "D_V"
        };

        public ViBlockDiagnosticModel(ViBlockPageViewModel parent)
        {
            Parent = parent;
        }

        public ViBlockPageViewModel Parent { get; }

        public ObservableCollection<ViBlockDefect> Defects { get; } = new ObservableCollection<ViBlockDefect>();

        public string State { get; private set; }
        public string OnlineDays { get; private set; }
        public string NextRepair { get; private set; }
        public string NoDects => Translate.Get("VB_Defects_None");
        public bool NoDectsVisible => Parent.CurrentMeasure.HasValue && Defects.Count == 0;

        public void Update()
        {
            Defects.Clear();
            if (Parent.CurrentMeasure is stMeasureViBlock m)
            {
                State = Utils.GetStateImage(m.state > (int)ThresholdState.Alarm ? ThresholdState.Undefined : (ThresholdState)m.state, false);
                OnlineDays = $"{m.online_min / 1440} {Translate.Get("Day")}";
                NextRepair = System.DateTime.Today.AddDays(m.next_repair_days).ToShortDateString();
                for (var i = 0; i < DefectKeys.Length; i++)
                {
                    if ((m.defects & (1u << i)) != 0)
                        Defects.Add(new ViBlockDefect { Title = Translate.Get(DefectKeys[i]), Image = "red.png" });
                }
            }
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(OnlineDays));
            OnPropertyChanged(nameof(NextRepair));
            OnPropertyChanged(nameof(NoDectsVisible));
        }
    }

    public class ViBlockDefect
    {
        public string Title { get; set; }
        public string Image { get; set; }
    }
}
