/*
 * Handles the screen shown when the device has no internet. The check command asks the navigation
 * service whether a connection exists. Only if one does, it sends the user on to the main screen
 * when already signed in, or to the login screen otherwise.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class InternetConnectivityIssueViewModel : ViewModelBase
    {

        #region Private Declaration

        private readonly IAuthenticationService _authenticationService;
        #endregion

        #region Constructor
        public InternetConnectivityIssueViewModel(IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
                ISettingsService settingService,
                IAuthenticationService authenticationService)
            : base(connectionService, navigationService, dialogService, settingService)
        {
            _authenticationService = authenticationService;

        }
        #endregion

        #region Commands
        public ICommand CheckInternetCommand => new Command(OnCheckInternetCommandAsync);


        #endregion

        #region Methods
        private async void OnCheckInternetCommandAsync(object obj)
        {
            // Without a connection nothing happens, and the user stays on this screen to try
            // again.
            if (await _navigationService.IsInternetConnectedAsync())
            {
                await MoveToAppAsync();
            }
        }
        public async Task MoveToAppAsync()
        {

            // MoveToAppAsync is public, so other code can reuse the same signed-in routing.
            if (_authenticationService.IsUserAuthenticated())
            {
                await _navigationService.NavigateToAsync<MainViewModel>();
            }
            else
            {
                await _navigationService.NavigateToAsync<LoginViewModel>();
            }
        }
        #endregion

    }
}
