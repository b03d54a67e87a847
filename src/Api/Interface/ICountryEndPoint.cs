using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{

    public partial interface ICountryEndPoint
    {
        Task<HttpResponseMessage> GetCountries(CancellationToken cancellationToken);
        /// <summary>
        /// Cities and time zones are both looked up by the country's id.
        /// </summary>
        Task<HttpResponseMessage> GetCities(int countryId, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetTimezones(int countryId, CancellationToken cancellationToken);
    }

}
