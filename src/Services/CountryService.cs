/*
 * Keeps a local SQLite copy of the country list and fetches countries, cities and time zones from
 * the server. Pull is the only method that writes to the database: it awaits GetAllCountryAPi,
 * then inserts the countries whose Id is not yet stored and updates the ones that are.
 * GetAllCountry only reads the local table, so it shows nothing new until a Pull has run. City and
 * time-zone lookups go to the server on every call and are never stored. Each remote call starts
 * its request through ApiManager, records a new CancellationTokenSource in the endpoint's
 * runningTasks under the request's Id, and then awaits the repository.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorroTix.Api.Core;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System.Net.Http;
using System.Threading;
using SQLite;
using Xamarin.Forms;
using LorroTix.Api.Interface;
using LorroTix.SQLLIteDB;
using System.Linq;
using LorroTix.SQLLIteDB.Entity;
using Country = LorroTix.Models.Country;

namespace LorroTix.Services
{
    public class CountryService : ICountryService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<ICountryEndPoint> countryEndPoint;

        /// <summary>
        /// Static, so every CountryService instance shares one connection, and each constructor
        /// call replaces it with the one that the platform's ISQLConnection returns.
        /// </summary>
        private static SQLiteConnection _db;
        public CountryService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            countryEndPoint = new ApiManager<ICountryEndPoint>();
            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        public async Task<ResponseModel<Country>> GetAllCountry()
        {
            var rm_country = new ResponseModel<Country>();
            // The query runs synchronously, and the async signature only wraps a result that is
            // already finished. CurrencyId is stored by Pull but is not copied into the returned
            // models.
            rm_country.ModelList = _db.Table<SQLLIteDB.Entity.Country>().Select(x => new Country
            {
                Name = x.Name,
                Id = x.Id,
                IsDefault = x.IsDefault
            }).ToList();
            return rm_country;
        }

        public async Task<ResponseModel<Country>> GetAllCountryAPi()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = countryEndPoint.RemoteRequestAsync(countryEndPoint.api.GetApi().GetCountries(default(CancellationToken)));
            // The source is stored under this request's Id in the endpoint's runningTasks, and the
            // same pattern repeats in each remote call below.
            countryEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Country>(requestSync);
        }

        public async Task<ResponseModel<City>> GetAllCity(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = countryEndPoint.RemoteRequestAsync(countryEndPoint.api.GetApi().GetCities(id, default(CancellationToken)));
            countryEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<City>(requestSync);
        }

        public async Task<ResponseModel<Timezone>> GetAllTimeZone(int id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var requestSync = countryEndPoint.RemoteRequestAsync(countryEndPoint.api.GetApi().GetTimezones(id, default(CancellationToken)));
            countryEndPoint.runningTasks.Add(requestSync.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Timezone>(requestSync);
        }



        public async Task Pull(FilterModel model)
        {

            var responseModel = await GetAllCountryAPi();
            var _countryList = new List<SQLLIteDB.Entity.Country>();
            var _countryListToUpdate = new List<SQLLIteDB.Entity.Country>();
            // When ModelList is null or empty the local table stays as it is, and rows missing
            // from the response are never deleted. For example, if the server returns Ids 1, 2 and
            // 3 and only 2 is stored, then 1 and 3 are inserted and 2 is updated.
            if (responseModel.ModelList != null && responseModel.ModelList.Count > 0)
            {
                foreach (var item in responseModel.ModelList)
                {
                    // There is one lookup per server item, and nothing is written until after the
                    // loop. An Id repeated within one response is therefore not found by this
                    // query and lands in the insert list twice.
                    var countryFromDb = _db.Table<SQLLIteDB.Entity.Country>().FirstOrDefault(x => x.Id == item.Id);
                    if (countryFromDb == null)
                    {
                        _countryList.Add(new SQLLIteDB.Entity.Country
                        {
                            Id = item.Id,
                            Name = item.Name,
                            CurrencyId = item.CurrencyId,
                            IsDefault = item.IsDefault,
                            IsSync = true,
                            SyncDate = model.SyncDate
                        });
                    }
                    else
                    {
                        countryFromDb.Name = item.Name;
                        countryFromDb.CurrencyId = item.CurrencyId;
                        countryFromDb.IsDefault = item.IsDefault;
                        // Updated rows get the new SyncDate but keep their stored IsSync value,
                        // while only new rows are marked IsSync = true.
                        countryFromDb.SyncDate = model.SyncDate;
                        _countryListToUpdate.Add(countryFromDb);
                    }
                }
                if (_countryList.Count > 0)
                {
                    // The second argument tells sqlite-net to run the whole batch in one
                    // transaction, so the inserts and the updates each commit as a separate batch.
                    _db.InsertAll(_countryList.AsEnumerable(), true);
                }
                if (_countryListToUpdate.Count > 0)
                {
                    _db.UpdateAll(_countryListToUpdate.AsEnumerable(), true);
                }
            }
        }
    }
}
