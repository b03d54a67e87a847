/*
 * Performs department operations against a remote endpoint: paged and unpaged listing, fetching
 * one by id, create, update and delete. Unlike DebitNoteService and DashboardService, these
 * requests carry only the active company from settings and no branch, so departments are addressed
 * per company. Each method follows the same sequence: start the call through the shared ApiManager
 * with a fresh cancellation token, register the cancellation source under the request task's Id in
 * runningTasks, then await the generic repository method that matches the kind of request.
 */
using Fusillade;
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{

    public class DepartmentsService : IDepartmentsService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// One ApiManager per service instance; every method registers its cancellation source in
        /// this manager's runningTasks before awaiting, and that is the only place the source is
        /// kept.
        /// </summary>
        private readonly ApiManager<IDepartmentsEndPoint> departmentsEndPoint;

        public DepartmentsService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            departmentsEndPoint = new ApiManager<IDepartmentsEndPoint>();
        }

        /// <summary>
        /// Arguments go to the endpoint in this order, with the active company between the sort
        /// flag and the filter; page and PageSize are passed as given, with no range check here.
        /// </summary>
        public async Task<ResponseModel<Department>> GetAllDepartment(int page, int PageSize, string orderBy, bool ascsorting, string filter)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).GetDepartmentsPaginated(page, PageSize, orderBy, ascsorting, _settingsService.ActiveCompanySetting, filter, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncPaginatedList<Department>(requestTask);
        }

        /// <summary>
        /// Returns every department of the active company as a plain list through GetAsyncList,
        /// with no paging, ordering or filter arguments.
        /// </summary>
        public async Task<ResponseModel<Department>> GetDepartments()
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).GetDepartments(_settingsService.ActiveCompanySetting, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsyncList<Department>(requestTask);
        }

        /// <summary>
        /// Uses the single-item repository call GetAsync, so the result describes one department
        /// rather than a list; the id is placed after the company.
        /// </summary>
        public async Task<ResponseModel<Department>> GetDepartment(int id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).GetDepartment(_settingsService.ActiveCompanySetting, id, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.GetAsync<Department>(requestTask);
        }
        public async Task<ResponseModel<Department>> AddDepartment(Department model)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).AddDepartment(model, _settingsService.ActiveCompanySetting, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            // ReturnType.Model is passed here and in EditDepartment alike, so the repository
            // treats create and update results the same way.
            return await _genericRepository.PostAsync<Department>(requestTask, ReturnType.Model);
        }

        public async Task<ResponseModel<Department>> EditDepartment(Department model)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            // model.Id is sent as its own argument beside the body, so the department updated is
            // the one whose Id the model holds at call time.
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).EditDepartment(model, model.Id, _settingsService.ActiveCompanySetting, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.PutAsync<Department>(requestTask, ReturnType.Model);
        }

        public async Task<ResponseModel<Department>> DeleteDepartments(int Id)
        {
            CancellationTokenSource taskCancellation = new CancellationTokenSource();
            // Only company and Id identify the department to delete; no body is sent.
            var requestTask = departmentsEndPoint.RemoteRequestAsync(
                departmentsEndPoint.api.GetApi(Priority.UserInitiated).DeleteDepartments(_settingsService.ActiveCompanySetting, Id, taskCancellation.Token));

            departmentsEndPoint.runningTasks.Add(requestTask.Id, taskCancellation);
            return await _genericRepository.DeleteAsync<Department>(requestTask);
        }
    }

}
