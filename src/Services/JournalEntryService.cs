/*
 * Wraps the remote journal entry endpoint: paginated listing, single lookup, proposed number, add,
 * edit and delete. Each method builds the call at UserInitiated priority with the active company
 * and branch from the settings service. It wraps the call with RemoteRequestAsync and records a
 * fresh CancellationTokenSource under the task's Id in the endpoint manager's runningTasks. It
 * then awaits the generic repository method that matches the operation, which produces the
 * returned ResponseModel<JournalEntry>. The endpoint manager is created once per service instance
 * and shared by all its calls.
 */
using LorroTix.Api.Core;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Interface;
using Fusillade;
using LorroTix.Enumerations;

namespace LorroTix.Services
{
    public class JournalEntryService : IJournalEntryService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Created in the constructor; its api yields the typed endpoint at a given priority, and
        /// its runningTasks receives each request's token source.
        /// </summary>
        readonly ApiManager<IJournalEntryEndPoint> JournalEntryEndPoint;
        public JournalEntryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            JournalEntryEndPoint = new ApiManager<IJournalEntryEndPoint>();
        }
        /// <summary>
        /// Paging, ordering and filter arguments are forwarded unchanged, with filter after company
        /// and branch; the reply is read with GetAsyncPaginatedList.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> GetAllJournalEntry(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            // A new source per call, so cancelling one request's token leaves other requests
            // unaffected.
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                            GetJournalEntryPaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, cts.Token));

            // Recorded under task.Id before awaiting, so the source is reachable by the task's Id
            // while the request runs; nothing here removes it afterwards.
            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncPaginatedList<JournalEntry>(task);

        }

        /// <summary>
        /// Deletes by id, with the id passed after company and branch, and returns whatever
        /// DeleteAsync reports.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> DeleteJournalEntries(int id)
        {
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                                              DeleteJournalEntry(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, cts.Token));

            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.DeleteAsync<JournalEntry>(task);
        }

        /// <summary>
        /// Sends the model first, then company and branch, and passes ReturnType.Model to
        /// PostAsync.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> AddJournalEntry(JournalEntry model)
        {
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                                                AddJournalEntry(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PostAsync<JournalEntry>(task, ReturnType.Model);
        }

        /// <summary>
        /// Depends only on the current company and branch; the reply is read with
        /// GetJsonResultAsync and typed as a JournalEntry response.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> GetProposedNumber()
        {
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                                                GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetJsonResultAsync<JournalEntry>(task);
        }

        /// <summary>
        /// Takes a whole JournalEntry but uses only its Id, so model must be non-null; for example,
        /// a model whose Id is 7 requests entry 7 under the active company and branch.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> GetJournalEntryById(JournalEntry model)
        {
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                                                GetJournalEntryById(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, model.Id, cts.Token));

            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsync<JournalEntry>(task);
        }

        /// <summary>
        /// Passes model and model.Id as separate arguments, so the Id must be set before calling;
        /// the task goes through PutAsync with ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<JournalEntry>> EditJournalEntry(JournalEntry model)
        {
            var cts = new CancellationTokenSource();
            var task = JournalEntryEndPoint.RemoteRequestAsync(JournalEntryEndPoint.api.GetApi(Priority.UserInitiated).
                                                               EditJournalEntry(model, model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cts.Token));

            JournalEntryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.PutAsync<JournalEntry>(task, ReturnType.Model);
        }
    }
}
