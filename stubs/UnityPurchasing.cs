// Stand-in for Unity IAP (UnityEngine.Purchasing): the store initialises with the listed products; every purchase is answered unpaid unless a test sets UnityPurchasing.standInPays.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        /// <summary>
        /// The product type is ignored and never stored, unlike Unity IAP, which keeps it in the
        /// definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Stand-in only: tests set it to have purchases paid; otherwise every purchase fails unpaid.
        public static bool standInPays;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (ProductDefinition d in builder.products)
                store.products.all.Add(new Product { definition = d, availableToPurchase = true });
            Debug.Log("Purchasing: store initialised with " + builder.products.Count + " products");
            // OnInitialized is called at once, with every product available, whereas Unity IAP
            // initialises asynchronously after querying the store.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider
        {
            IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(Product product)
            {
                if (standInPays)
                {
                    Debug.Log("Purchasing: " + product.definition.id + " paid");
                    // The result of ProcessPurchase is ignored, so a pending result has no effect,
                    // unlike Unity IAP.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    Debug.Log("Purchasing: " + product.definition.id + " unpaid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
