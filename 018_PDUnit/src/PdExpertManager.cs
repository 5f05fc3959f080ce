using JalvaRel.PdExpert;
using Xamarin.Forms;

namespace PDUnit
{
    /// <summary>
    /// The app's PD expert: its settings come from the platform's assets (IFileSystemHelper.LoadSettings).
    /// </summary>
    public static class PdExpertManager
    {
        private static PdExpertResultProvider _provider;

        public static PdExpertResultProvider Provider
        {
            get
            {
                if (_provider == null)
                {
                    PdExpertSettings settings = null;
                    try
                    {
                        settings = DependencyService.Get<IFileSystemHelper>()?.LoadSettings();
                    }
                    catch
                    {
                    }
                    _provider = new PdExpertResultProvider(settings ?? new PdExpertSettings());
                }
                return _provider;
            }
            set => _provider = value;
        }
    }
}
