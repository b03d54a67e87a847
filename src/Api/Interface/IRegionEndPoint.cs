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
        /// <summary>
        /// company goes into the query without escaping.
        /// </summary>
        [Get("/api/Region/GetRegions")]
        [QueryUriFormat(UriFormat.Unescaped)]
        Task<HttpResponseMessage> GetRegions(string company, CancellationToken cancellationToken);

    }
}
