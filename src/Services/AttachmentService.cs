/*
 * Uploads and deletes attachments through the remote API, scoping each call by the active company
 * and branch settings. Both methods start the request, record a CancellationTokenSource in
 * runningTasks under the task's Id, and then await the generic repository's parsing.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    class AttachmentService : IAttachmentService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IAttachmentEndPoint> attachmentEndPoint;

        public AttachmentService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            attachmentEndPoint = new ApiManager<IAttachmentEndPoint>();
        }

        public async Task<ResponseModel<Models.Attachment>> AddAttachment(Models.Attachment model)
        {
            var cts = new CancellationTokenSource();
            // Only Source, SourceId and Files are taken from the model, and each goes to the
            // endpoint as a separate argument.
            Task<HttpResponseMessage> response = attachmentEndPoint.RemoteRequestAsync(
                                                 attachmentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).AddAttachment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Source, model.SourceId, model.Files, default(CancellationToken)));
            attachmentEndPoint.runningTasks.Add(response.Id, cts);
            // The reply is read as a list of attachments rather than a single one.
            return await _genericRepository.PostAsync<Models.Attachment>(response,ReturnType.ModelList);
        }
                
        /// <summary>
        /// Deletes by attachment id under the current company and branch; the repository's
        /// DeleteAsync builds the result.
        /// </summary>
        public async Task<ResponseModel<Models.Attachment>> DeleteAttachment(int id)
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = attachmentEndPoint.RemoteRequestAsync(
                                                 attachmentEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).DeleteAttachment(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            attachmentEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.DeleteAsync<Models.Attachment>(response);
        }
    }
}
