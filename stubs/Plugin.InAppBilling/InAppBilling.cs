// Stand-in for Plugin.InAppBilling (not served here): a store that never takes payment.
// Only a test's own call replaces CrossInAppBilling.Current.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled, Refunded, Purchasing, Failed, Restored, Deferred, FreeTrial, PaymentPending, Unknown }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken);
        Task<bool> FinishTransaction(InAppBillingPurchase purchase);
    }
}

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        static IInAppBilling m_current;

        public static bool IsSupported
        {
            get { return true; }
        }

        public static IInAppBilling Current
        {
            get { return m_current ?? (m_current = new UnpaidBilling()); }
            set { m_current = value; }
        }

        public static void Dispose()
        {
            m_current = null;
        }
    }

    sealed class UnpaidBilling : IInAppBilling
    {
        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            // This is always empty here, whereas the real plugin asks the connected store for the
            // purchases the user owns.
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(new InAppBillingPurchase[0]);
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            // This answers at once with a Canceled purchase for the requested product and no
            // token. The real plugin shows the store's payment flow and reports its outcome.
            return Task.FromResult(new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Canceled });
        }

        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public Task<bool> FinishTransaction(InAppBillingPurchase purchase)
        {
            return Task.FromResult(false);
        }
    }
}
