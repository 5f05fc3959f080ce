using JalvaRel.Vibration.Data.Api;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Client.ViewModels
{
    /// <summary>
    /// The structure tree one level at a time, showing only nodes with a tag the context can
    /// measure.
    /// </summary>
    public class DataStructurePageViewModel : BaseViewModel
    {
        private DataStructureNode _currentLevelRoot;
        private List<DataStructureNode> _currentLevel = new List<DataStructureNode>();
        private bool _isOnline = false;

        public DataStructurePageViewModel(ApiControllerContext context)
        {
            Context = context;
        }

        public ApiControllerContext Context { get; }
        public bool IsInitialized { get; private set; }

        public bool UseRemoteServer
        {
            get => ApiController.Current.Settings.UseRemoteServer;
            set
            {
                ApiController.Current.Settings.UseRemoteServer = value;
                ApiController.Current.Client.ForceLocal = !value;
                ApiController.Current.SaveSettings();
                OnPropertyChanged();
                _ = CheckOnline();
            }
        }

        public bool IsOnline
        {
            get => _isOnline;
            set
            {
                _isOnline = value;
                OnPropertyChanged(nameof(IsOnline));
                OnPropertyChanged(nameof(IsOffline));
            }
        }
        public bool IsOffline => !IsOnline;

        public DataStructureNode CurrentLevelRoot
        {
            get => _currentLevelRoot;
            set
            {
                _currentLevelRoot = value;
                OnPropertyChanged();
                CurrentLevel = value == null ? new List<DataStructureNode>()
                    : value.Node.Children.Where(IsSuitable).Select(n => new DataStructureNode(value, n)).ToList();
            }
        }

        public List<DataStructureNode> CurrentLevel
        {
            get => _currentLevel;
            private set
            {
                _currentLevel = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsEmpty));
            }
        }

        public bool IsEmpty => CurrentLevel.Count == 0;

        /// <summary>
        /// Syncs the tree when the server is up, then opens the stored tree at the level the last
        /// schematic was opened from, or at the top.
        /// </summary>
        public async Task Init()
        {
            try
            {
                IsBusy = true;
                IsInitialized = false;
                await CheckOnline();
                if (IsOnline)
                    await ApiController.Current.StrustureSync();
                var nodes = await ApiController.Current.FileService.LoadNodesAsync();
                var root = new DataStructureNode(null, new VNodeJson { Children = nodes?.Nodes ?? new List<VNodeJson>() });
                var callerId = ApiController.Current.Settings.SchematicCallerNodeId;
                CurrentLevelRoot = (callerId == null ? null : Find(root, callerId.Value)) ?? root;
                IsInitialized = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The schematic page syncs from the server only when the context says it is online.
        /// </summary>
        async Task CheckOnline()
        {
            IsOnline = await ApiController.Current.Client.IsUp();
            Context.Online = IsOnline;
        }

        bool IsSuitable(VNodeJson node)
        {
            return node.All().SelectMany(n => n.Datasources).SelectMany(s => s.Tags).Any(t => Context.CapableOf.Contains(t.Key));
        }

        static DataStructureNode Find(DataStructureNode level, long id)
        {
            if (level.Node.Id == id)
                return level;
            foreach (var child in level.Node.Children)
            {
                var found = Find(new DataStructureNode(level, child), id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
