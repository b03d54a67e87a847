/*
 * Declares a Refit HTTP client contract for the server's account endpoints. Refit builds the
 * implementation at runtime and turns each call into a request on the attributed relative path,
 * sending the other parameters as query-string values and using the CancellationToken to cancel
 * the request. Every method returns the raw HttpResponseMessage, so callers must check the status
 * code and deserialize the body themselves. Every call sends company and branchId.
 */
using LorroTix.Enumerations;
using LorroTix.Models;
using Refit;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Callers obtain an instance from Refit, for example through RestService.For, against a base
    /// address; the paths below are appended to that address.
    /// </summary>
    public interface IAccountEndPoint
    {
        /// <summary>
        /// Only company and branchId go in the query here; the token is not sent as a parameter.
        /// </summary>
        [Get("/Api/Common/Account/GetDefaultParentAccounts")]
        Task<HttpResponseMessage> GetDefaultParentAccounts(
            string company,
            int branchId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Nullable arguments passed as null are left out of the query string, so the server
        /// applies its own defaults for currency, home-currency inclusion, active state and filter.
        /// </summary>
        [Get("/Api/Common/Account/GetAllParentAccounts")]
        Task<HttpResponseMessage> GetAllParentAccounts(
            string company,
            int branchId,
            int? currencyId,
            bool? includeHomeCurrency,
            bool? isActive,
            string filter,
            CancellationToken cancellationToken);
            
        [Get("/Api/Common/Account/GetCashBankAccounts")]
        Task<HttpResponseMessage> GetCashBankAccounts(string company, int branchId, string filter, CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetCashAccounts")]
        Task<HttpResponseMessage> GetCashAccounts(string company, int branchId, string filter, CancellationToken cancellationToken);
                
        [Get("/Api/Common/Account/GetBankAccounts")]
        Task<HttpResponseMessage> GetBankAccounts(string company, int branchId, string filter, CancellationToken cancellationToken);
        
        /// <summary>
        /// The class is passed as the AccountClasses enum, so Refit writes it to the query as the
        /// formatted enum value rather than a number chosen by the caller.
        /// </summary>
        [Get("/Api/Common/Account/GetTransactionalAccountsByClass")]
        Task<HttpResponseMessage> GetTransactionalAccountsByClass(
            string company,
            int branchId,
            AccountClasses accountClass,
            bool? isActive,
            CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetAllProductPurchaseDiscount")]
        Task<HttpResponseMessage> GetAllProductPurchaseDiscount(
            string company,
            int branchId,
            bool? isActive,
            CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetAllProductSaleDiscount")]
        Task<HttpResponseMessage> GetAllProductSaleDiscount(
            string company,
            int branchId,
            bool? isActive,
            CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetMoneyInHand")]
        Task<HttpResponseMessage> GetMoneyInHand(
            string company,
            int branchId,
            CancellationToken cancellationToken);



        /// <summary>
        /// This takes a single account type as a plain int, while the next method takes an int
        /// array and a text filter; their route names differ only by the trailing "s".
        /// </summary>
        [Get("/Api/Common/Account/GetTransactionalAccountsByType")]
        Task<HttpResponseMessage> GetTransactionalAccountsByType(
         string company,
         int branchId,
         int currencyId,
         bool includeHomeCurrency,
         bool? isActive,
         int accountTypes,
         CancellationToken cancellationToken);
        [Get("/Api/Common/Account/GetTransactionalAccountsByTypes")]
        Task<HttpResponseMessage> GetTransactionalAccountsByTypes(
         string company,
         int branchId,
         int? currencyId,
         bool includeHomeCurrency,
         bool? isActive,
         string filter,
         int[] accountTypes,
         CancellationToken cancellationToken);

        /// <summary>
        /// This variant takes the AccountTypes enum array with no currency, active or filter
        /// arguments.
        /// </summary>
        [Get("/Api/Common/Account/GetTransactionalAccountByTypes")]
        Task<HttpResponseMessage> GetTransactionalAccountByTypes(
         string company,
         int branchId,
         AccountTypes[] accountTypes,
         CancellationToken cancellationToken);

        /// <summary>
        /// The single accountTypes value is passed to the ExcludeType route.
        /// </summary>
        [Get("/Api/Common/Account/GetDefaultAccountsByExcludeType")]
        Task<HttpResponseMessage> GetDefaultAccountsByExcludeType(
            string company,
            int branchId,
            AccountTypes accountTypes,
            int currencyId,
            bool includeHomeCurrency,
            bool? isActive,
            CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetAccountsByExcludeTypeFilter")]
        Task<HttpResponseMessage> GetAccountsByExcludeTypeFilter(
            string company,
            int branchId,
            AccountTypes accountTypes,
            int currencyId,
            bool includeHomeCurrency,
            bool? isActive,
            string filter,
            CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetDefaultAccounts")]
        Task<HttpResponseMessage> GetDefaultAccounts(
           string company,
          int branchId,
          int? currencyId,
          bool includeHomeCurrency,
          bool? isActive,
          CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetAccountsForDropdown")]
        Task<HttpResponseMessage> GetAccountsForDropdown(
          string company,
          int branchId,
          int? currencyId,
          bool includeHomeCurrency,
          CancellationToken cancellationToken);

        /// <summary>
        /// Updated and Deleted take an optional start time before company and branchId; a null
        /// start is omitted from the query.
        /// </summary>
        [Get("/Api/Common/Account/Updated")]
        Task<HttpResponseMessage> Updated(DateTime? start, string company, int branchId, CancellationToken cancellationToken);

        [Get("/Api/Common/Account/Deleted")]
        Task<HttpResponseMessage> Deleted(DateTime? start, string company, int branchId, CancellationToken cancellationToken);

        [Get("/Api/Common/Account/GetAccountById")]
        Task<HttpResponseMessage> GetAccountById(string company, int branchId, int id, CancellationToken cancellationToken);


        /// <summary>
        /// Both POST methods pass an Account object alongside the query parameters and return the
        /// raw response for the caller to inspect.
        /// </summary>
        [Post("/Api/Common/Account/AddAccount")]
        Task<HttpResponseMessage> AddAccount(Account request, string company, int branchId,  CancellationToken cancellationToken);

        /// <summary>
        /// The route name mentions customers, yet the request is typed as Account and identified by
        /// id.
        /// </summary>
        [Post("/Api/Common/Account/EditCustomer")]
        Task<HttpResponseMessage> EditCustomer(Account request, int id, string company, int branchId, CancellationToken cancellationToken);
    }
}
