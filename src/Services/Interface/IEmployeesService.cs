/*
 * Declares employee list, lookup, add, edit and delete calls. Each returns
 * ResponseModel<Employees>.
 */
using LorroTix.Models;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IEmployeesService
    {
        /// <summary>
        /// Shares its five-argument shape (int, int, string, bool, string) with the other GetAll
        /// list calls in these services.
        /// </summary>
        Task<ResponseModel<Employees>> GetAllEmployees(int page, int PageSize, string orderBy, bool ascsorting, string filter);
        Task<ResponseModel<Employees>> DeleteEmployees(int Id);
        Task<ResponseModel<Employees>> AddEmployee(Employees model);
        Task<ResponseModel<Employees>> EditEmployee(Employees model);
        Task<ResponseModel<Employees>> GetAllDefaultEmployees();
        /// <summary>
        /// Takes a whole Employees object, unlike DeleteEmployees, which takes only an int.
        /// </summary>
        Task<ResponseModel<Employees>> GetEmployeeById(Employees model);

    }
}
