/*
 * Mirrors the sales person sync for salesmen: Pull fetches the list from the API and upserts it by
 * Id into a local SQLite table, and GetAllSalesman reads from that table for the current company.
 * The API request carries both the active company and branch. Pull stamps rows with the CompanyId
 * it is given, while reads filter on CompanyIdSetting, so the two must agree for pulled rows to
 * appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Net.Http;
using LorroTix.SQLLIteDB;
using LorroTix.Enumerations;

using SQLite;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class SalesmanService : ISalesmanService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ISalesmanEndPoint> salesmanEndPoint;
        /// <summary>
        /// Shared by every instance; each new SalesmanService replaces it with the connection from
        /// the platform's ISQLConnection.
        /// </summary>
        static SQLiteConnection _db;

        public SalesmanService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            salesmanEndPoint = new ApiManager<ISalesmanEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Unlike the sales person request, this one also passes BranchIdSetting, so the server
        /// call is scoped by branch as well as company.
        /// </summary>
        public async Task<ResponseModel<Salesman>> GetAllSalesmanAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = salesmanEndPoint.RemoteRequestAsync<HttpResponseMessage>((salesmanEndPoint.api.GetApi()).GetSalesman(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            salesmanEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Salesman>(task);
        }

        /// <summary>
        /// Served from SQLite, not the network: returns stored rows whose CompanyId equals
        /// CompanyIdSetting, mapped without CompanyId, and an empty list when none match.
        /// </summary>
        public async Task<ResponseModel<Salesman>> GetAllSalesman()
        {
            ResponseModel<Salesman> result = new ResponseModel<Salesman>();
            result.ModelList = _db.Table<SQLLIteDB.Entity.Salesman>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new Salesman
            {
                Id = x.Id,
                Name = x.Name,
                isDeliveryPerson = x.isDeliveryPerson,
                isOrderBooker = x.isOrderBooker,
                isSalesman = x.isSalesman,
                applicationUserId = x.applicationUserId,
                subAreas = x.subAreas,
            }).ToList();
            return result;
        }

        /// <summary>
        /// Only inserts and updates; a salesman dropped on the server stays in the local table.
        /// With server ids 4 and 9 and only 9 stored, 4 is inserted and 9 updated, both under
        /// model.CompanyId.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            List<SQLLIteDB.Entity.Salesman> insertList = new List<SQLLIteDB.Entity.Salesman>();
            List<SQLLIteDB.Entity.Salesman> updateList = new List<SQLLIteDB.Entity.Salesman>();
            var result = await GetAllSalesmanAPI();
            // Nothing is written when the reply has no list or an empty one.
            if (result.ModelList != null && result.ModelList.Count > 0)
            {
                foreach (var item in result.ModelList)
                {
                    // Looked up by Id alone, one query per item, so an existing row is reused even
                    // if it was stored under another CompanyId.
                    var availableItem = _db.Table<SQLLIteDB.Entity.Salesman>().FirstOrDefault(x => x.Id == item.Id);
                    if (availableItem == null) { 
                        insertList.Add(new SQLLIteDB.Entity.Salesman
                            {
                            Id = item.Id,
                            Name = item.Name,
                            isSalesman = item.isSalesman,
                            isOrderBooker = item.isOrderBooker,
                            isDeliveryPerson = item.isDeliveryPerson,
                            applicationUserId= item.applicationUserId,
                            subAreas= item.subAreas,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        availableItem.Name = item.Name;
                        availableItem.isOrderBooker = item.isOrderBooker;
                        availableItem.isSalesman = item.isSalesman;
                        availableItem.isDeliveryPerson = item.isDeliveryPerson;
                        availableItem.applicationUserId= item.applicationUserId;
                        availableItem.subAreas = item.subAreas;
                        availableItem.CompanyId = model.CompanyId;
                        updateList.Add(availableItem);
                    }
                }
                if (insertList.Count > 0)
                {
                    // Passing true wraps the inserts in one transaction, so the batch is written
                    // as a whole or not at all.
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }
                if (updateList.Count > 0)
                {
                    // Updates are likewise applied in a single transaction after all inserts.
                    _db.UpdateAll(updateList.AsEnumerable(), true);

                }
            }
        }
    }
}
