/*
 * Declares four lookups with the same ResponseModel<Dimension> result. Only GetAllActiveDimension
 * takes an argument, a filter string; the other three take none.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IDimensionService
    {
        Task<ResponseModel<Dimension>> GetAllActiveDimension(string filter);
        Task<ResponseModel<Dimension>> GetDetailGroupA();
        Task<ResponseModel<Dimension>> GetDetailGroupB();
        Task<ResponseModel<Dimension>> GetMasterGroups();
    }
}
