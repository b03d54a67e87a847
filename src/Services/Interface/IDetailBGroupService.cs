/*
 * Declares asynchronous access to DetailBGroup data: two getters with the same
 * ResponseModel<DetailBGroup> result, and Pull, which returns a Task with no result.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IDetailBGroupService
    {
        Task<ResponseModel<DetailBGroup>> GetAllDetailBGroup();
        Task<ResponseModel<DetailBGroup>> GetAllDetailBGroupAPI();
        Task Pull();
    }
}
