/*
 * Declares the dialog operations callers use. Alerts, confirms and action sheets are awaitable,
 * the toast is not, and Loading hands back an Acr.UserDialogs progress handle.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace LorroTix.Services.Interface
{
    public interface IDialogService
    {
        Task ShowDialog(string message, string title, string buttonLabel);
        Task<bool> ShowConfirmDialog(string message, string title, string btnOk, string btnCancel);
        /// <summary>
        /// Returns void, so a caller cannot await this call or observe when the toast goes away.
        /// </summary>
        void ShowToast(string message);
        Task<string> showActionSheet(string choices);
        IProgressDialog Loading(string message);

    }
}
