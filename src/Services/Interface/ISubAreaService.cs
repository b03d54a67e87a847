/*
 * Declares two reads of SubArea and a Pull that, unlike the region and territory pulls, takes no
 * FilterModel.
 */
using System.Threading.Tasks;
using LorroTix.Models;

namespace LorroTix.Services.Interface
{
    public interface ISubAreaService
    {
        Task<ResponseModel<SubArea>> GetAllSubAreas();
        Task<ResponseModel<SubArea>> GetAllSubAreaAPI();
        Task Pull();
    }
}
