/*
 * Keeps a local SQLite copy of sales persons in step with the server. Pull fetches the list
 * through GetAllSalesPersonAPI, which sends only the active company, then inserts unknown Ids and
 * updates known ones in the SQLite table. GetAllSalesPersons serves later reads from that table,
 * filtered by CompanyIdSetting. Local reads return nothing until a Pull has run, and rows are only
 * found if the CompanyId given to Pull matches CompanyIdSetting.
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
    class SalesPersonService : ISalesPersonService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ISalesPersonEndPoint> salesPersonEndPoint;
        /// <summary>
        /// Static, so all instances share one connection; each constructor call replaces it with
        /// the one from the platform's ISQLConnection.
        /// </summary>
        static SQLiteConnection _db;

        public SalesPersonService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            salesPersonEndPoint = new ApiManager<ISalesPersonEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<SalesPerson>> GetAllSalesPersonAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var task = salesPersonEndPoint.RemoteRequestAsync<HttpResponseMessage>((salesPersonEndPoint.api.GetApi()).GetSalesPerson(_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            salesPersonEndPoint.runningTasks.Add(task.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<SalesPerson>(task);
        }

        /// <summary>
        /// Reads only local rows whose CompanyId equals CompanyIdSetting and copies them into API
        /// models without CompanyId; when nothing matches, ModelList is an empty list, not null.
        /// </summary>
        public async Task<ResponseModel<SalesPerson>> GetAllSalesPersons()
        {
            ResponseModel<SalesPerson> result = new ResponseModel<SalesPerson>();
            result.ModelList = _db.Table<SQLLIteDB.Entity.SalesPerson>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new SalesPerson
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
        /// Upserts by Id: if the server returns ids 3 and 7 and 7 is already stored, 3 is inserted
        /// and 7 updated, both stamped with model.CompanyId. Rows the server no longer returns stay
        /// in the table.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            List<SQLLIteDB.Entity.SalesPerson> insertList = new List<SQLLIteDB.Entity.SalesPerson>();
            List<SQLLIteDB.Entity.SalesPerson> updateList = new List<SQLLIteDB.Entity.SalesPerson>();
            var result = await GetAllSalesPersonAPI();
            // A null or empty reply leaves the table untouched.
            if (result.ModelList != null && result.ModelList.Count > 0)
            {
                foreach (var item in result.ModelList)
                {
                    // One lookup per server item; the match ignores CompanyId, so a stored row
                    // with the same Id is overwritten and moved to model.CompanyId.
                    var availableItem = _db.Table<SQLLIteDB.Entity.SalesPerson>().FirstOrDefault(x => x.Id == item.Id);
                    if (availableItem == null)
                    {
                        insertList.Add(new SQLLIteDB.Entity.SalesPerson
                        {
                            Id = item.Id,
                            Name = item.Name,
                            isSalesman = item.isSalesman,
                            isOrderBooker = item.isOrderBooker,
                            isDeliveryPerson = item.isDeliveryPerson,
                            applicationUserId = item.applicationUserId,
                            subAreas = item.subAreas,
                            CompanyId = model.CompanyId
                        });
                    }
                    else
                    {
                        availableItem.Name = item.Name;
                        availableItem.isOrderBooker = item.isOrderBooker;
                        availableItem.isSalesman = item.isSalesman;
                        availableItem.isDeliveryPerson = item.isDeliveryPerson;
                        availableItem.applicationUserId = item.applicationUserId;
                        availableItem.subAreas = item.subAreas;
                        availableItem.CompanyId = model.CompanyId;
                        updateList.Add(availableItem);
                    }
                }
                if (insertList.Count > 0)
                {
                    // The true argument runs the whole batch in one transaction, so a failing
                    // insert rolls back the rest of the batch.
                    _db.InsertAll(insertList.AsEnumerable(), true);
                }
                if (updateList.Count > 0)
                {
                    _db.UpdateAll(updateList.AsEnumerable(), true);

                }
            }
        }
    }
}
