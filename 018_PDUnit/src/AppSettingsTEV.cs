namespace PDUnit
{
    /// <summary>
    /// TEV measurement settings: the plot scale (dBmV).
    /// </summary>
    public class AppSettingsTEV : AppSettingsBase
    {
        private ScaleSettings _scale = new ScaleSettings { Min = -20, Max = 80 };
        public ScaleSettings Scale { get { return _scale; } set { _scale = value; OnPropertyChanged(nameof(Scale)); } }
    }
}
