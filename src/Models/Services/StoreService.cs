/*
 * Wraps the Windows Store StoreContext to read add-on licenses and prices, start purchases and
 * send a Store request from a WPF window. LoadAddOns fills two caches, the user's add-on licenses
 * and the associated Store products. It must finish before HasLicensedProductIDs, GetPrice or the
 * purchase lookup read them. Each method that calls the Store first ties StoreContext to the main
 * window handle. Purchase results become dialog messages, and successful or already-owned
 * purchases broadcast "LoadAddOns()" through the MvvmLight Messenger.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using Windows.ApplicationModel.Store;
using Windows.Services.Store;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Interop;
using WinRT;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class StoreService : IStoreService
    {
        private StoreContext StoreContext { get; set; } = StoreContext.GetDefault();

        public StoreService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
            StoreContext = StoreContext.GetDefault();
        }

        private IUnityContainer UnityContainer { get; set; }

        private IDialogService DialogService => UnityContainer.Resolve<IDialogService>();

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        /// <summary>
        /// Add-on licenses from GetAppLicenseAsync, null until LoadAddOns has run.
        /// </summary>
        private IReadOnlyDictionary<string, StoreLicense> UserAddOnItems { get; set; }

        /// <summary>
        /// Products from GetAssociatedStoreProductsAsync, null until LoadAddOns has run.
        /// </summary>
        private IEnumerable<StoreProduct> StoreAddOnItems { get; set; }

        public async Task LoadAddOns()
        {
            var storeProducts = await GetUserAddOns();
            // A null result becomes an empty dictionary, so the Any calls in HasLicensedProductIDs
            // see an empty collection instead of null.
            UserAddOnItems = storeProducts ?? new Dictionary<string, StoreLicense>();
            
            var storeItems = await GetStoreAddOns();
            StoreAddOnItems = storeItems ?? new List<StoreProduct>();

            // Sent only after both caches are set, so recipients of this string message read
            // complete data.
            Messenger.Default.Send("LoadAddOns()");
        }

        /// <summary>
        /// Single-ID form of HasLicensedProductIDs.
        /// </summary>
        public bool IsLicensedProductID(string productID)
            => HasLicensedProductIDs(productID);

        /// <summary>
        /// Returns true at the first ID whose InAppOfferToken matches a listed product in the
        /// user's collection or any add-on license. For example, ("a", "b") with only "b" licensed
        /// checks "a", finds nothing, then returns true on "b". Passing no IDs gives false.
        /// </summary>
        public bool HasLicensedProductIDs(params string[] productIDs)
        {
            foreach(var productID in productIDs)
            {
                if (StoreAddOnItems.Any(p => p.IsInUserCollection && p.InAppOfferToken == productID) ||
                    UserAddOnItems.Any(p => p.Value.InAppOfferToken == productID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps an in-app offer token to the Store ID that RequestPurchaseAsync takes. An unknown
        /// token gives an empty string.
        /// </summary>
        private string GetStoreID(string productID)
        {
            var storeProduct = StoreAddOnItems.FirstOrDefault(p => p.InAppOfferToken == productID);
            if (storeProduct == null)
                return string.Empty;

            return storeProduct.StoreId;
        }

        /// <summary>
        /// Returns the Store's formatted price text for the product. An unknown token gives an
        /// empty string.
        /// </summary>
        public string GetPrice(string productID)
        {
            var storeProduct = StoreAddOnItems.FirstOrDefault(p => p.InAppOfferToken == productID);
            if (storeProduct == null)
                return "";

            return storeProduct.Price.FormattedPrice;
        }

        public async Task<IReadOnlyDictionary<string, StoreLicense>> GetUserAddOns()
        {
            // Associates StoreContext with the App's main window handle, obtained through
            // WindowInteropHelper, so that Store UI opened by the call has an owner window.
            StoreContext.As<IAPWrapper.IInitializeWithWindow>().Initialize(new WindowInteropHelper(UnityContainer.Resolve<App>().MainWindow).Handle);
            return (await StoreContext.GetAppLicenseAsync()).AddOnLicenses;
        }

        public async Task<IEnumerable<StoreProduct>> GetStoreAddOns()
        {
            StoreContext.As<IAPWrapper.IInitializeWithWindow>().Initialize(new WindowInteropHelper(UnityContainer.Resolve<App>().MainWindow).Handle);

            // Only these product kinds are requested, so add-ons of other kinds never reach the
            // cache.
            List<string> filterList = new List<string>() { "Durable", "Consumable", "UnmanagedConsumable" };
            return (await StoreContext.GetAssociatedStoreProductsAsync(filterList)).Products.Values;
        }

        public async Task<bool> ShowRatingReviewDialog()
        {
            StoreContext.As<IAPWrapper.IInitializeWithWindow>().Initialize(new WindowInteropHelper(UnityContainer.Resolve<App>().MainWindow).Handle);

            StoreSendRequestResult result = await StoreRequestHelper.SendRequestAsync(StoreContext, 16, String.Empty);

            // An extended error, or a "status" field in the JSON response other than "success",
            // gives false.
            if (result.ExtendedError != null || JObject.Parse(result.Response).SelectToken("status").ToString() != "success")
            {
                return false;
            }
            return true;
        }

        public void Purchase(string productID)
        {
            try
            {
                // Purchase returns without waiting for PurchaseAsync, which reports its outcome
                // through its own dialogs.
                PurchaseAsync(productID);
            }
            catch (Exception ex)
            {
                ErrorLogService.LogException("StoreService", "Purchase", ex, false);
                DialogService.ShowMessage("Failed", "An unknown error occurred. (Error: x111) Your purchase could not be completed. \nPlease try again later :(", MessageButton.OK);
                return;
            }
        }

        private async Task PurchaseAsync(string productID)
        {
            // An unknown product ID yields an empty Store ID here.
            string storeID = GetStoreID(productID);
            StoreContext.As<IAPWrapper.IInitializeWithWindow>().Initialize(new WindowInteropHelper(UnityContainer.Resolve<App>().MainWindow).Handle);

            StorePurchaseResult result = await StoreContext.RequestPurchaseAsync(storeID);
            // This is checked before Status, so any extended error shows the x126 message whatever
            // the status is.
            if (result.ExtendedError != null)
            {
                // The user may be offline or there might be some other server failure.
                DialogService.ShowMessage("Failed", "An unknown error occurred. (Error: x126) Your purchase could not be completed. \nPlease try again later :(", MessageButton.OK);
                return;
            }

            // Only Succeeded and AlreadyPurchased broadcast "LoadAddOns()", the two cases in which
            // the user ends up owning the add-on.
            switch (result.Status)
            {
                case StorePurchaseStatus.Succeeded:
                    DialogService.ShowMessage("Thank you!", "We recommend you restart the application to see the changes", MessageButton.OK);
                    Messenger.Default.Send("LoadAddOns()");

                    break;
                case StorePurchaseStatus.AlreadyPurchased:
                    DialogService.ShowMessage("Error", "You have already purchased this Add-On!", MessageButton.OK);
                    Messenger.Default.Send("LoadAddOns()");
                    break;
                case StorePurchaseStatus.NotPurchased:
                    DialogService.ShowMessage("Failed", "Could not purchase Add-On.", MessageButton.OK);
                    break;
                case StorePurchaseStatus.NetworkError:
                    DialogService.ShowMessage("Error", "A network error has occurred. Your purchase could not be completed. \nPlease try again later :(", MessageButton.OK);
                    break;
                case StorePurchaseStatus.ServerError:
                    DialogService.ShowMessage("Error", "A server error has occurred. Your purchase could not be completed. \nPlease try again later :(", MessageButton.OK);
                    break;
                default:
                    DialogService.ShowMessage("Failed", "An unknown error occurred. (Error: x149) Your purchase could not be completed. \nPlease try again later :(", MessageButton.OK);
                    break;
            }
        }
    }
}
