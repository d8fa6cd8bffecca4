// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store's billing. There is no store
// here: the products are those the game adds, each listed at one plain price, and every purchase
// answers unpaid at the end of the frame it was asked in, unless a test has marked that product
// paid first (Billing.MarkPaid). Nothing in the game or the host marks a product paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(new ProductDefinition(id), new ProductMetadata(Billing.Price)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new Billing(listener, builder.products), null);
        }
    }

    // Stand-in only: the store's side. It answers each purchase at the end of the frame.
    public sealed class Billing : IStoreController
    {
        internal const string Price = "￥1.00";
        static readonly HashSet<string> paid = new HashSet<string>();

        readonly IStoreListener listener;

        static Billing()
        {
            Engine.ResetState += () => paid.Clear();
        }

        internal Billing(IStoreListener listener, List<Product> products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        // Only a test calls this: the next purchase of the product is paid.
        public static void MarkPaid(string productId)
        {
            paid.Add(productId);
        }

        public void InitiatePurchase(Product product)
        {
            if (paid.Remove(product.definition.id))
            {
                Engine.Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }
            else
            {
                Engine.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }

    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(IEnumerable<Product> products)
        {
            all = new List<Product>(products);
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}
