/*
 * Declares a Refit client that uploads files in a multipart POST to a source record within a
 * company branch, and deletes attachments by id.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Refit;
using System.Collections.Generic;

namespace LorroTix.Api.Interface
{
    public interface IAttachmentEndPoint
    {
        /// <summary>
        /// Each stream goes out as a multipart part named files.
        /// </summary>
        [MultipartAttribute("----MyGreatBoundary")]
        [Post("/api/{company}/{branchId}/attachments/{source}/{sourceId}")]
        Task<HttpResponseMessage> AddAttachment(string company, int branchId, string source, int? sourceId, [AliasAs("files")]IEnumerable<StreamPart> files, CancellationToken cancellationToken = default);

        [Delete("/api/{company}/{branchId}/attachments/{id}")]
        Task<HttpResponseMessage> DeleteAttachment(string company, int branchId, int id, CancellationToken cancellationToken = default);
    }
}
