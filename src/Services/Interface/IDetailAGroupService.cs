/*
 * Lists DetailAGroup items through two getters, and its Pull takes no argument and returns no
 * value.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface IDetailAGroupService
    {
        Task<ResponseModel<DetailAGroup>> GetAllDetailAGroup();
        Task<ResponseModel<DetailAGroup>> GetAllDetailAGroupAPI();
        Task Pull();
    }
}
