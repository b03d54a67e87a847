/*
 * Drives the password-reset screen. The view fills a ForgotPaswordModel, and the reset command
 * validates it and sends it to the authentication service. When the reply is 200 or 201, it shows
 * a toast and moves to the login screen; other replies leave the user on the page with the
 * server's error text shown as a toast. The sign-in command goes back to the login screen without
 * sending anything. A loading dialog and IsBusy are held for the length of each call.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.Validations;
using LorroTix.ViewModels.Base;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class ForgotPasswordViewModel : ViewModelBase
    {
        #region Private Declaration

        private readonly IAuthenticationService _authenticationService;
        private ICompanyService _companyService;
        #endregion

        private ForgotPaswordModel user;
        public ForgotPaswordModel User
        {
            get { return user; }
            set
            {
                SetProperty(ref user, value);
            }
        }

        #region Contructor
        public ForgotPasswordViewModel(IAuthenticationService authenticationService,
            IConnectionService connectionService,
            INavigationService navigationService,
            IDialogService dialogService,
            ISettingsService settingsService,
            ICompanyService companyService)
            : base(connectionService, navigationService, dialogService, settingsService)
        {
            _authenticationService = authenticationService;
            _companyService = companyService;
            // Gives the view an empty model to bind to before the user types anything.
            User = new ForgotPaswordModel();
        }
        #endregion

        #region Commands
        public ICommand SignInCommand => new Command(OnSignIn);
        public ICommand ForgotPasswordCommand => new Command(OnForgotPasword);
        #endregion

        #region Methods

        /// <summary>
        /// On Sign In
        /// </summary>
        private async void OnSignIn()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<LoginViewModel>();
                IsBusy = false;
            }
        }

        private async void OnForgotPasword()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;

            // When validation fails, nothing is sent and the method goes straight to hiding the
            // dialog below.
            if (user. ValidateProperties())
            {
                try
                {
                    var result = await _authenticationService.ForgotPassword(User);
                    if (result.StatusCode == HttpStatusCode.Created || result.StatusCode == HttpStatusCode.OK)
                    {
                        IsBusy = true;
                        _dialogService.ShowToast("Email has been sent to reset your password.");
                        await _navigationService.NavigateToAsync<LoginViewModel>();
                        IsBusy = false;
                    }
                    else
                    {
                        dialog.Hide(); IsBusy = false;

                        // Prefers the single ResponseError text; otherwise the Errors list is
                        // joined with commas, so two errors "a" and "b" show as "a,b". No toast
                        // appears when both are null.
                        if (result.ResponseError != null || result.Errors != null)

                            _dialogService.ShowToast(result.ResponseError == null ? string.Join(",", result.Errors?.ToList()) : result.ResponseError);

                    }

                }
                catch (Exception ex)
                {
                    // A thrown call shows the exception text as a toast and still reaches the
                    // dialog hide below.
                    _dialogService.ShowToast(ex.ToString());
                }
            }
            dialog.Hide(); IsBusy = false;
        }


        #endregion
    }
}
