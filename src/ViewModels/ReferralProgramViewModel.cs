using Acr.UserDialogs;
using LorroTix.Models;
using LorroTix.ViewModels.Base;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    /// <summary>
    /// The page for viewing the free credit available
    /// </summary>
    class ReferralProgramViewModel : ViewModelBase
    {
        #region Private Property
        /// <summary>
        /// An instance of Referral program.
        /// </summary>
        private readonly Services.Interface.IReferralProgramService _referralProgramService;

        private readonly LorroTix.Services.Interface.ITaxesService _taxesService;

        // An instance of Referral Program Model
        LorroTix.Models.ReferralProgram _objReferralProgram;

        // An instance of user profile.
        UserProfile _userProfile;

        // An instance of available point.
        string _availablePointsText;

        #endregion

        #region Cnstructor

        /// <summary>
        /// Initialize a instance of ReferralProgramViewModel with the given parameter.
        /// </summary>
        /// <param name="connectionService">The object of IConnectionService</param>
        /// <param name="navigationService">The object of INavigationService</param>
        /// <param name="referralProgramService">The object of IReferralPrpgramService</param>
        /// <param name="taxesService">The object of ITaxesService</param>
        /// <param name="dialogService">The object of IDialogService</param>
        /// <param name="settingService">The object of ISettingService</param>
        public ReferralProgramViewModel(LorroTix.Services.Interface.IConnectionService connectionService, LorroTix.Services.Interface.INavigationService navigationService,
           LorroTix.Services.Interface.IReferralProgramService referralProgramService, LorroTix.Services.Interface.ITaxesService taxesService, Services.Interface.IDialogService dialogService, Services.Interface.ISettingsService settingService)
          : base(connectionService, navigationService, dialogService, settingService)
        {
            _referralProgramService = referralProgramService;
            _taxesService = taxesService;
        }
        #endregion

        #region Property

        /// <summary>
        /// An object of Referral program model.
        /// </summary>
        public LorroTix.Models.ReferralProgram ObjReferralProgram
        {
            get => _objReferralProgram;
            set
            {
                SetProperty(ref _objReferralProgram, value);
            }
        }

        /// <summary>
        /// An object of the User Profile
        /// </summary>
        public UserProfile UserProfile
        {
            get => _userProfile;
            set
            {
                SetProperty(ref _userProfile, value);
            }
        }

        /// <summary>
        /// Available point to the User.
        /// </summary>
        public string AvailablePointsText
        {
            get => _availablePointsText;
            set
            {
                SetProperty(ref _availablePointsText, value);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// Initialize the async method of Referral Program.
        /// </summary>
        /// <param name="data">The object of data</param>
        /// <returns>Task allowing perform background operation that perform the referral program data.</returns>
        public override async Task InitializeAsync(object data)
        {
            using (_dialogService.Loading("Loading"))
            {
                // A profile with a fixed ReferralCode is bound while the user request runs; the
                // fetched profile replaces it below.
                UserProfile = new UserProfile();
                UserProfile.ReferralCode = "xxxxxxxxx";
                var points = await _referralProgramService.GetCurrentPointsInfo();
                // points.Model is used without a null check; the bonus text below reads it.
                ObjReferralProgram = points.Model;
                var user = await _referralProgramService.GetCurrentLoggedInUser();
                // Becomes null when the user result is null; OnShareFreeCredit reads
                // UserProfile.ReferralCode.
                UserProfile = user?.Model;
                // CurrencyCode comes from the base view model; e.g. code "ABC" and value 500 give
                // "Your current referral bonus is ABC 500".
                AvailablePointsText = string.Format("Your current referral bonus is {0} {1}", CurrencyCode, ObjReferralProgram.CurrencyValueInPkr);
            }
        }

        #endregion

        #region ICommand

        /// <summary>
        /// It is used to share the referral code.
        /// </summary>
        public ICommand ShareReferalCommand
        {
            get
            {
                return new Command(OnShareFreeCredit);
            }
        }

        /// <summary>
        /// It is used to copy the referral code.
        /// </summary>
        public ICommand CopyTextCommand => new Command(OnCopyText);

        /// <summary>
        /// It is used to navigate to Point history.
        /// </summary>
        public ICommand PointHistoryCommand
        {
            get
            {
                return new Command(NavigateToPointHistory);
            }
        }

        /// <summary>
        /// It is used to navigate to Point history.
        /// </summary>
        public void NavigateToPointHistory()
        {
            using (_dialogService.Loading("Loading"))
            {
                IsBusy = true;
                // Navigation is not awaited, so the dialog and IsBusy cover only its start.
                _navigationService.NavigateToAsync<PointHistoryViewModel>();
                IsBusy = false;
            }
        }

        /// <summary>
        /// It used to share the text that holds the referral code.
        /// </summary>
        public void OnShareFreeCredit()
        {
            if (UserProfile == null)
                return;
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                // The referral code is appended as is after rcode=, without URL encoding.
                string url = @"https://app.ledgerapp.example/#/auth/register?rcode=" + UserProfile.ReferralCode;
                string Message = @"Make perfect Business Invoices by #1 online accounting software, sign up and get RS. 500." + "\n " + url;

                // ISave is resolved per platform; the arguments are the MIME type, a subject line
                // with the code, and the message with the link.
                DependencyService.Get<ISave>().OnShareFreeCredit("text/plain", "Get Free Credit By using this Referal Code " + UserProfile.ReferralCode + ".", Message);

                IsBusy = false;
                dlg.Hide();
            }
        }

        /// <summary>
        /// It puts the referral code on the clipboard.
        /// </summary>
        public async void OnCopyText()
        {
            if (UserProfile == null)
                return;
            using (var dlg = _dialogService.Loading("Loading"))
            {
                dlg.Show();
                IsBusy = true;
                await Clipboard.SetTextAsync(UserProfile.ReferralCode);
                IsBusy = false;
                dlg.Hide();
            }
        }
        #endregion
    }
}
