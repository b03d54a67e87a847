/*
 * Keeps a local SQLite copy of sub-areas in step with the server. Pull fetches the list for the
 * active company and branch through GetAllSubAreaAPI. When that list is non-empty, it writes the
 * rows locally stamped with CompanyIdSetting. GetAllSubAreas later reads only rows matching that
 * same setting and maps them back to the API model. The connection comes from the Xamarin.Forms
 * DependencyService.
 */
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorroTix.Services
{
    internal class SubAreaService : ISubAreaService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        readonly ApiManager<ISubAreaEndPoint> subAreaEndPoint;

        /// <summary>
        /// Static, so all instances share one connection; each constructor call replaces it with
        /// the one DependencyService returns.
        /// </summary>
        private static SQLite.SQLiteConnection _db;
        public SubAreaService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            subAreaEndPoint = new ApiManager<ISubAreaEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<SubArea>> GetAllSubAreaAPI()
        {
            var tokenSource = new CancellationTokenSource();
            Task<HttpResponseMessage> task = subAreaEndPoint.RemoteRequestAsync(subAreaEndPoint.api.GetApi(Priority.UserInitiated).GetSubAreas(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, tokenSource.Token));
            subAreaEndPoint.runningTasks.Add(task.Id, tokenSource);
            return await _genericRepository.GetAsyncList<SubArea>(task);
        }
        /// <summary>
        /// Has no await, so the query runs synchronously on the caller's thread and the returned
        /// task is already complete.
        /// </summary>
        public async Task<ResponseModel<SubArea>> GetAllSubAreas()
        {
            ResponseModel<SubArea> response = new ResponseModel<SubArea>();
            // CompanyIdSetting is read when the query runs, so rows stamped by a Pull under
            // another company id are not returned. CompanyId is not copied back onto the model.
            response.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.SubArea>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new SubArea()
            {
                Id = x.Id,
                Name = x.Name,
                regionId = x.regionId,
                regionName = x.regionName,
                zoneId = x.zoneId,
                zoneName = x.zoneName,
                territoryId = x.territoryId,
                territoryName = x.territoryName,
                areaId = x.areaId,
                areaName = x.areaName,
            }).ToList();

            return response;
        }

        public async Task Pull()
        {
            // Clearing runs only once the response has rows. When it has none, the table is kept.
            ResponseModel<SubArea> response = await GetAllSubAreaAPI();
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                _db.DeleteAll<SubArea>();
                // The projection is lazy and runs when InsertAll enumerates it, reading
                // CompanyIdSetting at that moment for every row.
                var lst = response.ModelList.Select(item => new LorroTix.SQLLIteDB.Entity.SubArea()
                {
                    Id = item.Id,
                    Name = item.Name,
                    regionId = item.regionId,
                    regionName = item.regionName,
                    zoneId = item.zoneId,
                    zoneName = item.zoneName,
                    territoryId = item.territoryId,
                    territoryName = item.territoryName,
                    areaId = item.areaId,
                    areaName = item.areaName,
                    CompanyId = _settingsService.CompanyIdSetting,
                });
                // Passing true makes sqlite-net run the whole batch in one transaction, so a
                // failing row rolls back the others.
                _db.InsertAll(lst.AsEnumerable(), true);
            }
        }
    }
}
