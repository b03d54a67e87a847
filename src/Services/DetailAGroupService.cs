/*
 * Keeps a local SQLite copy of detail A groups and serves reads from it. Pull fetches the list
 * from the remote API for the active company and branch, stamps each row with the current
 * CompanyIdSetting and replaces the table. GetAllDetailAGroup then returns only the rows whose
 * CompanyId matches that setting. A read shows what the last Pull stored for that company, and
 * nothing for a company no Pull has filled.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using DL = LorroTix.SQLLIteDB.Entity;
using Xamarin.Forms;
using SQLite;
using LorroTix.SQLLIteDB;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    internal class DetailAGroupService : IDetailAGroupService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Static, so all instances share one connection field; each constructor reassigns it from
        /// the platform's ISQLConnection service.
        /// </summary>
        private static SQLiteConnection _db;

        private readonly ApiManager<IDetailAGroupEndPoint> detailAGroupEndPoint;

        public DetailAGroupService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;

            detailAGroupEndPoint = new ApiManager<IDetailAGroupEndPoint>();

            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Has no await, so it runs synchronously and returns an already completed task. Rows are
        /// matched on CompanyIdSetting, the same value Pull stamps onto them, so a pull shows up
        /// here as long as that setting has not changed in between.
        /// </summary>
        public async Task<ResponseModel<DetailAGroup>> GetAllDetailAGroup()
        {
            ResponseModel<DetailAGroup> responseModel = new ResponseModel<DetailAGroup>();

            responseModel.ModelList = _db.Table<DL.DetailAGroup>()
                  .Where(x => x.CompanyId == _settingsService.CompanyIdSetting)
                  .Select(x =>
                  {
                      return new DetailAGroup
                      {
                          Name = x.Name,
                          Id = x.Id,
                          IsDefault=x.IsDefault,
                          IsActive=x.IsActive
                      };


                  }).ToList();
            return responseModel; 
        }

        /// <summary>
        /// Goes straight to the server for the active company and branch, bypassing the local
        /// table.
        /// </summary>
        public async Task<ResponseModel<DetailAGroup>> GetAllDetailAGroupAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = detailAGroupEndPoint.RemoteRequestAsync<HttpResponseMessage>(detailAGroupEndPoint.api.GetApi().GetDetailAGroup(_settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, cancellationTokenSource.Token));
            detailAGroupEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<DetailAGroup>(httpResponse);
        }

        public async Task Pull()
        {
            ResponseModel<DetailAGroup> responseDataDL = await GetAllDetailAGroupAPI();

            // A null or empty reply leaves the cached table as it was, so a failed or empty fetch
            // does not wipe local data.
            if (responseDataDL.ModelList != null && responseDataDL.ModelList.Count > 0)
            {

                // Select is lazy. The mapping, including the read of CompanyIdSetting, runs only
                // when InsertAll enumerates it, after DeleteAll. For example, three groups from
                // the server leave exactly three rows, each stamped with the current company id.
                var data = responseDataDL.ModelList.Select(x =>
                {
                    return new DL.DetailAGroup
                    {
                        Id = x.Id,
                        Name = x.Name,
                        CompanyId=_settingsService.CompanyIdSetting,
                        IsDefault=x.IsDefault,
                        IsActive=x.IsActive
                    };

                });
                // Id alone is the key, so rows cached for another company would clash with these
                // Ids: the whole table is replaced, once the server's list has arrived.
                _db.DeleteAll<DL.DetailAGroup>();
                _db.InsertAll(data);
            }

        }


    }
}
