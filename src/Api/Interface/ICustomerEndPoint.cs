/*
 * Defines the Refit client for customer records scoped by company and branch. It offers a paged,
 * filtered listing, create, edit and delete, lookup by id, currency-filtered lists and the Default
 * sub-route, GetProposedNumber and GetSeries, plus Updated and Deleted queries from a start time.
 * Every method returns the raw HttpResponseMessage, so callers check the status and deserialize
 * the content themselves.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using LorroTix.Models;

namespace LorroTix.Api.Interface
{
    public interface ICustomerEndPoint
    {
        /// <summary>
        /// Query keys differ from parameter names: pageSize fills size, and sorting fills
        /// ascending. The orderBy, filter and showOutstanding parameters are passed through as
        /// given. Route segments come from the aliased company and branchId.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}&showOutstanding={showOutstanding}")]
        Task<HttpResponseMessage> GetCustomerPaginated(int page, int pageSize, string orderBy, bool sorting, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, string filter, bool showOutstanding, CancellationToken cancellationToken);

        [Post("/api/{company}/{branchId}/customers")]
        Task<HttpResponseMessage> AddCustomer([Body] Customer request, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The route id and the body are separate arguments, and Refit does not compare them with
        /// anything inside request.
        /// </summary>
        [Put("/api/{company}/{branchId}/customers/{id}")]
        Task<HttpResponseMessage> EditCustomer([Body] Customer request, [AliasAs("id")] int id, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/customers/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/customers/GetSeries")]
        Task<HttpResponseMessage> GetSeries([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/customers/Default")]
        Task<HttpResponseMessage> GetAllDefaultCustomers([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// Delete and GetCustomerById take company, branchId and id in that order. EditCustomer
        /// takes id first, so positional calls differ.
        /// </summary>
        [Delete("/api/{company}/{branchId}/customers/{id}")]
        Task<HttpResponseMessage> DeleteCustomer([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/customers/{id}")]
        Task<HttpResponseMessage> GetCustomerById([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("id")] int id, CancellationToken cancellationToken);

        /// <summary>
        /// This call uses the same Default route as GetAllDefaultCustomers, adding a nullable
        /// currencyId query value.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers/Default?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetCustomerDefault([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("currencyId")] int? currencyId, CancellationToken cancellationToken);

        /// <summary>
        /// This call shares the base customers path with GetCustomerPaginated but sends only
        /// currencyId as a query value.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers?currencyId={currencyId}")]
        Task<HttpResponseMessage> GetAllCustomers([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("currencyId")] int? currencyId, CancellationToken cancellationToken);

        /// <summary>
        /// The start value is a nullable DateTime placed in the query string. Deleted below mirrors
        /// this shape on its own sub-route.
        /// </summary>
        [Get("/api/{company}/{branchId}/customers/Updated?start={start}")]
        Task<HttpResponseMessage> Updated([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);

        [Get("/api/{company}/{branchId}/customers/Deleted?start={start}")]
        Task<HttpResponseMessage> Deleted([AliasAs("start")] DateTime? start, [AliasAs("company")] string company, [AliasAs("branchId")] int branchId, CancellationToken cancellationToken);
    }
}
