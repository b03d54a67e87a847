/*
 * Shows a platform-specific message asking the user to update the app, and opens that platform's
 * store listing when the redirect command runs. The constructor and OnRedirect switch on
 * Device.RuntimePlatform in the same way, so the message and the store address always come from
 * the same platform branch.
 */
namespace LorroTix.ViewModels
{
    using LorroTix.Services.Interface;
    using LorroTix.ViewModels.Base;
    using System;
    using System.Windows.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// class to represent app update view model
    /// </summary>
    public class AppUpdateViewModel : ViewModelBase
    {
        #region Variables
        private string _specificMessage;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the app update message
        /// </summary>
        public string SpecificMessage
        {
            get => _specificMessage;
            set
            {
                _specificMessage = value;
                // The change notification is raised directly rather than through SetProperty, so
                // it fires on every assignment, even when the value has not changed.
                OnPropertyChanged("SpecificMessage");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor receiving the dependency injections
        /// </summary>
        /// <param name="navigationService">Navigation service</param>
        public AppUpdateViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, ISettingsService settingService) : base(connectionService, navigationService, dialogService, settingService)
        {
            // On any platform other than Android or iOS, no branch sets SpecificMessage, so it
            // stays null.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    this.SpecificMessage = "There is a newer version available for download! Please update the app by visiting the Play Store";
                    break;
                case Device.iOS:
                    this.SpecificMessage = "There is a newer version available for download! Please update the app by visiting the App Store";
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Gets the Redirect command
        /// </summary>
        public ICommand RedirectCommand => new Command(OnRedirect);
        #endregion

        #region Methods
        /// <summary>
        /// Method called on clicking redirect button
        /// </summary>
        private async void OnRedirect()
        {
            // The url stays null unless one of the two platform cases below assigns it.
            string url = null;
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    // The market: scheme asks Android to open the listing in the Play Store app
                    // instead of a browser.
                    url = "market://details?id=com.example.invoicing";
                    break;
                case Device.iOS:
                    // The itms-apps: scheme opens the listing in the App Store app on iOS.
                    url = "itms-apps://itunes.apple.com/us/app/com.example.accounts/id0000000000";
                    break;

            }
            // Device.OpenUri passes the URI to the operating system, which opens it in the app
            // registered for its scheme.
            Device.OpenUri(new Uri(url));
        }
        #endregion

    }
}
