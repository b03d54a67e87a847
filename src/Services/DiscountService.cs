/*
 * Fetches the discount list for the active company from the remote discount API and returns it as
 * a ResponseModel<Discount>. It uses the same start, register and await steps as the other
 * endpoint services.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Xamarin.Forms;
using SQLite;
using LorroTix.SQLLIteDB;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    internal class DiscountService : IDiscountService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Static and shared by every instance, reassigned from ISQLConnection on each
        /// construction; GetAllDiscounts does not read it.
        /// </summary>
        private static SQLiteConnection _db;

        private readonly ApiManager<IDiscountEndPoint> discountEndPoint;

        public DiscountService(IGenericRepository genericRepository, ISettingsService settingsService) 
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;

            discountEndPoint = new ApiManager<IDiscountEndPoint>();

            _db = DependencyService.Get<ISQLConnection>().GetConnection();
        }

        /// <summary>
        /// Sends only the active company setting, with no branch id, and reads the reply as a flat
        /// list.
        /// </summary>
        public async Task<ResponseModel<Discount>> GetAllDiscounts()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = discountEndPoint.RemoteRequestAsync<HttpResponseMessage>(discountEndPoint.api.GetApi().GetDiscounts(_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            discountEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Discount>(httpResponse);
        }

    }
}
