/*
 * Keeps a local SQLite copy of the company's regions in step with the remote API and serves region
 * lists from that copy. GetAllRegionsAPI fetches the list remotely, Pull merges it into the Region
 * table by Id, and GetAllRegions reads back the rows for CompanyIdSetting as Regions carrying only
 * Id and Name. GetAllRegions returns nothing until Pull has stored rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Newtonsoft.Json;
using LorroTix.Services.Interface;
using SQLite;
using Xamarin.Forms;
using Region = LorroTix.SQLLIteDB.Entity.Region;

namespace LorroTix.Services
{
    class RegionService : IRegionService
    {
        #region Variables

        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;

        private readonly ApiManager<IRegionEndPoint> regionEndPoint;
        /// <summary>
        /// Static, so all RegionService instances share one connection, and it is replaced each
        /// time a new instance is constructed.
        /// </summary>
        static SQLiteConnection _db;
        #endregion

        #region Constructors

        public RegionService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;

            regionEndPoint = new ApiManager<IRegionEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }
        
        #endregion

        #region Sync-Services
        /// <summary>
        /// Sends only ActiveCompanySetting, with no branch, and reads a list through GetAsyncList.
        /// </summary>
        public async Task<ResponseModel<Regions>> GetAllRegionsAPI()
        {
            var ctok = new CancellationTokenSource();
            var task = regionEndPoint.RemoteRequestAsync(regionEndPoint.api.GetApi(Fusillade.Priority.UserInitiated).GetRegions(_settingsService.ActiveCompanySetting, ctok.Token));
            regionEndPoint.runningTasks.Add(task.Id, ctok);
            return await _genericRepository.GetAsyncList<Regions>(task);
        }
        /// <summary>
        /// Reads from the local table, not the API. Only ModelList is filled, and an empty or
        /// unmatched table gives an empty list, not null.
        /// </summary>
        public async Task<ResponseModel<Regions>> GetAllRegions()
        {
            var response = new ResponseModel<Regions>();
            response.ModelList = _db.Table<Region>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting)
                .Select(x =>
                {
                    return new Regions()
                    {
                        Id = x.Id,
                        Name = x.Name
                    };
                }).ToList();
            return response;
        }
        /// <summary>
        /// Upserts by Id. For example, if the API returns ids 1 and 2 and only 2 exists locally, 1
        /// is queued for insert and row 2 has its Name and CompanyId overwritten. Local rows
        /// missing from the API are kept, and a null or empty API list changes nothing.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var insertList = new List<Region>();
            var updateList = new List<Region>();
            var response = await GetAllRegionsAPI();
            if (response.ModelList != null && response.ModelList.Count > 0)
            {
                
                foreach (var item in response.ModelList)
                {
                    // One query per incoming item decides between insert and update.
                    var row = _db.Table<Region>().FirstOrDefault(x => x.Id == item.Id);
                    if(row == null)
                    {
                        insertList.Add(new Region()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        row.Name = item.Name;
                        // CompanyId comes from the model, not from settings, so GetAllRegions
                        // finds these rows only when model.CompanyId equals CompanyIdSetting.
                        row.CompanyId = model.CompanyId;
                        updateList.Add(row);
                    }

                }


                // The second argument runs each batch in its own transaction, so the inserts and
                // the updates are committed separately.
                if (insertList.Count > 0)
                    _db.InsertAll(insertList.AsEnumerable(), true);

                if (updateList.Count > 0)
                    _db.UpdateAll(updateList.AsEnumerable(), true);

            }
        }
        #endregion

    }
}
