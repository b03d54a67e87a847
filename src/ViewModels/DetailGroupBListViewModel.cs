/*
 * Supplies a page title from DetailGroupBCaption, a sentence fragment built from it, and a command
 * that opens a link in the system handler.
 */
using System;
using System.Windows.Input;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class DetailGroupBListViewModel : ViewModelBase
    {

        #region Props

        public string LastContent { get; }

        #endregion Props


        #region Constructor

        public DetailGroupBListViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService) : base(connectionService, navigationService, dialogService, settingService)
        {
            PageTitle = DetailGroupBCaption;
            // Lower-cases the title into the fragment, so PageTitle must be set first; ToLower on
            // a null title would throw.
            LastContent = " to create a " + PageTitle.ToLower() + " from your Computer / Laptop.";
        }
        #endregion

        #region  Command
        public ICommand RedirectCommand => new Command<string>(OnClickLink);
        #endregion

        #region Methods
        public void OnClickLink(string url)
        {
            // new Uri throws on a null, relative or malformed string before anything is opened.
            Device.OpenUri(new Uri(url));
        }
        #endregion
    }
}
