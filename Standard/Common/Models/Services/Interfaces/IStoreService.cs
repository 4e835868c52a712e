/*
 * Uses the Windows.Services.Store types: product IDs are strings throughout, licences come back
 * keyed by string, and listings come back as StoreProduct.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Services.Store;

namespace WindowsWidgets.Standard.Common.Models.Services.Interfaces
{
    /// <summary>
    /// Add-on licences, store listings, purchases and the rating prompt.
    /// </summary>
    public interface IStoreService
    {
        Task LoadAddOns();

        bool IsLicensedProductID(string productID);

        /// <summary>
        /// Because of params, callers may pass any number of IDs or one array.
        /// </summary>
        bool HasLicensedProductIDs(params string[] productIDs);

        string GetPrice(string productID);

        Task<IReadOnlyDictionary<string, StoreLicense>> GetUserAddOns();

        Task<IEnumerable<StoreProduct>> GetStoreAddOns();

        Task<bool> ShowRatingReviewDialog();

        void Purchase(string productID);
    }
}
