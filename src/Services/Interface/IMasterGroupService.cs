/*
 * Declares two getters with the same ResponseModel<MasterGroup> result, plus Pull, which returns a
 * Task with no result.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IMasterGroupService
    {
        Task<ResponseModel<MasterGroup>> GetAllMasterGroup();
        Task<ResponseModel<MasterGroup>> GetAllMasterGroupAPI();
        Task Pull();
    }
}
