/*
 * Models the downloaded product list. ProductInfo is one offered package with its version and
 * download path. UpdateInfo holds the list and returns the first entry matching either a key or an
 * id and key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UpdateInstaller
{
    public class ProductInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public string Path { get; set; }

        public string Key { get; set; }

        public string Date { get; set; }

        public string Crc { get; set; }

        public int Size { get; set; }
    }

    public class UpdateInfo
    {
        private List<ProductInfo> _products = new List<ProductInfo>();

        public List<ProductInfo> Products { get => _products; set => _products = value; }

        /// <summary>
        /// Keys must match exactly, including case; null is returned when nothing matches.
        /// </summary>
        public ProductInfo GetProduct(string key) => _products.FirstOrDefault(p => p.Key == key);

        /// <summary>
        /// The id is parsed for each entry compared. A malformed id therefore throws once the list
        /// has an entry, but an empty list simply gives null.
        /// </summary>
        public ProductInfo GetProduct(string id, string key) => _products.FirstOrDefault(p => p.Id == Guid.Parse(id) && p.Key == key);

        public ProductInfo GetProduct(Guid id, string key) => _products.FirstOrDefault(p => p.Id == id && p.Key == key);
    }
}
