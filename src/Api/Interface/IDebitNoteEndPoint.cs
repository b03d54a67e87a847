using Refit;
using Newtonsoft.Json;
using LorroTix.Dto;
using LorroTix.Models;
using System.Threading;
using System.Net.Http;
using System.Threading.Tasks;

namespace LorroTix.Api.Interface
{
    /// <summary>
    /// Definitions of all methods will give rest service client code async method
    /// </summary>
    public interface IDebitNoteEndPoint
    {
        /// <summary>
        /// Every query value except company comes from the template. The order of the method
        /// parameters does not have to match the order in the URL.
        /// </summary>
        [Get("/DebitNote/GetDebitNotePaginated?Page={page}&PageSize={pageSize}&OrderBy={orderBy}&Sorting={sorting}&BranchId={branchId}&Filter={filter}")]
        Task<HttpResponseMessage> GetDebitNotePaginated(int page, int pageSize,
                                                 string orderBy, bool sorting, 
                                                 [Header("Company")]string company, int branchId, string filter, CancellationToken cancellationToken);

        /// <summary>
        /// request is the only complex parameter, so it becomes the body. branchId matches no
        /// placeholder and is sent as a query value.
        /// </summary>
        [Post("/DebitNote/DefineNewDebitNote")]
        Task<HttpResponseMessage> AddDebitNote(DebitNote request, [Header("Company")] string company, int branchId, CancellationToken cancellationToken);

        /// <summary>
        /// id fills the template, the DebitNote goes in the body, and branchId is appended to the
        /// query.
        /// </summary>
        [Post("/DebitNote/UpdateDebitNote?id={id}")]
        Task<HttpResponseMessage> EditDebitNote(DebitNote request, int id, [Header("Company")] string company, int branchId, CancellationToken cancellationToken);
        
        [Get("/DebitNote/GetProposedNumber")]
        Task<HttpResponseMessage> GetProposedNumber([Header("Company")] string company, int branchId, CancellationToken cancellationToken);

        [Get("/DebitNote/DeleteDebitNoteById?id={id}")]
        Task<HttpResponseMessage> DeleteDebitNote([Header("Company")] string company, int branchId, int id, CancellationToken cancellationToken);
    }
}
