/*
 * Offers two remote reads of currencies, one paged and one full, plus a local read. Pull links
 * them by taking the full remote list and writing it into SQLite, where GetAllCurrency later reads
 * it. Neither remote call sends the active company or branch, unlike the credit-note and report
 * services. The SQLite connection sits in a static field that each constructor refills, so all
 * instances read and write through the connection obtained most recently. No method in this class
 * calls Pull, so the local list stays empty until some caller runs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroTix.Api.Core;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.Api.Interface;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Forms;
using LorroTix.SQLLIteDB;
using LorroTix.SQLLIteDB.Entity;
using Currency = LorroTix.Models.Currency;

namespace LorroTix.Services
{
    /// <summary>
    /// Mirrors currencies into SQLite and serves the app's currency list from that local copy. The
    /// server's list has no company segment, so every company reads the same rows.
    /// </summary>
    class CurrencyService : ICurrencyService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private static SQLiteConnection _db;
        private readonly ApiManager<ICurrencyEndpoint> _currencyEndPoint;
        public CurrencyService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            _currencyEndPoint = new ApiManager<ICurrencyEndpoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Goes to the server on every call and skips the local table. A null page or pageSize is
        /// sent as null, and the reply is read with GetAsyncList rather than a paginated reader.
        /// </summary>
        public async Task<ResponseModel<Currency>> GetAllCurrencyPaginated(int? page, int? pageSize, string orderBy, bool ascsorting, string filter)
        {

            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = _currencyEndPoint.RemoteRequestAsync(_currencyEndPoint.api.GetApi().GetAllCurrencyPaginated(page, pageSize, orderBy, ascsorting, filter, default(CancellationToken)));
            _currencyEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Currency>(requestSync);

        }

        public async Task<ResponseModel<Currency>> GetAllCurrency()
        {
            var responseModel = new ResponseModel<Currency>();

            // Every stored row is returned, whichever company pulled it last, as the rows are the
            // same for every company.
            responseModel.ModelList = _db.Table<SQLLIteDB.Entity.Currency>().Select(x => new Currency()
            {
                Name = x.Name,
                Id = x.Id,
                Symbol = x.Symbol,
                Code = x.Code,
                IsDefault = x.IsDefault
            }).ToList();

            // Nothing is awaited before this return, so the caller receives a task that is already
            // completed.
            return responseModel;

        }

        public async Task<ResponseModel<Currency>> GetAllCurrencyAPI()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = _currencyEndPoint.RemoteRequestAsync(_currencyEndPoint.api.GetApi().GetAllCurrency(default(CancellationToken)));
            _currencyEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Currency>(requestSync);

        }

        public async Task Pull(FilterModel model)
        {

            // Fetches the full list without paging, so one Pull covers every currency the server
            // returns.
            var responseModel = await GetAllCurrencyAPI();
            var _curList = new List<SQLLIteDB.Entity.Currency>();
            var _curListToUpdate = new List<SQLLIteDB.Entity.Currency>();
            // A null or empty ModelList leaves the stored rows untouched, and rows the server no
            // longer lists stay in the table. For example, if the server returns Ids 4 and 5 and
            // only 5 is stored, then 4 is inserted with model.CompanyId and 5 is updated in place.
            if (responseModel.ModelList != null && responseModel.ModelList.Count > 0)
            {
                foreach (var item in responseModel.ModelList)
                {
                    // Looks up each Id one at a time. Because all writes wait until after the
                    // loop, an Id that appears twice in the response is queued for insert twice.
                    var cur = _db.Table<SQLLIteDB.Entity.Currency>().FirstOrDefault(x => x.Id == item.Id);
                    if (cur == null)
                    {
                        _curList.Add(new SQLLIteDB.Entity.Currency
                        {
                            Id = item.Id,
                            Name = item.Name,
                            CompanyId = model.CompanyId,
                            Symbol = item.Symbol,
                            IsDefault = item.IsDefault,
                            Code = item.Code

                        });
                    }
                    else
                    {
                        cur.Name = item.Name;
                        // Overwriting CompanyId tags an existing currency with the company being
                        // pulled; GetAllCurrency serves it to every company all the same.
                        cur.CompanyId = model.CompanyId;
                        cur.Symbol = item.Symbol;
                        cur.IsDefault = item.IsDefault;
                        cur.Code = item.Code;
                        _curListToUpdate.Add(cur);
                    }
                }
                if (_curList.Count > 0)
                {
                    // runInTransaction is true, so all inserts commit together and all updates
                    // then commit together in a second transaction.
                    _db.InsertAll(_curList.AsEnumerable(), true);
                }
                if (_curListToUpdate.Count > 0)
                {
                    _db.UpdateAll(_curListToUpdate.AsEnumerable(), true);
                }
            }
        }
    }
}
