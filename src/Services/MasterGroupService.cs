/*
 * Keeps a local SQLite copy of master groups in step with the remote API. Pull fetches the list
 * through GetAllMasterGroupAPI and, when the list is non-empty, runs DeleteAll and then inserts
 * the response. GetAllMasterGroup later reads the stored rows back without any network call.
 * Remote calls are scoped by ActiveCompanySetting and BranchIdSetting, while stored rows are keyed
 * by CompanyIdSetting.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class MasterGroupService : IMasterGroupService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IMasterGroupEndPoint> masterGroupEndPoint;
        /// <summary>
        /// Static, so each new instance of this service reassigns the one connection shared by all
        /// instances.
        /// </summary>
        private static SQLiteConnection _db;

        public MasterGroupService(IGenericRepository genericRepository, ISettingsService settingsService)

        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            masterGroupEndPoint = new ApiManager<IMasterGroupEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<MasterGroup>> GetAllMasterGroupAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = masterGroupEndPoint.RemoteRequestAsync(masterGroupEndPoint.api.GetApi(Priority.UserInitiated).GetMasterGroups(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            // The token source is stored in the manager's runningTasks under the request's Id,
            // which ties the pending call to its cancellation token.
            masterGroupEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            return await _genericRepository.GetAsyncList<MasterGroup>(request);
        }

        public async Task<ResponseModel<MasterGroup>> GetAllMasterGroup()
        {
            ResponseModel<MasterGroup> _posResponse = new ResponseModel<MasterGroup>();

            // Only rows whose CompanyId equals CompanyIdSetting are returned, and an empty match
            // gives an empty list rather than null. Nothing is awaited here, so the method
            // completes synchronously.
            _posResponse.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.MasterGroup>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting)
                .Select(x => new LorroTix.Models.MasterGroup
                {
                    Name = x.Name,
                    Id = x.Id,
                    IsDefault = x.IsDefault,
                    IsActive = x.IsActive
                }).ToList();

            return _posResponse;
        }
        public async Task Pull()
        {
            var postresponse = await GetAllMasterGroupAPI();

            // A null or empty response inserts nothing and keeps the stored rows.
            if (postresponse.ModelList != null && postresponse.ModelList.Count > 0)
            {
                _db.DeleteAll<LorroTix.Models.MasterGroup>();
                // Each row is stamped with CompanyIdSetting, the key GetAllMasterGroup filters on,
                // not with the ActiveCompanySetting sent in the request.
                var list = postresponse.ModelList.Select(x => new LorroTix.SQLLIteDB.Entity.MasterGroup
                {
                    Id = x.Id,
                    Name = x.Name,
                    CompanyId = _settingsService.CompanyIdSetting,
                    IsDefault = x.IsDefault,
                    IsActive = x.IsActive
                });

                // The second argument runs the whole insert in a single transaction.
                _db.InsertAll(list.AsEnumerable(), true);
            }
        }
    }
}
