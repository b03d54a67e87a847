/*
 * Calls the referral-program API for the signed-in user to get the user's profile, the current
 * points summary and a paged points history. Each method creates a CancellationTokenSource and
 * passes its token to the endpoint call at UserInitiated priority. It then registers the source in
 * runningTasks under the Id of the task that RemoteRequestAsync returns, and awaits a generic
 * repository helper for the typed ResponseModel. None of these calls sends a company or branch
 * setting.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    internal class ReferralProgramService : IReferralProgramService
    {
        #region Variables

        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        private readonly ApiManager<IReferralProgramEndPoint> _referralProgramEndPoint;

        #endregion

        #region Constructors

        public ReferralProgramService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            _referralProgramEndPoint = new ApiManager<IReferralProgramEndPoint>();
        }

        #endregion

        #region Reference
        /// <summary>
        /// Reads the profile through PostAsync with ReturnType.Model, asking for a single
        /// UserProfile rather than a list.
        /// </summary>
        public async Task<ResponseModel<UserProfile>> GetCurrentLoggedInUser()
        {
            var ctok = new CancellationTokenSource();
            var task = _referralProgramEndPoint.RemoteRequestAsync(_referralProgramEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCurrentLoggedInUser(ctok.Token));
            _referralProgramEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PostAsync<UserProfile>(task, ReturnType.Model);
        }

        public async Task<ResponseModel<ReferralProgram>> GetCurrentPointsInfo()
        {
            var ctok = new CancellationTokenSource();
            var task = _referralProgramEndPoint.RemoteRequestAsync(_referralProgramEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetCurrentPointsInfo(ctok.Token));
            _referralProgramEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetAsync<ReferralProgram>(task);
        }

        /// <summary>
        /// The defaults ask for page 1 with 10 entries, ordered by CreatedOn with the newest first
        /// (ascending is false). page is nullable and passed on as is. The endpoint takes orderBy
        /// before filter, which is the reverse of this method's parameter order.
        /// </summary>
        public async Task<ResponseModel<PointHistoryResult>> GetPointsLogs(int? page = 1, int size = 10, string filter = null, string orderBy = "CreatedOn", bool ascending = false)
        {
            var ctok = new CancellationTokenSource();
            var task = _referralProgramEndPoint.RemoteRequestAsync(_referralProgramEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetPointsLogs(page, size, orderBy, filter, ascending, ctok.Token));
            _referralProgramEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.PostAsync<PointHistoryResult>(task, ReturnType.Model);
        }
        #endregion
    }
}
