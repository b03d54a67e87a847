/*
 * Runs the registration screen. The User property holds the bound Registration model. Sign-up
 * validates the model, registers it through the authentication service and, if a token comes back,
 * stores the token, its expiry and the email in settings. If that email is not yet stored locally,
 * the local company tables are cleared, the user is recorded and companies are fetched, and the
 * screen then moves to the company form. Sign-in navigates to the login view, and the terms
 * command opens a popup passed in as the command parameter.
 */
using LorroTix.Models;
using LorroTix.Services;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using Syncfusion.XForms.PopupLayout;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class SignupViewModel : ViewModelBase
    {
        #region PrivateVariables

        private readonly IAuthenticationService _authenticationService;
        private ICompanyService _companyService;
        private Registration user;
        #endregion

        #region Constructor

        /// <summary>
        /// The constructor have all the services passed in parameter to perform the operation
        /// </summary>
        public SignupViewModel(IAuthenticationService authenticationService
            , IConnectionService connectionService
            , INavigationService navigationService
            , IDialogService dialogService
            , ISettingsService settingsService
            , ICompanyService companyService
            )
            : base(connectionService, navigationService, dialogService,settingsService)
        {
            _authenticationService = authenticationService;
            _companyService = companyService;
            // A fresh Registration is assigned here so that bindings and OnSignUp work on a
            // non-null model from the start.
            User = new Registration();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property responsible to bind the model properties to View.
        /// </summary>
        public Registration User
        {
            get
            {
                return user;
            }
            set
            {
                SetProperty(ref user, value, "User");
            }
        }


        #endregion

        #region Public Commands

        /// <summary>
        /// Public command to set on Sing in.
        /// </summary>
        public ICommand SignInCommand
        {
            get
            {
                return new Command(OnSignIn);
            }
        }

        /// <summary>
        /// Public command to set on Sing up.
        /// </summary>
        public ICommand SignUpCommand
        {
            get
            {
                return new Command(OnSignUp);
            }
        }

        /// <summary>
        /// Public command to show the terms and condition.
        /// </summary>
        public ICommand TermsAndConditionCommand
        {
            get
            {
                return new Command(OnTermsAndCondition);
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Method help implement navigate to login page functionality.
        /// </summary>
        private async void OnSignIn()
        {
            using (var dlg = _dialogService.Loading("Loading"))
            {
                IsBusy = true;
                await _navigationService.NavigateToAsync<LoginViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// Method perfom the user signup from registration
        /// </summary>
        private async void OnSignUp()
        {
            var dialog = _dialogService.Loading("Loading");
            dialog.Show();
            IsBusy = true;
            // When validation fails, nothing is sent to the server and the code drops through to
            // close the dialog below.
            if (user.ValidateProperties())
            {
                try
                {
                    var result = await _authenticationService.Register(User);
                    // A non-empty token in the reply is the only sign of success; anything else is
                    // treated as a failure.
                    if (!string.IsNullOrEmpty(result.Model?.Token))
                    {
                        IsBusy = false;
                        _settingsService.JWTTokenSetting = result.Model?.Token;
                        _settingsService.TokenExpireInSetting = result.Model.Expires_in;
                        _settingsService.UserEmailSetting = user.Email;
                        // Local company data is wiped and reloaded only for an email that is not
                        // yet stored, so data left by another user is removed first.
                        if (!_companyService.IsUserExist(user.Email)) {
                            _companyService.DeleteAlltable();
                            _companyService.AddUser(user.Email);
                            await _companyService.GetAllCompanies(false);
                        }
                        await _navigationService.NavigateToAsync<CompanyFormViewModel>();
                        dialog.Hide();
                    }
                    else
                    {
                        dialog.Hide();
                        IsBusy = false;
                        // The server's error list is joined with commas, so ["A","B"] is shown as
                        // "A,B". Without an error list, the reason phrase is shown instead.
                        _dialogService.ShowToast(result.Errors != null?string.Join(",", result.Errors.ToList()):result.ReasonPhrase.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception during registration or setup is shown as a toast with its full
                    // text.
                    _dialogService.ShowToast(ex.ToString() ?? "");
                }
            }
            // This runs on every path, including after the earlier hides and after a failed
            // validation, so the dialog and busy flag always end closed.
            dialog.Hide();
            IsBusy = false;
        }

        /// <summary>
        /// Method will display the terms and condition on selecting the corresponding hyperlink button
        /// </summary>
        private void OnTermsAndCondition(object obj)
        {
            // The command parameter is expected to be the popup layout, which is shown at content
            // height rather than full screen.
            var popup = obj as SfPopupLayout;
            popup.PopupView.IsFullScreen = false;
            popup.PopupView.AutoSizeMode = AutoSizeMode.Height;
            popup.Show();
        }

        #endregion
    }
}
