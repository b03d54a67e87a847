/*
 * Decides at startup whether to open the dashboard or the login screen. It first counts app
 * launches in the persisted application properties. It then treats a stored JWT token as valid
 * based on the company service's Pull result when online, or without any check when offline. The
 * menu view model is initialized before either navigation.
 */
using System.Threading.Tasks;
using LorroTix.Services.Interface;
using LorroTix.ViewModels.Base;
using LorroTix.SQLLIteDB;
using Xamarin.Forms;

namespace LorroTix.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private MenuViewModel _menuViewModel;
        private readonly ICompanyService _companyService;
        private readonly ISQLLiteHelper _syncProcess;

        public MainViewModel(IConnectionService connectionService, INavigationService navigationService, IDialogService dialogService, MenuViewModel menuViewModel, ISettingsService settingsService, ICompanyService companyService, ISQLLiteHelper syncProcess) : base(connectionService, navigationService, dialogService, settingsService)
        {
            _menuViewModel = menuViewModel;
            _companyService = companyService;
            _syncProcess = syncProcess;
        }

        public MenuViewModel MenuViewModel
        {
            get => _menuViewModel;
            set
            {
                _menuViewModel = value;
                OnPropertyChanged("MenuViewModel");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            var tries = 0;
            // A missing key counts as zero, so the first run stores 1, and SavePropertiesAsync
            // persists the count across restarts.
            if (Application.Current.Properties.ContainsKey("AppUsageCounter")) { tries = (int)Application.Current.Properties["AppUsageCounter"]; }
            tries++;
            Application.Current.Properties["AppUsageCounter"] = tries;
            await Application.Current.SavePropertiesAsync();
            
            bool validToken = false;
            if (!string.IsNullOrEmpty(_settingsService.JWTTokenSetting))
            {
                // Online, Pull's boolean result decides validity; offline, any non-empty stored
                // token is accepted, and no token at all leaves validToken false and leads to the
                // login page.
                if (await _syncProcess.IsInternetConnectedAsync())
                {
                    validToken = await _companyService.Pull();
                }
                else
                    validToken = true;
            }
            await _menuViewModel.InitializeAsync(data);
            if (validToken)
                await _navigationService.NavigateToAsync<DashboardViewModel>();
            else
                await _navigationService.NavigateToAsync<LoginViewModel>();
        }
    }
}
