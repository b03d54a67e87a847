/*
 * Declares a single Refit GET that lists units for a company and branch, filtered by the isActive
 * query flag, and returns the raw response unparsed.
 */
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public interface IUnitEndPoint {
        [Get("/api/{company}/{branchId}/products/Unit?isActive={isActive}")]
        Task<HttpResponseMessage> GetUnits([AliasAs("company")] string company, [AliasAs("branchId")] int branchId, [AliasAs("isActive")] bool isActive, CancellationToken cancellationToken);
    }
}
