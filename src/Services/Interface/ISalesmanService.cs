/*
 * Declares two reads of Salesman and a Pull that takes a FilterModel and returns a bare Task.
 */
using System.Threading.Tasks;
using LorroTix.Models;
namespace LorroTix.Services.Interface
{
    public interface ISalesmanService
    {
        Task<ResponseModel<Salesman>> GetAllSalesman();

        Task<ResponseModel<Salesman>> GetAllSalesmanAPI();
        Task Pull(FilterModel model);
    }
}
