/*
 * A single asynchronous call that returns all businesses inside ResponseModel<Business>.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IBusinessService
    {
        Task<ResponseModel<Business>> GetAllBusinesses();
    }
}
