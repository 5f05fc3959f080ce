using PDUnit.Communication.Data;
using System.Collections;
using System.Threading.Tasks;

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Can load child nodes for the <see cref="StructuralNode"/>.
    /// </summary>
    public interface INodeChildrenLoader
    {
        /// <summary>
        /// Loads (asynchronously) child nodes for the specified node.
        /// </summary>
        Task<IEnumerable> LoadNodeChildrenAsync(StructuralNode node);
    }
}
