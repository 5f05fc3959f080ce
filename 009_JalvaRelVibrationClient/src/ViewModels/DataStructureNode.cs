using JalvaRel.Vibration.Data.Api;

namespace JalvaRel.Vibration.Client.ViewModels
{
    /// <summary>
    /// A node of the structure tree as the pages show it, with the node it was reached from.
    /// </summary>
    public class DataStructureNode
    {
        public DataStructureNode(DataStructureNode parent, VNodeJson node)
        {
            Parent = parent;
            Node = node;
        }

        public DataStructureNode Parent { get; }
        public VNodeJson Node { get; }
        public string Name => Node.Name;

        /// <summary>
        /// A node with children opens as a level; one without opens its schematic.
        /// </summary>
        public bool CanExpand => Node.Children.Count > 0;
    }
}
