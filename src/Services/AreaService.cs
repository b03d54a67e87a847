/*
 * Keeps a local SQLite copy of areas in step with the remote API. GetAllAreasAPI fetches the list
 * online for the active company, and Pull merges that list into the local Area table. GetAllAreas
 * reads only the local table for the current company id, so it returns whatever the last Pull
 * stored and nothing newer until Pull runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class AreaService : IAreaService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IAreaEndPoint> areaEndPoint;
        /// <summary>
        /// Static, so all instances share one connection; each constructor call replaces it with
        /// the one obtained from the ISQLConnection dependency.
        /// </summary>
        private static SQLiteConnection _db;

        public AreaService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            areaEndPoint = new ApiManager<IAreaEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Models.Area>> GetAllAreasAPI()
        {
            var cts = new CancellationTokenSource();
            Task<HttpResponseMessage> response = areaEndPoint.RemoteRequestAsync(
                                                 areaEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetAreas(_settingsService.ActiveCompanySetting, default(CancellationToken)));
            areaEndPoint.runningTasks.Add(response.Id, cts);
            return await _genericRepository.GetAsyncList<Models.Area>(response);
        }
        public async Task<ResponseModel<Models.Area>> GetAllAreas()
        {
            var model = new ResponseModel<Models.Area>();
            // The cast makes the Select below run as LINQ to Objects over rows already filtered by
            // CompanyIdSetting, and each entity is copied field by field into a Models.Area.
            model.ModelList = ((IEnumerable<LorroTix.SQLLIteDB.Entity.Area>)_db.Table<LorroTix.SQLLIteDB.Entity.Area>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting)).Select(x => { return new Models.Area
            {
                Id = x.Id,
                Name = x.Name,
                regionId = x.regionId,
                regionName = x.regionName,
                zoneId = x.zoneId,
                zoneName = x.zoneName,
                territoryId = x.territoryId,
                territoryName = x.territoryName
            }; }).ToList();
            return model;
        }
		/// <summary>
		/// Upserts the API list. For each item, a local row with the same Id is updated in place;
		/// otherwise a new row is queued for insert. For example, 3 items of which 1 already exists
		/// give 2 inserts and 1 update. Local rows absent from the API list are left untouched, and
		/// a null or empty list changes nothing.
		/// </summary>
		public async Task Pull(FilterModel model)
        {
            List<LorroTix.SQLLIteDB.Entity.Area> insertList = new List<LorroTix.SQLLIteDB.Entity.Area>();
            List<LorroTix.SQLLIteDB.Entity.Area> updateList = new List<LorroTix.SQLLIteDB.Entity.Area>();
            
            var ListJson = await GetAllAreasAPI();            
            if (ListJson.ModelList != null && ListJson.ModelList.Count > 0)
            {
                foreach (var item in ListJson.ModelList)
                {
                    // Matching is by Id alone, so an existing row is reassigned to model.CompanyId
                    // even if it was stored under another company.
                    LorroTix.SQLLIteDB.Entity.Area record = _db.Table<LorroTix.SQLLIteDB.Entity.Area>().FirstOrDefault(x => x.Id == item.Id);
                    if (record == null)
                    {
                        insertList.Add(new LorroTix.SQLLIteDB.Entity.Area() {
                            Id = item.Id,
                            Name = item.Name,
                            regionId =item.regionId,
                            regionName =item.regionName,
                            zoneId =item.zoneId,
                            zoneName =item.zoneName,
                            territoryId =item.territoryId,
                            territoryName =item.territoryName,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        record.Name = item.Name;
                        record.regionId =item.regionId;
                        record.regionName =item.regionName;
                        record.zoneId =item.zoneId;
                        record.zoneName =item.zoneName;
                        record.territoryId =item.territoryId;
                        record.territoryName =item.territoryName;
                        record.CompanyId = model.CompanyId;
                        updateList.Add(record);
                    }
                }
                // Inserts and updates run as two separate transactions, inserts first, so a
                // failure in the update batch does not undo the inserts.
                if (insertList.Count > 0)
                {
                    _db.InsertAll(insertList.AsEnumerable(), runInTransaction:true);
                }
                if (updateList.Count > 0)
                {
                    _db.UpdateAll(updateList.AsEnumerable(), runInTransaction: true);
                }
            }
        }
    }
}
