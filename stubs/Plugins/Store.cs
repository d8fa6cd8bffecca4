// Stand-in for Unity IAP (UnityEngine.Purchasing): the store controller's product data that the
// game reads. It only holds what it is built with; there is no billing.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        public ProductCollection(IEnumerable<Product> products)
        {
            all = new List<Product>(products);
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.id == id);
        }
    }

    public class Product
    {
        internal readonly string id;

        public Product(string id, ProductMetadata metadata)
        {
            this.id = id;
            this.metadata = metadata;
        }

        public ProductMetadata metadata { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }
}
