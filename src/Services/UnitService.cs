/*
 * Keeps a local SQLite table of units in step with the server and reads units back from it. Pull
 * fetches units over the API through GetUnitsAPi. It matches each unit to a local row by Id,
 * inserting new rows and rewriting existing ones. GetUnits and GetUnitSymbols only read the local
 * table. All instances share one static connection, which each constructor fetches from the
 * Xamarin.Forms DependencyService.
 */
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using Entity = LorroTix.SQLLIteDB.Entity;
using SQLite;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class UnitService : IUnitService
    {
        #region fields
        readonly IGenericRepository _genericRepository;
        readonly ISettingsService _settingsService;
        readonly ApiManager<IUnitEndPoint> unitEndPoint;
        /// <summary>
        /// Static, so every UnitService instance reads and writes through the same connection; the
        /// most recent constructor call decides which connection that is.
        /// </summary>
        private static SQLiteConnection _db;
        #endregion
        #region ctor
        public UnitService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            unitEndPoint = new ApiManager<IUnitEndPoint>();

            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }
        #endregion

        public async Task<ResponseModel<Unit>> GetUnits(bool isActive)
        {
            // Reads every row of the local table and copies Name, Id, Measure and Symbol; Active
            // and the sync fields are not carried into the result.
            return new ResponseModel<Unit> { ModelList = _db.Table<Entity.Unit>().Select(x => new Unit { Name = x.Name, Id = x.Id, Measure = x.Measure, Symbol = x.Symbol }).ToList() };
        }
        public ResponseModel<string> GetUnitSymbols()
        {
            // One symbol per local row, so a symbol shared by several rows appears more than once.
            return new ResponseModel<string> { ModelList =_db.Table<Entity.Unit>().Select(x => x.Symbol).ToList() };
        }
        public async Task<ResponseModel<Unit>> GetUnitsAPi(bool isActive)
        {
            var cts = new CancellationTokenSource();
            // Scopes the request to the active company and branch settings at Fusillade background
            // priority; the generic repository awaits it and turns the reply into a list.
            var httpcall = unitEndPoint.RemoteRequestAsync(unitEndPoint.api.GetApi(Fusillade.Priority.Background).GetUnits(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, isActive, default(CancellationToken)));
            unitEndPoint.runningTasks.Add(httpcall.Id, cts);
            return await _genericRepository.GetAsyncList<Unit>(httpcall);
        }
        public async Task Pull(FilterModel model)
        {
            var sales = await GetUnitsAPi(true);
            List<Entity.Unit> units = new List<Entity.Unit>();
            List<Entity.Unit> updatelist = new List<Entity.Unit>();
            if (sales.ModelList != null && sales.ModelList.Count > 0)
            {
                foreach (var item in sales.ModelList)
                {
                    // One query per server item. Example: the server returns Ids 1, 2 and 3 and
                    // only 2 is stored locally, so 1 and 3 go to the insert list and 2 to the
                    // update list.
                    var sale = _db.Table<Entity.Unit>().FirstOrDefault(x => x.Id == item.Id);
                    #region Add Unit

                    if (sale is null)
                    {
                        units.Add(new Entity.Unit
                        {
                            Id = item.Id,
                            Name = item.Name,
                            Symbol = item.Symbol,
                            Measure = item.Measure,
                            Active=item.Active,
                            IsSync = true,
                            SyncDate = model.SyncDate
                        });
                    }
                    #endregion
                    #region Update Unit
                    else
                    {
                        // Existing rows take the server's fields and the new SyncDate, while
                        // IsSync keeps its stored value.
                        sale.Name = item.Name;
                            sale.Symbol = item.Symbol;
                        sale.Measure = item.Measure;
                        sale.Active = item.Active;
                        sale.SyncDate = model.SyncDate;
                            updatelist.Add(sale);
                    }
                    #endregion  
                };
                // Each batch runs in one transaction through the true argument; local rows missing
                // from the server reply stay as they are.
                if (units.Count > 0)
                {
                    _db.InsertAll(units.AsEnumerable(), true);
                }
                if (updatelist.Count > 0)
                {
                    _db.UpdateAll(updatelist.AsEnumerable(), true);
                }
            }         

        }
    }

}
