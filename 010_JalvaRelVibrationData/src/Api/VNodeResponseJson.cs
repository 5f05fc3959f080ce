/*
 * Tree reply holding the root nodes. AllNodes flattens every root's subtree in order, and Find
 * searches the roots one by one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Web;

namespace JalvaRel.Vibration.Data.Api
{
    public class VNodeResponseJson: VBaseResponseJson
    {
        [JsonPropertyName("nodes")]
        public List<VNodeJson> Nodes { get; set; } = new List<VNodeJson>();

        public IEnumerable<VNodeJson> AllNodes()
        {
            return Nodes.SelectMany(n => n.All());
        }

        /// <summary>
        /// The parent is null both on a miss and when the match is itself a root.
        /// </summary>
        public VNodeJson Find(long id, out VNodeJson parent)
        {
            parent = null;
            foreach (var node in Nodes)
            {
                var model = node.Find(id, ref parent);
                if (model != null) return model;
            }
            return null;
        }
    }
}
