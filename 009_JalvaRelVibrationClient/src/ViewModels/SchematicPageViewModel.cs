/*
 * Backs a schematic page. The constructor builds a title from the node and its parent. Init can
 * refresh the node's schematic from the server and then always loads the local copy. Setting
 * IsOnline also raises a change notice for IsOffline, which is derived from it.
 */
using JalvaRel.Vibration.Data.Api;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Client.ViewModels
{
    public class SchematicPageViewModel:BaseViewModel
    {
        private VShematicJson _schematic;
        private bool _isOnline = false;

        public SchematicPageViewModel(DataStructureNode node, ApiControllerContext context)
        {
            Context = context;
            Node = node;
            // A root node shows only its own name, or an empty title if that name is null. Any
            // other node shows "ParentName/NodeName".
            if (node.Parent == null)
            {
                Title = (Node.Name ?? "");
            }
            else Title = Node.Parent.Name + "/"  + Node.Name;
        }

        public ApiControllerContext Context { get; }
        public DataStructureNode Node { get; set; }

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
        public bool IsInitialized { get; set; }
        public VShematicJson Schematic { get => _schematic; set { _schematic = value; OnPropertyChanged(nameof(Schematic)); } }

        public async Task Init()
        {
            try
            {
                IsBusy = true;
                IsInitialized = false;
                // Sync runs only when the context is online and IsUp reports true. Otherwise
                // IsOnline keeps its previous value, false by default, and only the local copy is
                // loaded.
                if (Context.Online == true)
                {
                    IsOnline = await ApiController.Current.Client.IsUp();
                    if (IsOnline)
                    {
                        await ApiController.Current.SyncSchematic(Node.Node.Id);
                    }
                }
                // This load runs even offline. If any await throws, IsInitialized stays false,
                // while the finally block still clears IsBusy.
                Schematic = await ApiController.Current.LoadLocalSchematic(Node.Node.Id);
                IsInitialized = true;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
