/*
 * Handles employee records through the remote employees API: paginated listing, the list of
 * default employees, lookup by id, add, edit and delete. Every call is scoped to the active
 * company setting and none to a branch. Each method creates its own cancellation source, starts
 * the request with its token, and stores the source in runningTasks under the request's Id. It
 * then awaits the generic repository, which turns the reply into a ResponseModel<Employees>. The
 * repository method chosen per call decides how the reply is read: paginated list, flat list,
 * single model, or the POST, PUT and DELETE readers.
 */
using System.Net.Http;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace LorroTix.Services
{
    internal class EmployeesService : IEmployeesService
    {
        private readonly IGenericRepository _genericRepository;

        private readonly ISettingsService _settingsService;

        private readonly ApiManager<IEmployeesEndPoint> employeesEndPoint;

        public EmployeesService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;

            _settingsService = settingsService;

            employeesEndPoint = new ApiManager<IEmployeesEndPoint>();
        }

        /// <summary>
        /// Deletes by Id alone; the reply is read by DeleteAsync.
        /// </summary>
        public async Task<ResponseModel<Employees>> DeleteEmployees(int Id)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().DeleteEmployees(_settingsService.ActiveCompanySetting, Id, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.DeleteAsync<Employees>(httpResponse);
        }

        /// <summary>
        /// Paging, ordering and filter values go to the server unchanged, and the reply is read as
        /// a page.
        /// </summary>
        public async Task<ResponseModel<Employees>> GetAllEmployees(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().GetEmployeesPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncPaginatedList<Employees>(httpResponse);
        }

        /// <summary>
        /// POST whose reply is read back as one Employees via ReturnType.Model.
        /// </summary>
        public async Task<ResponseModel<Employees>> AddEmployee(Employees model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().AddEmployee(model,_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.PostAsync<Employees>(httpResponse, ReturnType.Model);
        }

        /// <summary>
        /// model.Id travels both inside the body and as a separate argument naming the record to
        /// edit. A null model throws before the request is built.
        /// </summary>
        public async Task<ResponseModel<Employees>> EditEmployee(Employees model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().EditEmployee(model,model.Id, _settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.PutAsync<Employees>(httpResponse, ReturnType.Model);
        }

        /// <summary>
        /// Flat list with no paging arguments, read by GetAsyncList.
        /// </summary>
        public async Task<ResponseModel<Employees>> GetAllDefaultEmployees()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().GetAllDefaultEmployees(_settingsService.ActiveCompanySetting, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsyncList<Employees>(httpResponse);
        }

        /// <summary>
        /// Takes a whole Employees but reads only its Id, so a model holding just the Id is enough.
        /// A null model throws NullReferenceException before any request starts.
        /// </summary>
        public async Task<ResponseModel<Employees>> GetEmployeeById(Employees model)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var httpResponse = employeesEndPoint.RemoteRequestAsync<HttpResponseMessage>(employeesEndPoint.api.GetApi().GetEmployeeById(_settingsService.ActiveCompanySetting,model.Id, cancellationTokenSource.Token));
            employeesEndPoint.runningTasks.Add(httpResponse.Id, cancellationTokenSource);
            return await _genericRepository.GetAsync<Employees>(httpResponse);
        }
    }
}
