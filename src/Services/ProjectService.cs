/*
 * Fetches the active projects for the current company and branch. It passes the caller's filter
 * string to the endpoint and has the generic repository read the reply as a plain list rather than
 * a paginated one.
 */
using LorroTix.Api.Core;
using LorroTix.Api.Interface;
using LorroTix.Enumerations;
using LorroTix.Models;
using LorroTix.Services.Interface;
using Newtonsoft.Json;
using Fusillade;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorroTix.Services
{
    /// <summary>
    /// With no access modifier, the class is internal and can only be used from within its own
    /// assembly.
    /// </summary>
    class ProjectService : IProjectService
    {
        private readonly IGenericRepository _genericRepository;
        private readonly ISettingsService _settingsService;
        private readonly ApiManager<IProjectEndPoint> projectEndPoint;

        public ProjectService(IGenericRepository genericRepository, ISettingsService settingsService)
        {
            _genericRepository = genericRepository;
            _settingsService = settingsService;
            projectEndPoint = new ApiManager<IProjectEndPoint>();
        }


        public async Task<ResponseModel<Project>> GetAllActiveProject(string filter)
        {
            var cts = new CancellationTokenSource();
            // The filter goes to the endpoint as given; an empty or null filter is not replaced
            // here. Company and branch come from the settings service at call time.
            var listPageTask = projectEndPoint.RemoteRequestAsync(projectEndPoint.api.GetApi(Priority.UserInitiated).GetAllActiveProjects(filter, _settingsService.ActiveCompanySetting, _settingsService.BranchIdSetting, default(CancellationToken)));
            projectEndPoint.runningTasks.Add(listPageTask.Id, cts);
            return await _genericRepository.GetAsyncList<Project>(listPageTask);
        }


    }
}
