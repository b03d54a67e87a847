/*
 * Performs debit note operations against a remote endpoint: paged listing, create, update, delete
 * and fetching a proposed number, each scoped to the active company and branch from settings. Each
 * method starts its endpoint call through one shared ApiManager, registers its cancellation source
 * under the request task's Id in runningTasks before awaiting, and lets the generic repository
 * turn the task into a ResponseModel, using a different repository method for paged reads,
 * creates, updates, deletes and the proposed number.
 */
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace LorroTix.Services
{
    public class DebitNoteService : IDebitNoteService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Shared by every method of this service; its runningTasks registry holds the cancellation
        /// source of each request started here, and that registry is the only place the sources are
        /// kept.
        /// </summary>
        private readonly ApiManager<IDebitNoteEndPoint> DebitNoteEndPoint;

        public DebitNoteService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            DebitNoteEndPoint = new ApiManager<IDebitNoteEndPoint>();
        }

        /// <summary>
        /// Paging, ordering and filter values go to the endpoint unchanged and in this order, with
        /// company and branch placed between the sort flag and the filter; the paginated variant of
        /// the repository is used here, unlike the other reads in this class.
        /// </summary>
        public async Task<ResponseModel<DebitNote>> GetAllDebitNote(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DebitNoteEndPoint.RemoteRequestAsync(
                DebitNoteEndPoint.api.GetApi(Priority.UserInitiated).GetDebitNotePaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, taskCancellation.Token));

            DebitNoteEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncPaginatedList<DebitNote>(requestTask);
        }

        public async Task<ResponseModel<DebitNote>> AddDebitNote(DebitNote model)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DebitNoteEndPoint.RemoteRequestAsync(
                DebitNoteEndPoint.api.GetApi(Priority.UserInitiated).AddDebitNote(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            DebitNoteEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            // The same ReturnType.Model flag is passed by EditDebitNote, so the repository handles
            // create and update results alike, differing only in PostAsync versus PutAsync.
            return await _genericRepository.PostAsync<DebitNote>(requestTask, ReturnType.Model);
        }

        public async Task<ResponseModel<DebitNote>> EditDebitNote(DebitNote model)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            // model.Id is sent as its own argument as well as inside the body, so the note
            // addressed is whatever Id the model holds at call time; a model whose Id was never
            // set sends that property's default value.
            var requestTask = DebitNoteEndPoint.RemoteRequestAsync(
                DebitNoteEndPoint.api.GetApi(Priority.UserInitiated).EditDebitNote(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            DebitNoteEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.PutAsync<DebitNote>(requestTask, ReturnType.Model);
        }

        public async Task<ResponseModel<DebitNote>> GetProposedNumber()
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = DebitNoteEndPoint.RemoteRequestAsync(
                DebitNoteEndPoint.api.GetApi(Priority.UserInitiated).GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            DebitNoteEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            // Uses the JSON-result repository call rather than a list or model call; the proposed
            // number comes back wrapped in a DebitNote-typed ResponseModel.
            return await _genericRepository.GetJsonResultAsync<DebitNote>(requestTask);
        }

        public async Task<ResponseModel<DebitNote>> DeleteDebitNotes(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            // Only the id, company and branch identify the note to delete; no model body is sent.
            var requestTask = DebitNoteEndPoint.RemoteRequestAsync(
                DebitNoteEndPoint.api.GetApi(Priority.UserInitiated).DeleteDebitNote(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, taskCancellation.Token));

            DebitNoteEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.DeleteAsync<DebitNote>(requestTask);
        }
    }
}
