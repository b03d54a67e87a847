/*
 * Declares a Refit client that lists regions for one company, scoped by company alone with no
 * branch and returning the raw response.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Models;
using Refit;
using System.Net.Http;
using System.Threading;

namespace LorroTix.Api.Interface
{
    public interface IRegionEndPoint
    {
        [Get("/api/{company}/Regions")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetRegions(string company, CancellationToken cancellationToken);

    }
}
