/*
 * Thin pass-throughs to UserDialogs.Instance; each method returns the library's own task or
 * handle.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using LorroTix.Services.Interface;

namespace LorroTix.Services.Helper
{
    /// <summary>
    /// Alerts, confirmations, toasts and the loading overlay through Acr.UserDialogs.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowDialog(string message, string title, string buttonLabel)
        {
            return UserDialogs.Instance.AlertAsync(message, title, buttonLabel);
        }

        public Task<bool> ShowConfirmDialog(string message, string title, string btnOk, string btnCancel)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, btnOk, btnCancel);
        }

        public void ShowToast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }

        /// <summary>
        /// The choices are one comma-separated string.
        /// </summary>
        public Task<string> showActionSheet(string choices)
        {
            // Split does not trim, so "Edit, Delete" yields " Delete" with a leading space. The
            // sheet has no title and no destructive button, and Cancel is its cancel label.
            return UserDialogs.Instance.ActionSheetAsync(null, "Cancel", null, null, choices.Split(','));
        }

        public IProgressDialog Loading(string message)
        {
            // The overlay shows at once and stays until the caller disposes or hides the returned
            // dialog.
            return UserDialogs.Instance.Loading(message);
        }
    }
}
