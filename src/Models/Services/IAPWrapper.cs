/*
 * Reads Windows Store in-app purchase data for a desktop app and starts purchases. A single shared
 * instance first loads the user's add-on licenses and then the store's durable add-on products
 * into two cached fields. When both are loaded, it sends a "LoadToolbox()" message through the
 * MvvmLight messenger. License checks, price lookups and purchases then read those caches. Before
 * each store call, the shared StoreContext is given the process's window handle through
 * IInitializeWithWindow, and purchase outcomes go back to listeners as title and message tuples on
 * the messenger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Networking.PushNotifications;
using Windows.Services.Store;
using GalaSoft.MvvmLight.Messaging;
using WinRT;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    public class IAPWrapper
    {

        /// <summary>
        /// Add-on licenses from GetUserAddOns; null until LoadAddOns has stored them, then an empty
        /// dictionary at worst.
        /// </summary>
        private IReadOnlyDictionary<string, StoreLicense> userAddOnItems;
        /// <summary>
        /// Durable add-on products from GetStoreAddOns; null until LoadAddOns has stored them, then
        /// an empty list at worst.
        /// </summary>
        private IEnumerable<StoreProduct> storeAddOnItems;
        /// <summary>
        /// One StoreContext for the default user, shared by every store call in this class.
        /// </summary>
        private static StoreContext storeContext = StoreContext.GetDefault();
        /// <summary>
        /// Created eagerly when the class is first used; Instance and both cache properties read
        /// through it.
        /// </summary>
        private static readonly IAPWrapper _IAPDataSource = new IAPWrapper();

        public static IAPWrapper Instance //As per .NET naming guidelines, public members are Pascal cased
        {
            get
            {
                return _IAPDataSource;
            }
        }
        public IReadOnlyDictionary<string, StoreLicense> UserAddOnItems
        {
            get
            {
                return Instance.userAddOnItems;
            }
        }
        public IEnumerable<StoreProduct> StoreAddOnItems
        {
            get
            {
                return Instance.storeAddOnItems;
            }
        }


        public void Initialize()
        {
            LoadAddOns();
        }

        /// <summary>
        /// Loads licenses before products and replaces a null result with an empty collection, so
        /// later Any and FirstOrDefault calls get a collection. The toolbox message is sent only
        /// after both fields are set, so listeners can read the caches. Initialize returns before
        /// this finishes.
        /// </summary>
        private async void LoadAddOns()
        {
            var result = await GetUserAddOns();
            userAddOnItems = result != null ? result : new Dictionary<string, StoreLicense>();

            var storedAddOnResult = await GetStoreAddOns();
            storeAddOnItems = storedAddOnResult != null ? storedAddOnResult : new List<StoreProduct>();

            Messenger.Default.Send("LoadToolbox()");
        }

        /// <summary>
        /// Wraps one id in a list so single and multiple lookups share the same matching rule.
        /// </summary>
        public bool IsLicensedProductID(string productID)
        {
            List<string> list = new List<string>()
            {
                productID
            };
            return HasLicensedProductIDs(list);
        }
        /// <summary>
        /// Ids are matched against InAppOfferToken, not StoreId. Returns true on the first id that
        /// is either a product in the user's collection or a license with that token; for example
        /// ["a","b"] with only "b" licensed returns true on the second pass. An empty list returns
        /// false.
        /// </summary>
        public bool HasLicensedProductIDs(List<string> productIDs)
        {
            foreach (var productID in productIDs)
            {
                if (storeAddOnItems.Any(p => p.IsInUserCollection && p.InAppOfferToken == productID) ||
                    UserAddOnItems.Any(p=>p.Value.InAppOfferToken == productID))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Turns an offer token into the StoreId that RequestPurchaseAsync needs; gives an empty
        /// string when no cached product has that token.
        /// </summary>
        private string GetStoreID(string productID)
        {
            StoreProduct product = storeAddOnItems.FirstOrDefault(p => p.InAppOfferToken == productID);
            if (product == null)
            {
                return string.Empty;
            }
            return product.StoreId;
        }

        /// <summary>
        /// Gives the store's formatted price text for the product with this offer token, or an
        /// empty string when none matches.
        /// </summary>
        public string GetPrice(string productID)
        {
            StoreProduct product = storeAddOnItems.FirstOrDefault(p => p.InAppOfferToken == productID);
            if (product == null)
            {
                return "";
            }
            return product.Price.FormattedPrice;
        }

        public async Task<IReadOnlyDictionary<string, StoreLicense>> GetUserAddOns()
        {
            // The store needs an owner window before it can show UI or query licenses, so the
            // process's main window handle is passed in first.
            storeContext.As<IInitializeWithWindow>().Initialize(Process.GetCurrentProcess().MainWindowHandle);
            StoreAppLicense storeAppLicense = await storeContext.GetAppLicenseAsync();
            return storeAppLicense.AddOnLicenses;
        }
        public async Task<IEnumerable<StoreProduct>> GetStoreAddOns()
        {
            storeContext.As<IInitializeWithWindow>().Initialize(Process.GetCurrentProcess().MainWindowHandle);
            // Specify the kinds of add-ons to retrieve.
            List<string> filterList = new List<string>(new string[] { "Durable" });

            StoreProductQueryResult queryResult = await storeContext.GetAssociatedStoreProductsAsync(filterList);
            // The query result is a dictionary of products; only its values are returned.
            return queryResult.Products.Values;
        }
        /// <summary>
        /// Starts PurchaseAsync without awaiting it; the outcome reaches the UI only through
        /// messenger messages.
        /// </summary>
        public void Purchase(string productID)
        {
            try
            {
                PurchaseAsync(productID);
            }catch(Exception error)
            {
                Messenger.Default.Send(new Tuple<string, string>("Failed", "An unknown error occurred. (Error: x111) Your purchase could not be completed. \nPlease try again later :("));
            }
        }
        private async Task PurchaseAsync(string productID)
        {
            string storeID = GetStoreID(productID);
            storeContext.As<IInitializeWithWindow>().Initialize(Process.GetCurrentProcess().MainWindowHandle);
            // Shows the store purchase dialog and waits for the user's choice.
            StorePurchaseResult result = await storeContext.RequestPurchaseAsync(storeID);
            // Sends the failure message for an extended error; the status switch below still runs
            // afterwards.
            if (result.ExtendedError != null)
            {
                Messenger.Default.Send(new Tuple<string, string>("Failed", "An unknown error occurred. (Error: x126) Your purchase could not be completed. \nPlease try again later :("));
            }
            switch (result.Status)
            {
                case StorePurchaseStatus.Succeeded:
                    Messenger.Default.Send(new Tuple<string, string>("Thank you!", "We recommend you restart the application to see the changes"));
                    // "ReloadIAP()" lets a listener refresh the cached licenses after the new or
                    // existing purchase.
                    Messenger.Default.Send("ReloadIAP()");
                    break;
                case StorePurchaseStatus.AlreadyPurchased:
                    Messenger.Default.Send(new Tuple<string, string>("Error","You have already purchased this Add-On!"));
                    Messenger.Default.Send("ReloadIAP()");
                    break;
                case StorePurchaseStatus.NotPurchased:
                    Messenger.Default.Send(new Tuple<string, string>("Failed","Could not purchase Add-On."));
                    break;
                case StorePurchaseStatus.NetworkError:
                    Messenger.Default.Send(new Tuple<string, string>("Error","A network error has occurred. Your purchase could not be completed. \nPlease try again later :("));
                    break;
                case StorePurchaseStatus.ServerError:
                    Messenger.Default.Send(new Tuple<string, string>("Error","A server error has occurred. Your purchase could not be completed. \nPlease try again later :("));
                    break;
                default:
                    Messenger.Default.Send(new Tuple<string, string>("Failed", "An unknown error occurred. (Error: x149) Your purchase could not be completed. \nPlease try again later :("));
                    break;
            }
        }

        /// <summary>
        /// Creates the app's push notification channel and reads its Uri, after giving the store
        /// context the process handle.
        /// </summary>
        private async Task LaunchFeedback()
        {
            storeContext.As<IInitializeWithWindow>().Initialize(Process.GetCurrentProcess().Handle);
            PushNotificationChannel currentChannel
               = await PushNotificationChannelManager
               .CreatePushNotificationChannelForApplicationAsync();
            String channelUri = currentChannel?.Uri;
        }

        /// <summary>
        /// COM interface reached through the WinRT As cast; its Initialize gives a WinRT object the
        /// window that owns its dialogs.
        /// </summary>
        [ComImport]
        [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IInitializeWithWindow
        {
            void Initialize(IntPtr hwnd);
        }
    }
}
