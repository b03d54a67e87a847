/*
 * Exposes a command that opens the URL string passed as its parameter with the device's URI
 * handler. The constructor is empty.
 */
using Acr.UserDialogs;
using LorroTix.ViewModels.Base;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class ChartOfAccountListViewModel : ViewModelBase
    {
        #region Constructor
        public ChartOfAccountListViewModel()
        {
          
        }
        #endregion

        public ICommand RedirectCommand
        {
            get
            {
                return new Command<string>(OnClickLink);
            }
        }

        public void OnClickLink(string url)
        {
            // A relative or malformed string makes the Uri constructor throw, so nothing is
            // opened.
            Device.OpenUri(new Uri(url));
        }

    }	


}
