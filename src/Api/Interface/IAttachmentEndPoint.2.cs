using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace LorroTix.Api.Interface
{

    public interface IAttachmentEndPoint
    {
        /// <summary>
        /// Each StreamPart becomes one multipart section, separated by this boundary string. All
        /// the given files go up in a single request.
        /// </summary>
        [MultipartAttribute("----MyGreatBoundary")]
        [Post("/api/{company}/{branchId}/attachments/{source}/{sourceId}")]
        Task<HttpResponseMessage> AddAttachment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId,
            [AliasAs("source")] string source, [AliasAs("sourceId")] int? sourceId,
             IEnumerable<StreamPart> files, CancellationToken cancellationToken);


        [Delete("/api/{company}/{branchId}/attachments/{id}")]
        Task<HttpResponseMessage> DeleteAttachment([AliasAs("company")] string company, [AliasAs("branchId")] int branchId,
            [AliasAs("id")] int id, CancellationToken cancellationToken);

    }
}
