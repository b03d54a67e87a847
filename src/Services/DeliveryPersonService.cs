/*
 * Keeps delivery people both on a remote endpoint and in a local SQLite table.
 * GetAllDeliveryPersonAPI fetches the remote list for the active company and branch; Pull uses it
 * to insert or update local rows by Id, and GetAllDeliveryPerson reads that table back, filtered
 * by the company id setting, with no network call. Pull therefore has to have run for a company
 * before the local read returns rows for it. The SQLite connection is a static field shared by all
 * instances and replaced whenever an instance is constructed.
 */
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using SQLite;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorroTix.SQLLIteDB;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class DeliveryPersonService : IDeliveryPersonService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IDeliveryPersonEndPoint> deliveryPersonEndPoint;

        private static SQLiteConnection _db;

        public DeliveryPersonService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            deliveryPersonEndPoint = new ApiManager<IDeliveryPersonEndPoint>();
            // Assigns the static field, so constructing another instance swaps the connection seen
            // by every existing instance; the connection comes from the implementation registered
            // with Xamarin.Forms DependencyService.
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<DeliveryPerson>> GetAllDeliveryPersonAPI()
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = deliveryPersonEndPoint.RemoteRequestAsync(
                deliveryPersonEndPoint.api.GetApi(Priority.UserInitiated).GetDeliveryPerson(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, taskCancellation.Token));

            deliveryPersonEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<DeliveryPerson>(requestTask);
        }

        /// <summary>
        /// Declared async but contains no await, so the query runs synchronously on the calling
        /// thread and the task is already complete when returned.
        /// </summary>
        public async Task<ResponseModel<DeliveryPerson>> GetAllDeliveryPerson()
        {
            ResponseModel<DeliveryPerson> test = new ResponseModel<DeliveryPerson>();
            // Filters on CompanyIdSetting, whereas Pull stamps rows with the CompanyId of its
            // FilterModel; rows written by a Pull for company 5 appear here only while
            // CompanyIdSetting is 5. Each entity is copied field by field into the API model,
            // leaving CompanyId out.
            test.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.DeliveryPerson>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting).Select(x => new DeliveryPerson()
            {
                Id = x.Id,
                Name = x.Name,
                isDeliveryPerson = x.isDeliveryPerson,
                isOrderBooker = x.isOrderBooker,
                isSalesman = x.isSalesman,
                applicationUserId = x.applicationUserId,
                subAreas = x.subAreas,
            }).ToList();
            return test;
        }

        /// <summary>
        /// Rows are matched only by Id, never by company, so a remote item whose Id already exists
        /// locally updates that row and moves it to model.CompanyId. Example: remote Ids 3 and 7
        /// with only 7 stored locally put 3 into insertList and 7 into updateList. Local rows
        /// missing from the remote list are left untouched, and an empty or null remote list writes
        /// nothing.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            List<LorroTix.SQLLIteDB.Entity.DeliveryPerson> insertList = new List<LorroTix.SQLLIteDB.Entity.DeliveryPerson>();
            List<LorroTix.SQLLIteDB.Entity.DeliveryPerson> updateList = new List<LorroTix.SQLLIteDB.Entity.DeliveryPerson>();
            var currentList = await GetAllDeliveryPersonAPI();
            if (currentList.ModelList != null && currentList.ModelList.Count > 0)
            {
                foreach (var item in currentList.ModelList)
                {
                    // One lookup query runs per remote item, so the number of queries grows with
                    // the size of the remote list.
                    var billitem = _db.Table<LorroTix.SQLLIteDB.Entity.DeliveryPerson>().FirstOrDefault(x => x.Id == item.Id);
                    if (billitem == null)
                    {
                        insertList.Add(new LorroTix.SQLLIteDB.Entity.DeliveryPerson()
                        {
                            Id = item.Id,
                            Name = item.Name,
                            isSalesman = item.isSalesman,
                            isOrderBooker = item.isOrderBooker,
                            isDeliveryPerson = item.isDeliveryPerson,
                            applicationUserId = item.applicationUserId,
                            subAreas = item.subAreas,
                            CompanyId = model.CompanyId,
                        });
                    }
                    else
                    {
                        billitem.Name = item.Name;
                        billitem.isOrderBooker = item.isOrderBooker;
                        billitem.isSalesman = item.isSalesman;
                        billitem.isDeliveryPerson = item.isDeliveryPerson;
                        billitem.applicationUserId = item.applicationUserId;
                        billitem.subAreas = item.subAreas;
                        billitem.CompanyId = model.CompanyId;
                        updateList.Add(billitem);
                    }
                }

                if (insertList.Count > 0)
                {
                    // The true argument makes sqlite-net run the batch in one transaction, so all
                    // inserts land together; the updates below run afterwards in their own
                    // separate transaction.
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
