/*
 * Branch listing through two getters, plus a Pull step that takes a FilterModel and returns no
 * value.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface IBranchService
    {
        Task<ResponseModel<Branch>> GetAllBranches();
        Task<ResponseModel<Branch>> GetAllBranchesAPI();
        Task Pull(FilterModel model);
    }
}
