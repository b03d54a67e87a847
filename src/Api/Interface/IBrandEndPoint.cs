using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    public partial interface IBrandEndPoint
    {
        Task<HttpResponseMessage> AddNewBrand(Brand request, string company, CancellationToken cancellationToken);
        /// <summary>
        /// page and pageSize are plain ints here, so they can never be null. sorting is a bool
        /// flag.
        /// </summary>
        Task<HttpResponseMessage> GetAllPaginatedBrands(int page, int pageSize, string orderBy, bool sorting, string company, string filter, CancellationToken cancellationToken);
        Task<HttpResponseMessage> GetAllBrands(string company, CancellationToken cancellationToken);
    }

}
