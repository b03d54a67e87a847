/*
 * Keeps a local SQLite table of zones in step with the server and serves zone lists from it.
 * GetAllZonesAPI fetches the active company's zones over HTTP. Pull writes that list into the
 * local table, inserting unknown Ids and updating known ones, and GetAllZones reads the table back
 * for the current company. The connection is a static field that every constructor reassigns, so
 * all instances share the last one opened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Xamarin.Forms;

namespace LorroTix.Services
{
    /// <summary>
    /// Keeps a local SQLite copy of the zones, like the regions. GetAllZones reads only the local
    /// table; Pull refreshes it from the server.
    /// </summary>
    public class ZoneService : IZoneService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IZoneEndPoint> zoneEndPoint;
        private static SQLiteConnection _db;

        public ZoneService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            zoneEndPoint = new ApiManager<IZoneEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Zone>> GetAllZonesAPI()
        {
            var cts = new CancellationTokenSource();
            var task = zoneEndPoint.RemoteRequestAsync(zoneEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetZones(_settingsService.ActiveCompanySetting));
            zoneEndPoint.runningTasks.Add(task.Id, cts);
            return await _genericRepository.GetAsyncList<Zone>(task);
        }

        public async Task<ResponseModel<Zone>> GetAllZones()
        {
            var response = new ResponseModel<Zone>();
            // Filters on CompanyIdSetting, not on the ActiveCompanySetting the API call uses, and
            // copies only Id and Name; the method awaits nothing, so its task is already complete
            // when returned.
            response.ModelList = _db.Table<SQLLIteDB.Entity.Zone>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).ToList()
                .Select(x => new Zone
                {
                    Id = x.Id,
                    Name = x.Name
                }).ToList();
            return response;
        }

        /// <summary>
        /// Upsert by Id, each row tagged with model.CompanyId.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var insertList = new List<SQLLIteDB.Entity.Zone>();
            var updateList = new List<SQLLIteDB.Entity.Zone>();
            var response = await GetAllZonesAPI();
            // A null or empty ModelList leaves the table as it is; rows the server no longer
            // returns are never deleted.
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                foreach (var item in response.ModelList)
                {
                    // The lookup is by Id alone, across every company, so an existing row of
                    // another company is updated and retagged with model.CompanyId. Example:
                    // server Ids 1 and 2 with the table holding 2 gives 1 inserted and 2 updated.
                    var row = _db.Table<SQLLIteDB.Entity.Zone>().FirstOrDefault(x => x.Id == item.Id);
                    if (row == null)
                    {
                        insertList.Add(new SQLLIteDB.Entity.Zone
                        {
                            Id = item.Id,
                            Name = item.Name,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        row.Name = item.Name;
                        row.CompanyId = model.CompanyId;
                        updateList.Add(row);
                    }
                }
                // Each batch is written in its own transaction, inserts before updates.
                if (insertList.Count > 0)
                    _db.InsertAll(insertList.AsEnumerable(), true);
                if (updateList.Count > 0)
                    _db.UpdateAll(updateList.AsEnumerable(), true);
            }
        }
    }
}
