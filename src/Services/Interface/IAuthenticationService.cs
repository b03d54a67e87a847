/*
 * Declares sign-in, registration and password-reset calls that return their results inside
 * ResponseModel, plus a synchronous check of whether a user is authenticated.
 */
using LorroTix.Models;
using System.Threading.Tasks;
namespace LorroTix.Services.Interface
{
    public interface IAuthenticationService
    {
        Task<ResponseModel<AuthenticationResponse>> Authenticate(string userName, string password);
        Task<ResponseModel<AuthenticationResponse>> Register(Registration reg);
        Task<ResponseModel<object>> ForgotPassword(ForgotPaswordModel reg);
        bool IsUserAuthenticated();
    }
}
