// Stand-in for Plugin.InAppBilling (not served here), the app store's billing service:
// it connects, and answers every purchase unpaid (cancelled, no payment made) so it finds no
// purchases. Only a test's own call (InAppBillingStandIn.AnswerPaid = true) makes it answer paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        InAppPurchaseConsumable
    }

    public enum PurchaseState
    {
        Purchased
    }

    public enum PurchaseError
    {
        GeneralError,
        UserCancelled
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error)
            : base(error == PurchaseError.UserCancelled
                ? "Achat annulé : aucun paiement n'a été effectué."
                : "L'achat n'a pas abouti.")
        {
        }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }

        public PurchaseState State { get; set; }

        public string PurchaseToken { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public bool? IsAcknowledged { get; set; }

        internal ItemType ItemType { get; set; }
    }

    public static class InAppBillingStandIn
    {
        // False by default; only a test sets it.
        public static bool AnswerPaid { get; set; }
    }

    public class InAppBillingService
    {
        readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

        internal InAppBillingService()
        {
        }

        public Task<bool> ConnectAsync()
        {
            Console.Out.WriteLine("store: connecté");
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            Console.Out.WriteLine("store: déconnecté");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike the real store, nobody is asked to pay: while AnswerPaid is false this always
        /// throws UserCancelled, and otherwise it always succeeds with a fresh token.
        /// </summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
        {
            if (!InAppBillingStandIn.AnswerPaid)
            {
                Console.Out.WriteLine("store: achat " + productId + " non payé");
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            }

            var purchase = new InAppBillingPurchase
            {
                ProductId = productId,
                State = PurchaseState.Purchased,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                TransactionDateUtc = DateTime.UtcNow,
                IsAcknowledged = false,
                ItemType = itemType
            };
            _purchases.Add(purchase);
            Console.Out.WriteLine("store: achat " + productId + " payé");
            return Task.FromResult(purchase);
        }

        /// <summary>
        /// Finds only purchases made through this instance since the process started, held in
        /// memory, whereas the plugin asks the store for the account's purchases.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            var found = _purchases.Where(p => p.ItemType == itemType).ToList();
            Console.Out.WriteLine("store: " + found.Count + " achat(s) trouvé(s)");
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(found);
        }

        public Task FinalizePurchaseAsync(string purchaseToken)
        {
            var purchase = _purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
            if (purchase == null)
                throw new InAppBillingPurchaseException(PurchaseError.GeneralError);

            purchase.IsAcknowledged = true;
            Console.Out.WriteLine("store: achat " + purchase.ProductId + " confirmé");
            return Task.CompletedTask;
        }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingService Current { get; } = new InAppBillingService();
    }
}
