/*
 * Backs a page whose title comes from MasterGroupCaption and which opens links in the device's
 * external handler.
 */
using System;
using System.Linq;
using System.Windows.Input;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class MasterGroupListViewModel : ViewModelBase
    {
        public MasterGroupListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService) : base(connectionService, navigationService, dialogService, settingService)
        {
            PageTitle = MasterGroupCaption;
            // With a title of Groups this yields " to create a groups from your Computer /
            // Laptop."
            LastContent = " to create a " + PageTitle.ToLower() + " from your Computer / Laptop.";
        }

        public String LastContent { get; }

        /// <summary>
        /// When click MasterName Link
        /// </summary>
        public ICommand RedirectCommand => new Command<string>(OnClickLink);

        //method to open URL 
        public void OnClickLink(string url)
        {
            // new Uri throws on a null or malformed string, so the bound parameter must be an
            // absolute URL.
            Device.OpenUri(new Uri(url));
        }
    }
}
