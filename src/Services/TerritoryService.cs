/*
 * Keeps a local SQLite table of territories in step with the server and reads it back as model
 * objects. GetAllTerritoriesAPI fetches the remote list for the active company. Pull feeds that
 * list into the Territory table, inserting rows for unknown ids and overwriting known ones.
 * GetAllTerritories maps the stored rows for the current company id setting into Models.Territory
 * objects, so it returns only what an earlier Pull or other writer has stored.
 */
using SQLite;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Internals;
using Territory = LorroTix.SQLLIteDB.Entity.Territory;

namespace LorroTix.Services
{
    class TerritoryService : ITerritoryService
    {

        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ITerritoryEndPoint> territoryEndPoint;
        /// <summary>
        /// Static, so all instances share one connection, and each constructor call replaces it
        /// with whatever the dependency service returns.
        /// </summary>
        private static SQLiteConnection _db;

        public TerritoryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            territoryEndPoint = new ApiManager<ITerritoryEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Models.Territory>> GetAllTerritoriesAPI()
        {
            // A new token source per call, stored in runningTasks under the request task's Id
            // before the response is awaited.
            var cts = new CancellationTokenSource();
            var task = territoryEndPoint.RemoteRequestAsync(territoryEndPoint.api.GetApi().GetTerritories(_settingsService.ActiveCompanySetting, cts.Token));
            territoryEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Models.Territory>(task);
        }

        public async Task<ResponseModel<Models.Territory>> GetAllTerritories()
        {
            ResponseModel<Models.Territory> model = new ResponseModel<Models.Territory>();
            // Filters on CompanyIdSetting, which is a different setting from the
            // ActiveCompanySetting sent to the server. Nothing is awaited here, so the query runs
            // synchronously and the returned task is already complete.
            model.ModelList = _db.Table<Territory>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new Models.Territory()
            {
                Id = x.Id
                , Name = x.Name
                , regionId = x.regionId
                , regionName = x.regionName
                , zoneId = x.zoneId
                , zoneName = x.zoneName
            }).ToList();
            return model;
        }

        public async Task Pull(FilterModel model)
        {
            List<Territory> insertList = new List<Territory>();
            List<Territory> updateList = new List<Territory>();
            ResponseModel<Models.Territory> resp = await GetAllTerritoriesAPI();

            // A null or empty response writes nothing, and local rows absent from the response are
            // never deleted.
            if (resp.ModelList != null &&  resp.ModelList.Count > 0)
            {
                foreach (Models.Territory item in resp.ModelList)
                {
                    // Matches on Id alone, not company, so a stored row is updated and restamped
                    // with model.CompanyId. One query runs per item: a response of ids 5, 7 and 9
                    // with only 5 stored gives two inserts and one update.
                    Territory territory = _db.Table<Territory>().FirstOrDefault(x => x.Id == item.Id);
                    if (territory == null)
                    {
                        insertList.Add(new Territory() {
                            Id = item.Id
                        ,
                            Name = item.Name
                        ,
                            regionId = item.regionId
                        ,
                            regionName = item.regionName
                        ,
                            zoneId = item.zoneId
                        ,
                            zoneName = item.zoneName
                        ,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        territory.Name = item.Name;
                        territory.regionId = item.regionId;
                        territory.regionName = item.regionName;
                        territory.zoneId = item.zoneId;
                        territory.zoneName = item.zoneName;
                        territory.CompanyId = model.CompanyId;
                        
                        updateList.Add(territory);
                    }
                }

                if (insertList.Count > 0)
                {
                    // The second argument to InsertAll and UpdateAll wraps each batch in its own
                    // transaction.
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }
                if (updateList.Count > 0) {
                    _db.UpdateAll(updateList.AsEnumerable(), true);
                }
            }
        }

    }
}
