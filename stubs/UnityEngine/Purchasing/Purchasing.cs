// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products the game configured and
// answers every purchase unpaid (OnPurchaseFailed with UserCancelled). Only a test's own call,
// StandInStore.NextPurchasePaid(receipt), makes the next purchase go through ProcessPurchase with that
// receipt (Unity IAP's receipt JSON: {"Store","TransactionID","Payload"}).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialization and purchases run synchronously here: UnityPurchasing.Initialize calls the
    /// listener before it returns, and InitiatePurchase calls ProcessPurchase or OnPurchaseFailed
    /// before it returns. Unity IAP delivers these callbacks later. ProductType has only
    /// Consumable, where Unity also has NonConsumable and Subscription.
    /// </summary>
    public enum ProductType { Consumable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id; this.storeSpecificId = storeSpecificId; this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        internal Product(ProductDefinition d) { definition = d; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IGooglePlayConfiguration { void SetPublicKey(string key); }

    // Store name -> store-specific id of one product.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        internal string For(string store, string fallback) => ids.TryGetValue(store, out var id) ? id : fallback;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        internal string googlePlayPublicKey;

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        // The stand-in is the Google Play store, so a product's Google Play id is its store-specific id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs.For("GooglePlay", id), type));
            return this;
        }

        /// <summary>
        /// The builder casts itself to T, so only IGooglePlayConfiguration works and any other T
        /// throws InvalidCastException. Unity's builder returns the module's configuration for T.
        /// </summary>
        public T Configure<T>() => (T)(object)this;
        void IGooglePlayConfiguration.SetPublicKey(string key) => googlePlayPublicKey = key;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else listener.OnInitialized(new StandInStore(listener, builder.products), new StandInStore.Extensions());
        }
    }

    public class StandInStore : IStoreController
    {
        internal class Extensions : IExtensionProvider { }

        static string nextReceipt;
        // Ids of the purchases the game confirmed (ConfirmPendingPurchase or Complete), oldest first.
        public static readonly List<string> Confirmed = new List<string>();

        // Test hook: the next InitiatePurchase is paid, with this receipt.
        public static void NextPurchasePaid(string receipt) => nextReceipt = receipt;
        internal static void Reset() { nextReceipt = null; Confirmed.Clear(); }

        readonly IStoreListener listener;
        public ProductCollection products { get; }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> defs)
        {
            this.listener = listener;
            products = new ProductCollection(defs.Select(d => new Product(d)).ToArray());
        }

        public void InitiatePurchase(Product product)
        {
            string receipt = nextReceipt;
            nextReceipt = null;
            if (receipt == null) { listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled); return; }
            product.receipt = receipt;
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Nothing is finished in a store; the product id is only added to Confirmed.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) => Confirmed.Add(product.definition.id);
    }
}
