/*
 * Declares two getters with the same ResponseModel<OrderBooker> result and a Pull that takes a
 * FilterModel and returns no result.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IOrderBookerService
    {
        Task<ResponseModel<OrderBooker>> GetAllOrderBooker();
        Task<ResponseModel<OrderBooker>> GetAllOrderBookerAPI();
        Task Pull(FilterModel model);
    }
}
