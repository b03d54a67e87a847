/*
 * Declares the Refit contract for company-level employee records: a paged list, lookups of default
 * and single employees, and create, update and delete. Routes carry only the company, with no
 * branch segment. Each call returns the raw HttpResponseMessage, leaving status checks and
 * deserialization to the caller.
 */
using Refit;
using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IEmployeesEndPoint
    {
        /// <summary>
        /// Uses the same paging shape as the other list endpoints: pageSize becomes the size query
        /// key and sorting becomes ascending.
        /// </summary>
        [Get("/api/{company}/Employees?page={page}&size={pageSize}&orderBy={orderBy}&ascending={sorting}&filter={filter}")]
        Task<HttpResponseMessage> GetEmployeesPaginated([AliasAs("page")] int page,
                                                             [AliasAs("pageSize")] int pageSize,
                                                             [AliasAs("orderBy")] string orderBy,
                                                             [AliasAs("sorting")] bool sorting,
                                                             [AliasAs("company")] string company,
                                                             [AliasAs("filter")] string filter,
                                                             CancellationToken cancellationToken);
        /// <summary>
        /// Sends no body; the company and numeric id in the route pick the employee to remove.
        /// </summary>
        [Delete("/api/{company}/Employees/{id}")]
        Task<HttpResponseMessage> DeleteEmployees([AliasAs("company")] string company,
                                                     [AliasAs("id")] int id,
                                                     CancellationToken cancellationToken);
        /// <summary>
        /// Sends a POST with no id in the route, and the whole Employees object travels in the
        /// body.
        /// </summary>
        [Post("/api/{company}/Employees")]
        Task<HttpResponseMessage> AddEmployee([Body] Employees request,
                                                    [AliasAs("company")] string company,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// The route id selects the record, and the Employees body carries its new values. Refit
        /// binds by name, so putting id before company in the parameter list does not change the
        /// URL.
        /// </summary>
        [Put("/api/{company}/Employees/{id}")]
        Task<HttpResponseMessage> EditEmployee([Body] Employees request,
                                                     [AliasAs("id")] int id,
                                                    [AliasAs("company")] string company,
                                                    CancellationToken cancellationToken);
        /// <summary>
        /// Requests the fixed Default segment under the company's employees; no id or paging values
        /// are sent.
        /// </summary>
        [Get("/api/{company}/Employees/Default")]
        Task<HttpResponseMessage> GetAllDefaultEmployees([AliasAs("company")] string company,
                                                  CancellationToken cancellationToken);
        /// <summary>
        /// Fetches one employee by the company and numeric id in the route, with no body.
        /// </summary>
        [Get("/api/{company}/Employees/{id}")]
        Task<HttpResponseMessage> GetEmployeeById([AliasAs("company")] string company,
                                              [AliasAs("id")] int id,
                                             CancellationToken cancellationToken);
    }
}
