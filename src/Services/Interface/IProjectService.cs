/*
 * Declares one lookup that takes a filter string and returns ResponseModel<Project>.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IProjectService
    {
        Task<ResponseModel<Project>> GetAllActiveProject(string filter);
    }
}
