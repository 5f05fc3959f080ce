using System.Collections.Generic;
using System.Linq;
using PDUnit.Providers;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// The registered task providers (by title and full type name) and the one selected in the
    /// stored configuration.
    /// </summary>
    public class ProviderViewModel : BaseViewModel
    {
        private ProviderInfo _selected;

        public ProviderViewModel()
        {
            All = TaskProviderManager.Providers
                .Select(p => new ProviderInfo { Name = p.GetType().FullName, Title = p.Title })
                .ToList();
            Load();
        }

        private async void Load()
        {
            var configuration = await TaskProviderManager.GetConfigurationAsync();
            Selected = All.FirstOrDefault(i => i.Name == configuration.Selected) ?? All.FirstOrDefault();
        }

        public List<ProviderInfo> All { get; }

        public ProviderInfo Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }
    }
}
