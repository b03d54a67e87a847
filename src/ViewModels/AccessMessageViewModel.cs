/*
 * Shows a page whose title comes from the navigation parameter and opens link strings from the
 * view with the device's URI handler.
 */
using Acr.UserDialogs;
using LorroTix.ViewModels.Base;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class AccessMessageViewModel : ViewModelBase
    {
        #region Constructor
        public AccessMessageViewModel()
        {
          
        }
        #endregion

        public ICommand RedirectCommand
        {
            get
            {
                // Each read of the property builds a new Command around OnClickLink.
                return new Command<string>(OnClickLink);
            }
        }

        public void OnClickLink(string url)
        {
            Device.OpenUri(new Uri(url));
        }

        /// <summary>
        /// Initialize data
        /// </summary>
        /// <returns>Task</returns>
        public async override Task InitializeAsync(object data)
        {
            // A null parameter gives an empty title. Any other value uses its ToString, such as
            // "Bank Deposits" from the deposit list.
            PageTitle = data != null ? data.ToString() : "";
        }
    }	


}
