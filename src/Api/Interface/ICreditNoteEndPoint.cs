using LorroTix.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{

    public partial interface ICreditNoteEndPoint
    {
        Task<HttpResponseMessage> GetCreditNotePaginated(int page, int pageSize, string orderBy, bool sorting, string company, int branchId, string filter, CancellationToken cancellationToken);

        Task<HttpResponseMessage> AddCreditNote(CreditNote request, string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// The id comes second here but last in DeleteCreditNote. Each signature keeps its own
        /// order.
        /// </summary>
        Task<HttpResponseMessage> EditCreditNote(CreditNote request, int id, string company, int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> GetProposedNumber(string company, int branchId, CancellationToken cancellationToken);

        Task<HttpResponseMessage> DeleteCreditNote(string company, int branchId, int id, CancellationToken cancellationToken);
    }

}
