/*
 * Syncs order bookers from the remote API into local SQLite as an upsert and reads them back per
 * company. Pull fetches the list through GetAllOrderBookerAPI, looks each item up locally by Id,
 * and sorts it into an insert batch or an update batch, which are written at the end. Stored rows
 * that are absent from the response are left untouched. GetAllOrderBooker serves the stored rows
 * filtered by CompanyIdSetting, so synced rows show there only when the caller's CompanyId matches
 * that setting.
 */
using Fusillade;
using Newtonsoft.Json;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.Services
{
    class OrderBookerService: IOrderBookerService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IOrderBookerEndPoint> orderBookerEndPoint;
        /// <summary>
        /// Static, so each constructed instance replaces the single connection shared by every
        /// instance of this class.
        /// </summary>
        private static SQLiteConnection _db;

        public OrderBookerService(IGenericRepository genericRepository, ISettingsService settingsService)

        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            orderBookerEndPoint = new ApiManager<IOrderBookerEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<OrderBooker>> GetAllOrderBookerAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var request = orderBookerEndPoint.RemoteRequestAsync(orderBookerEndPoint.api.GetApi(Priority.UserInitiated).GetOrderBooker(_settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, cancellationTokenSource.Token));
            // The cancellation token source is kept in runningTasks keyed by the request's Id,
            // which links the pending call to its token.
            orderBookerEndPoint.runningTasks.Add(request.Id, cancellationTokenSource);

            return await _genericRepository.GetAsyncList<OrderBooker>(request);
        }

        public async Task<ResponseModel<OrderBooker>> GetAllOrderBooker()
        {
            ResponseModel<OrderBooker> _posResponse = new ResponseModel<OrderBooker>();

            // Maps stored entities to models for the current CompanyIdSetting. No match yields an
            // empty list. No await occurs, so the task completes synchronously.
            _posResponse.ModelList = _db.Table<LorroTix.SQLLIteDB.Entity.OrderBooker>().Where(x => x.CompanyId == _settingsService.CompanyIdSetting)
                .Select(x => new LorroTix.Models.OrderBooker
                {
                    Id = x.Id,
                    Name = x.Name,
                    isDeliveryPerson = x.isDeliveryPerson,
                    isOrderBooker = x.isOrderBooker,
                    isSalesman = x.isSalesman,
                    applicationUserId=x.applicationUserId,
                    subAreas=x.subAreas
                }).ToList();

            return _posResponse;
        }
        /// <summary>
        /// Unlike the list reader, the company stamped on stored rows comes from the caller's
        /// model.CompanyId, not from settings.
        /// </summary>
        public async Task Pull(FilterModel model)
        {
            var postresponse = await GetAllOrderBookerAPI();
            // Changes are collected in these lists during the loop and written in two batches
            // afterwards, instead of one write per item.
            List<LorroTix.SQLLIteDB.Entity.OrderBooker> insertList = new List<LorroTix.SQLLIteDB.Entity.OrderBooker>();
            List<LorroTix.SQLLIteDB.Entity.OrderBooker> updateList = new List<LorroTix.SQLLIteDB.Entity.OrderBooker>();
            if (postresponse.ModelList != null && postresponse.ModelList.Count > 0)
            {
                using (var list = postresponse.ModelList.GetEnumerator())
                {
                    while (list.MoveNext())
                    {
                        var item = list.Current;
                        // Each response item costs one local lookup by Id; a hit means the row
                        // already exists and is updated in place.
                        var ob = _db.Table<LorroTix.SQLLIteDB.Entity.OrderBooker>().Where(x => x.Id == item.Id).FirstOrDefault();
                        if (ob == null)
                        {
                            LorroTix.SQLLIteDB.Entity.OrderBooker order = new LorroTix.SQLLIteDB.Entity.OrderBooker();
                            order.Id = item.Id;
                            order.Name = item.Name;
                            order.isSalesman = item.isSalesman;
                            order.isOrderBooker = item.isOrderBooker;
                            order.isDeliveryPerson = item.isDeliveryPerson;
                            order.applicationUserId = item.applicationUserId;
                            order.subAreas = item.subAreas;
                            // A new row receives every field from the response plus the caller's
                            // CompanyId.
                            order.CompanyId = model.CompanyId;
                            insertList.Add(order);
                        }
                        else
                        {
                            ob.Name = item.Name;
                            ob.isOrderBooker = item.isOrderBooker;
                            ob.isSalesman = item.isSalesman;
                            ob.isDeliveryPerson = item.isDeliveryPerson;
                            ob.applicationUserId = item.applicationUserId;
                            ob.subAreas = item.subAreas;
                            ob.CompanyId = model.CompanyId;
                            updateList.Add(ob);
                        }
                    }
                }

                // Each batch is written only when it has entries, and each write runs in its own
                // transaction through the second argument.
                if (insertList.Count > 0)
                {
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
