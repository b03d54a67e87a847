/*
 * Wraps the credit-note endpoints for paged listing, create, edit, proposed-number lookup and
 * delete, each scoped to a company and branch. Every method reads ActiveCompanySetting and
 * BranchIdSetting from ISettingsService at call time, so a company or branch switch takes effect
 * on the next call without rebuilding the service. Each method starts the request through
 * ApiManager and records a new CancellationTokenSource under the request's Id in runningTasks. It
 * then awaits the IGenericRepository method that fits the call: paged list, post, put, JSON result
 * or delete.
 */
using System;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Models;
using LorroTix.Api.Interface;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using SQLite;
using Xamarin.Forms;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;

namespace LorroTix.Services
{
    public class CreditNoteService : ICreditNoteService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICreditNoteEndPoint> CreditNoteEndPoint;
        public CreditNoteService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            CreditNoteEndPoint = new ApiManager<ICreditNoteEndPoint>();
        }

        /// <summary>
        /// page and pageSize go to the server as given, and nothing here checks that they are
        /// positive. orderBy, ascsorting and filter are also passed through untouched.
        /// </summary>
        public async Task<ResponseModel<CreditNote>> GetAllCreditNote(int page, int pageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = CreditNoteEndPoint.RemoteRequestAsync(CreditNoteEndPoint.api.GetApi().GetCreditNotePaginated(page, pageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, filter, default(CancellationToken)));
            CreditNoteEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncPaginatedList<CreditNote>(requestSync);
        }

        public async Task<ResponseModel<CreditNote>> AddCreditNote(CreditNote model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = CreditNoteEndPoint.RemoteRequestAsync(CreditNoteEndPoint.api.GetApi().AddCreditNote(model, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            CreditNoteEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<CreditNote>(requestSync);
        }

        public async Task<ResponseModel<CreditNote>> EditCreditNote(CreditNote model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The Id is sent both inside model and as a separate argument, so model.Id must
            // already hold the stored note's Id before EditCreditNote is called.
            var requestSync = CreditNoteEndPoint.RemoteRequestAsync(CreditNoteEndPoint.api.GetApi().EditCreditNote(model,model.Id, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            CreditNoteEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.PutAsync<CreditNote>(requestSync);
        }

        public async Task<ResponseModel<CreditNote>> GetProposedNumber()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = CreditNoteEndPoint.RemoteRequestAsync(CreditNoteEndPoint.api.GetApi().GetProposedNumber(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            CreditNoteEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
           // The reply is read through GetJsonResultAsync rather than a list or post reader, since
           // the proposal concerns a single credit note.
           return await _genericRepository.GetJsonResultAsync<CreditNote>(requestSync);
        }

        public async Task<ResponseModel<CreditNote>> DeleteCreditNotes(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Here the company and branch come before id, unlike AddCreditNote and EditCreditNote,
            // where the model leads. Keep this argument order when changing the endpoint call.
            var requestSync = CreditNoteEndPoint.RemoteRequestAsync(CreditNoteEndPoint.api.GetApi().DeleteCreditNote(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, id, default(CancellationToken)));
            CreditNoteEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.DeleteAsync<CreditNote>(requestSync);
        }
    }
}
