/*
 * A folder-tree node with its data sources and child nodes, plus helpers that walk the tree and
 * look up tags. All and Find recurse through Children depth first. FindTag, TagCanBeWith and
 * GetUniqueTagKeys use only this node's own data sources and build on each other; the last drops
 * requested keys whose companion key is also requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VNodeJson
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("datasources")]
        public List<VDatasourceJson> Datasources { get; set; } = new List<VDatasourceJson>();

        public List<VNodeJson> Children { get; set; } = new List<VNodeJson>();

        /// <summary>
        /// Yields this node, then each child's subtree in order: a root with children A (holding
        /// A1) and B yields root, A, A1, B.
        /// </summary>
        public IEnumerable<VNodeJson> All()
        {
            yield return this;
            foreach (var child in Children.SelectMany(n => n.All()))
                yield return child;
        }

        /// <summary>
        /// On a match, parent receives the node whose Children held it, or null when the match is
        /// the starting node. When nothing matches, parent is left as passed.
        /// </summary>
        public VNodeJson Find(long id, ref VNodeJson parent, VNodeJson current = null)
        {
            if (Id == id)
            {
                parent = current;
                return this;
            }

            foreach (var node in Children)
            {
                var item = node.Find(id, ref parent, this);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        public static List<VNodeJson> ParseNodes(byte[] bytes)
        {
            return JSonTools.ParseAsJson<List<VNodeJson>>(bytes);
        }

        public HashSet<string> TagCanBeWith(string tagKey)
        {
            var result = new HashSet<string>();
            if(FindTag(tagKey, out VTagJson tag, out var ds))
            {
                foreach (var item in tag.GetWith())
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// The parameters sequence is enumerated again for every key, so it must be repeatable.
        /// Example: with keys a and b where tag a lists b as a companion, a is dropped, and b is
        /// kept unless it lists a.
        /// </summary>
        public IEnumerable<string> GetUniqueTagKeys(IEnumerable<string> parameters)
        {
            foreach(var key in parameters)
            {
                var with = TagCanBeWith(key);
                if(with.Count==0)
                    yield return key;
                else
                {
                    if(with.Intersect(parameters).Count()==0)
                        yield return key;
                }
            }
        }

        /// <summary>
        /// Takes the first tag with this key, scanning data sources and their tags in list order;
        /// both outs are null on false.
        /// </summary>
        public bool FindTag(string key, out VTagJson tag, out VDatasourceJson dataset)
        {
            tag = null;
            dataset = null;

            foreach (var ds in Datasources)
            {
                foreach (var t in ds.Tags)
                {
                    if (t.Key == key)
                    {
                        tag = t;
                        dataset = ds;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
