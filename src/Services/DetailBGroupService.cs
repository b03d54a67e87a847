/*
 * Caches detail B groups in SQLite. Pull replaces the whole table with the server's list for the
 * active company and branch, tagging each row with CompanyIdSetting. GetAllDetailBGroup reads back
 * the rows for that same company id, and GetAllDetailBGroupAPI fetches from the server without
 * touching the table.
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
    internal class DetailBGroupService : IDetailBGroupService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Static field shared by every instance; each construction overwrites it with the
        /// connection from ISQLConnection.
        /// </summary>
        private static SQLiteConnection _db;

        private readonly ApiManager<IDetailBGroupEndPoint> detailBGroupEndPoint;

        public DetailBGroupService(IGenericRepository genericRepository, ISettingsService settingsService) 
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;

            detailBGroupEndPoint = new ApiManager<IDetailBGroupEndPoint>();

            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }


        /// <summary>
        /// Remote fetch only; the result is neither stored nor filtered locally.
        /// </summary>
        public async Task<ResponseModel<DetailBGroup>> GetAllDetailBGroupAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = detailBGroupEndPoint.RemoteRequestAsync<HttpResponseMessage>(detailBGroupEndPoint.api.GetApi().GetDetailBGroup(_settingsService.ActiveCompanySetting,_settingsService.BranchIdSetting, cancellationTokenSource.Token));
            detailBGroupEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<DetailBGroup>(httpResponse);
        }
        /// <summary>
        /// Contains no await and completes synchronously. The filter uses CompanyIdSetting, which
        /// is the value Pull writes into CompanyId, so only rows from pulls made under the current
        /// setting are returned.
        /// </summary>
        public async Task<ResponseModel<DetailBGroup>> GetAllDetailBGroup()
        {
            ResponseModel<DetailBGroup> responseModel = new ResponseModel<DetailBGroup>();
            responseModel.ModelList = _db.Table<DL.DetailBGroup>()
                  .Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new DetailBGroup { Name = x.Name, Id = x.Id, IsDefault = x.IsDefault, IsActive = x.IsActive }
                  ).ToList();
            return responseModel;
        }

        /// <summary>
        /// Must run before GetAllDetailBGroup can return anything for a company.
        /// </summary>
        public async Task Pull()
        {
            ResponseModel<DetailBGroup> responseDataDL =await GetAllDetailBGroupAPI();

            // Skips the replace when the reply holds no list or an empty one, keeping the previous
            // cache.
            if(responseDataDL.ModelList != null && responseDataDL.ModelList.Count > 0)
            {

                // Deferred query: rows are built during InsertAll, after the table is emptied.
                // Five groups from the server become five rows with the current company id.
                var data = responseDataDL.ModelList.Select(x =>
                {
                    return new DL.DetailBGroup
                     {
                        Id = x.Id,
                        Name = x.Name,
                        CompanyId = _settingsService.CompanyIdSetting,
                        IsDefault = x.IsDefault,
                        IsActive = x.IsActive

                    };

                });
                   // Id alone is the key, so rows cached for another company would clash with these
                   // Ids: the whole table is replaced, once the server's list has arrived.
                   _db.DeleteAll<DL.DetailBGroup>();
                   _db.InsertAll(data);
            }

        }


    }
}
