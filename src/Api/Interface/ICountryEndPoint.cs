/*
 * Refit client for location reference data. It lists all countries, and it lists the cities or
 * time zones of one country, with countryId in the path.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{

    public partial interface ICountryEndPoint
    {
        [Get("/api/countries")]
        Task<HttpResponseMessage> GetCountries(CancellationToken cancellationToken);
        /// <summary>
        /// countryId is written into the path, so one request returns the cities of a single
        /// country.
        /// </summary>
        [Get("/api/countries/{countryId}/Cities")]
        Task<HttpResponseMessage> GetCities(int countryId, CancellationToken cancellationToken);
        [Get("/api/countries/{countryId}/Timezones")]
        Task<HttpResponseMessage> GetTimezones(int countryId, CancellationToken cancellationToken);
    }

}
