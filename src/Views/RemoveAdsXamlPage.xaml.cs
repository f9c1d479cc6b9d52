/*
 * Lets the user buy one of four in-app donation products, restore an earlier one, or enter a code,
 * and each of these can push Settings.Instance.SubExpirationDate one year and one day ahead and
 * turn ads off through DesactiverPub. The four tier handlers pass a product id to AcheterInApp,
 * which connects to CrossInAppBilling, buys the product, finalizes it on Android and then calls
 * DesactiverPub. RestorePurchases queries the store, picks the most recent matching purchase and
 * applies the same expiry and ad-removal steps. Both store flows share the page's IsBusy flag, so
 * a tap while one runs returns at once, and both disconnect from billing in their finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PetanqueCalendriers.Models;
using Plugin.InAppBilling;
using Xamarin.Essentials;

namespace PetanqueCalendriers.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RemoveAdsXamlPage : ContentPage
	{
		public RemoveAdsXamlPage ()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Both this handler and OnButtonQuitterClicked only pop the modal page; purchases write
        /// Settings themselves, so nothing is saved here.
        /// </summary>
        public async void OnButtonEnregistrerClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }
        public async void OnButtonQuitterClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }
        public async void On1MenuClicked(object sender, System.EventArgs args)
        {
            // An active subscription only triggers an informational alert; execution then
            // continues into the purchase, so a new donation is still offered.
            if (Settings.Instance.IsSubscriptionValid)
            {
                await DisplayAlert("Merci",
                    "Merci pour votre soutien, les publicités sont déja désactivées jusqu'au " + Settings.Instance.SubExpirationDate.ToShortDateString() + " mais vous pouvez effectuer un nouveau don avec plaisir ;).",
                    "OK");
            }

            await AcheterInApp("petanque_don_1.99");
        }
        /// <summary>
        /// The other tiers purchase directly, without the validity notice that On1MenuClicked
        /// shows.
        /// </summary>
        public async void On2MenuClicked(object sender, System.EventArgs args)
        {
            await AcheterInApp("petanque_don_5.99");
        }
        public async void On3MenuClicked(object sender, System.EventArgs args)
        {
            await AcheterInApp("petanque_don_9.99");
        }
        public async void On4MenuClicked(object sender, System.EventArgs args)
        {
            await AcheterInApp("petanque_don_29.99");
        }

        private async void OnRestoreMenuClicked(object sender, System.EventArgs e)
        {
            // These are the same four product ids the tier handlers buy, so a purchase of any tier
            // counts when restoring.
            await RestorePurchases("petanque_don_1.99","petanque_don_5.99","petanque_don_9.99","petanque_don_29.99");
        }

        /// <summary>
        /// Returns true only when the store reports Purchased and, on Android, finalization
        /// succeeds. Every other exit returns false, including no internet, a failed connect, a
        /// null purchase or a caught exception.
        /// </summary>
        async Task<bool> AcheterInApp(string productIdSub)
        {
            
            // IsBusy is the page property that RestorePurchases also checks, so only one store
            // operation runs at a time.
            if (IsBusy)
            {
                return false;
            }

            IsBusy = true;
            try
            {
                // Vérifiez la connexion réseau
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    return false;

                // Assurez-vous que la connexion au service de billing in-app est prête
                if (!await CrossInAppBilling.Current.ConnectAsync())
                    return false;

                // Achetez le produit
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productIdSub, ItemType.InAppPurchase);

                // Vérifiez que l'achat a réussi
                if (purchase == null)
                    return false;

                // Traitement des différents statuts de transaction possibles.
                switch (purchase.State)
                {
                    // The expiry counts from the current time, not from any existing expiry, so a
                    // repeat donation restarts the one-year-and-a-day period from now.
                    case PurchaseState.Purchased:
                        // L'achat a réussi
                        Settings.Instance.SubExpirationDate = AddSubTime(DateTime.UtcNow);

                        // Acknowledge
                        try
                        {
                            // Confirmez que l'achat a été finalisé côté serveur et que l'utilisateur ne sera pas facturé à l'avenir.
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                                await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.PurchaseToken);
                        }
                        catch (Exception ex)
                        {
                            // Si le processus de finalisation de l'achat échoue, enregistrez l'erreur et considérez que l'achat a échoué.
                            System.Console.WriteLine($"Impossible de finaliser l'achat: {ex}");
                            return false;
                        }

                        // Affichez un message de confirmation
                        DesactiverPub(productIdSub);

                        return true;

                    // Any state other than Purchased becomes an InAppBillingPurchaseException, so
                    // the catch below shows its message in an alert.
                    default:
                        // Une version appropriée de InAppBillingPurchaseException est levée avec le PurchaseError correspondant.
                        throw new InAppBillingPurchaseException(PurchaseError.GeneralError);
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Affiche un message d'erreur
                string errorMessage = purchaseEx.Message;
                await DisplayAlert("Erreur", errorMessage, "OK");
            }
            catch (Exception) // Pour attraper toutes les autres exceptions
            {
                // Ce cas gère tous les autres types d'exceptions non prévues spécifiquement par le code.
            }
            finally
            {
                // Déconnectez du service de facturation in-app
                await CrossInAppBilling.Current.DisconnectAsync();
                // The finally block runs for every exit, including the early returns inside the
                // try, so the connection is closed and IsBusy is cleared even when ConnectAsync
                // failed.
                IsBusy = false;
            }
            return false;
        }

        /// <summary>
        /// Adds one year and then one day. AddYears moves 29 February to 28 February in a non-leap
        /// year, and the extra day then gives 1 March; any other day D gives day D+1 of the same
        /// month next year.
        /// </summary>
        public static DateTime AddSubTime(DateTime dateTime)
        {
            return dateTime.AddYears(1).AddDays(1);
        }

        /// <summary>
        /// Because this method is async void, callers continue without waiting for the alert. The
        /// message reads SubExpirationDate, and every caller here sets that value first.
        /// </summary>
        public async void DesactiverPub(string productIdSub)
        {
            App.ShowPub = false;
            // An id outside the four known products gives a null badge.
            App.Badge = GetBadgeFromProductId(productIdSub);

            await DisplayAlert("Merci",
                "Merci pour votre soutien, les publicités sont maintenant désactivées jusqu'au " + Settings.Instance.SubExpirationDate.ToShortDateString() + ".",
                "OK");
        }

        /// <summary>
        /// Maps each donation product to its badge tier, from bronze for the smallest donation to
        /// honneur for the largest.
        /// </summary>
        private string GetBadgeFromProductId(string productIdSub)
        {
            switch (productIdSub)
            {
                case "petanque_don_1.99":
                    return "bronze";
                case "petanque_don_5.99":
                    return "argent";
                case "petanque_don_9.99":
                    return "or";
                case "petanque_don_29.99":
                    return "honneur";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The four parameters are the product ids that count as donations; a store purchase with
        /// any of them restores ad removal.
        /// </summary>
        private async Task RestorePurchases(string productIdSub1, string productIdSub2, string productIdSub3, string productIdSub4)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                if (!await CrossInAppBilling.Current.ConnectAsync())
                {
                    // Returning here still runs the finally block, which clears IsBusy and
                    // disconnects.
                    await DisplayAlert("Can't connect", "Unable to connect to the app store, please check internet connection.", "OK");
                    return;
                }

                // Récupérez tous les achats effectués par l'utilisateur
                IEnumerable<InAppBillingPurchase> purchases = null;
                try
                {
                    // A failure here is shown but not rethrown. purchases then stays null, which
                    // sends control to the consumable query below.
                    purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Echec Restauration", ex.Message, "OK");
                }

                bool foundStuff = false;
                IEnumerable<InAppBillingPurchase> subsPurchase = purchases;
                // Non-consumable purchases are tried first, and consumable ones are queried only
                // when that list is null or empty. In both branches the count and product ids are
                // shown to the user.
                if (subsPurchase != null && subsPurchase.Count() > 0)
                {
                    await DisplayAlert("Subcriptions", "Nous avons trouvé " + subsPurchase.Count().ToString() + " achats.", "OK");

                    string productIds = string.Empty;
                    foreach (var p in subsPurchase)
                    {
                        // Builds a space-separated list: ids A and B give " A B", with a leading
                        // space.
                        productIds = productIds + " " + p.ProductId.ToString();
                    }
                    await DisplayAlert("Subcriptions", productIds, "OK");
                }
                else
                {
                    try
                    {
                        subsPurchase = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchaseConsumable);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Echec Restauration 2", ex.Message, "OK");
                    }

                    if (subsPurchase != null && subsPurchase.Count() > 0)
                    {
                        await DisplayAlert("Subcriptions", "Nous avons trouvé " + subsPurchase.Count().ToString() + " achats.", "OK");

                        string productIds = string.Empty;
                        foreach (var p in subsPurchase)
                        {
                            productIds = productIds + " " + p.ProductId.ToString();
                        }
                        await DisplayAlert("Subcriptions", productIds, "OK");
                    }
                    else
                    {
                        await DisplayAlert("Subcriptions", "Nous n'avons trouvé aucun achat", "OK");
                    }
                }

                // subsPurchase holds the result of whichever query ran last, so matching uses the
                // consumable list only when the first query was empty or failed.
                bool hasMatchingPurchase = subsPurchase != null && subsPurchase.Any(p => p.ProductId == productIdSub1 || p.ProductId == productIdSub2 || p.ProductId == productIdSub3 || p.ProductId == productIdSub4);

                if (hasMatchingPurchase)
                {
                    // Sélectionnez la transaction la plus récente correspondant à nos produits
                    var subPurchase = subsPurchase.Where(p => p.ProductId == productIdSub1 || p.ProductId == productIdSub2 || p.ProductId == productIdSub3 || p.ProductId == productIdSub4)
                                                  .OrderByDescending(i => i.TransactionDateUtc).ToList()[0];

                    if (subPurchase != null)
                    {
                        // On Android the restore always applies, with expiry one year and a day
                        // after the transaction even if that date has passed. Other platforms
                        // apply it only when that expiry is still in the future.
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            foundStuff = true;
                            Settings.Instance.SubExpirationDate = AddSubTime(subPurchase.TransactionDateUtc);
                            DesactiverPub(subPurchase.ProductId);
                        }
                        else
                        {
                            if (AddSubTime(subPurchase.TransactionDateUtc) > DateTime.UtcNow)
                            {
                                foundStuff = true;
                                Settings.Instance.SubExpirationDate = AddSubTime(subPurchase.TransactionDateUtc);
                                DesactiverPub(subPurchase.ProductId);
                            }
                        }

                        // Processus d'acknowledgement
                        if (DeviceInfo.Platform == DevicePlatform.Android)
                        {
                            // Only unacknowledged Android purchases are finalized. A failure is
                            // only logged and does not undo the expiry and ad removal applied
                            // above.
                            if (!subPurchase.IsAcknowledged.Value)
                            {
                                try
                                {
                                    // Essentiel pour garantir que l'achat est acknowleged pour ne pas être remboursé automatiquement
                                    await CrossInAppBilling.Current.FinalizePurchaseAsync(subPurchase.PurchaseToken);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Unable to acknowledge purchase: " + ex);
                                }
                            }
                        }
                    }
                }

                // Gérer le cas où aucun achat n'a été retrouvé
                if (!foundStuff)
                    await DisplayAlert("Désolé", "Nous ne trouvons pas votre achat précédent, peut-être était ce avec un autre compte ?", "OK");
                else
                    await DisplayAlert("Merci", "Nous avons retrouvez votre don et vous désactivons la pub à nouveau jusqu'au " + Settings.Instance.SubExpirationDate.ToShortDateString(), "OK");
            }
            catch (Exception ex)
            {
                // Exceptions from the alerts, or from code outside the inner try blocks, end up
                // here and are shown with their message.
                await DisplayAlert("Erreur", "Vérifiez votre connexion.  Code: " + ex.Message, "OK");
            }
            finally
            {
                // The flag is cleared before disconnecting, so it is already reset if
                // DisconnectAsync throws.
                IsBusy = false;
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        private void OnCodeMenuClicked(object sender, EventArgs e)
        {
            ShowPopup();
        }

        public void ShowPopup()
        {
            // The popup stays visible until OnValidateClicked hides it.
            PopupContentView.IsVisible = true;
        }
        private async void OnValidateClicked(object sender, EventArgs e)
        {
            // A matching code grants the same year and a day as a purchase, together with the
            // top-tier honneur badge. The popup is hidden whether or not the code matched.
            if (IsInputEqualToCurrentDateSum(CodeEntry.Text))
            {
                // Mettez à jour Settings.Instance.SubExpirationDate
                Settings.Instance.SubExpirationDate = AddSubTime(DateTime.UtcNow);
                // Arrêter les pubs
                DesactiverPub("petanque_don_29.99");
            }
            else
            {
                // Affiche un message d'erreur
                await DisplayAlert("Code invalide", "Code invalide", "OK");
            }

            // Cacher la popup
            PopupContentView.IsVisible = false;
        }

        /// <summary>
        /// Compares the input with the local day, month, year and hour added together and written
        /// as a decimal string. For example, during hour 14 of day 5, month 3, year 2024 the
        /// expected text is "2046" (5 + 3 + 2024 + 14). A null input never matches, and the
        /// accepted value changes every hour.
        /// </summary>
        public static bool IsInputEqualToCurrentDateSum(string input)
        {
            // Récupérer la date et l'heure actuelles
            var now = DateTime.Now;

            // Extraire jour, mois, année et heure de la date actuelle
            int day = now.Day;
            int month = now.Month;
            int year = now.Year;
            int hour = now.Hour;

            // Calculer la somme des composants de la date
            int sum = day + month + year + hour;

            // Comparer la somme avec l'entrée fournie et retourner le résultat
            return input == sum.ToString();
        }


    }
}
