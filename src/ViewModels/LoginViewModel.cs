/*
 * Drives the login screen. User holds the email and password bound from the view, and the commands
 * either fill in preset credentials, run authentication, or navigate to the signup or
 * forgot-password screens. A successful login stores the returned token, its expiry and the email
 * through the settings service, and makes sure the company service has a record for that email. It
 * then refreshes companies with GetAllCompanies(true) and navigates to MainViewModel. Each async
 * handler wraps its work in a loading dialog and sets IsBusy around it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.Services.Helper;
using LorroTix.ViewModels.Base;
using Refit;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IAuthenticationService _authenticationService;
        private ICompanyService _companyService;
        private ICompanySelector _companySelector;
        AuthenticationRequest user;
        public AuthenticationRequest User
        {
            get => user;
            set => SetProperty(ref user, value);
        }

        public LoginViewModel(IAuthenticationService authenticationService, IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingsService, ICompanyService companyService, ICompanySelector companySelector)
            : base(connectionService, navigationService, dialogService, settingsService)
        {
            _authenticationService = authenticationService;
            _companyService = companyService;
            _companySelector = companySelector;
            // Starts with an empty request so the view and OnLogin, which reads the backing field
            // user, always have an object to work with.
            User = new AuthenticationRequest();
        }

        #region Command
        /// <summary>
        /// Each read of these properties builds a new Command instance bound to its handler.
        /// </summary>
        public ICommand LoginCommand => new Command(OnLogin);
        public ICommand DemoLoginCredentialCommand => new Command(OnDemoLogin);
        public ICommand SaLoginCredentialCommand => new Command(OnSaLogin);
        public ICommand NavigateToSignupCommand => new Command(OnNavigateSignUp);
        public ICommand NavigateToForgotPasswordCommand => new Command(OnNavigateForgotPassword);

        #endregion
        #region Command action
        private async void OnLogin()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                var IsValidationSuccess = user.ValidateProperties();
                // IsValidForm becomes true exactly when validation fails, and the authentication
                // service is called only when validation passes.
                IsValidForm = !IsValidationSuccess;

                if (IsValidationSuccess)
                {
                    var response = await _authenticationService.Authenticate(user.Email, user.Password);

                    // A null Model and an empty token both fall through to the toast, so the later
                    // Model.Expires_in read only runs when Model is present.
                    if (!string.IsNullOrEmpty(response.Model?.Token))
                    {
                        _settingsService.JWTTokenSetting = response.Model?.Token;
                        _settingsService.TokenExpireInSetting = response.Model.Expires_in;
                        _settingsService.UserEmailSetting = user.Email;

                        // Only an email that isn't yet recorded triggers DeleteAlltable, followed
                        // by AddUser for that email; a known email skips both calls.
                        if (!_companyService.IsUserExist(user.Email))
                        {
                            _companyService.DeleteAlltable();
                            _companyService.AddUser(user.Email);
                        }

                        await _companyService.GetAllCompanies(true);
                        // On iOS the dialog is hidden and a 500 ms pause passes before navigating;
                        // on other platforms the dialog stays up until the using block disposes
                        // it.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            dlg.Hide();
                            await Task.Delay(500);
                        }
                        await _navigationService.NavigateToAsync<MainViewModel>();
                    }
                    else
                    {
                        _dialogService.ShowToast("Invalid email or password.");
                    }
                }

                IsBusy = false;
            }
        }

        void OnDemoLogin()
        {
            User.Email = "demo.user@demo.example";
            User.Password = "<DEMO_PASSWORD>";
        }
        void OnSaLogin()
        {
            User.Email = "admin.user@mail.example";
            User.Password = "<ADMIN_PASSWORD>";
        }

        private async void OnNavigateSignUp()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<SignupViewModel>();
                IsBusy = false;
            }
        }

        private async void OnNavigateForgotPassword()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<ForgotPasswordViewModel>();
                IsBusy = false;
            }
        }

        #endregion
    }
}
