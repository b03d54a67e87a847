using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorroTix.Bootstrap;
using LorroTix.Helper;
using LorroTix.Host;
using LorroTix.Models;
using LorroTix.Services.Interface;
using LorroTix.SQLLIteDB;
using LorroTix.ViewModels;
using LorroTix.ViewModels.Base;
using LorroTix.Platform;
using LorroTix.Views;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Shared steps of the access jobs: the login page, the app's settings, the server as the user.</summary>
    static class AccessSteps
    {
        public static SettingsService Settings => new SettingsService();

        public static LoginViewModel Login()
        {
            AppSession.Start();
            return (LoginViewModel)AppSession.WaitFor<LoginView>().BindingContext;
        }

        /// <summary>Does what the user does, then waits until it brings a (new) toast with this text.</summary>
        public static void Toasted(string text, System.Action act)
        {
            var from = AppSession.Dialogs.Messages.Count;
            act();
            AppSession.WaitForToast(from, text);
        }

        /// <summary>Signs in through the login page with an account made beforehand, up to the dashboard.</summary>
        public static void SignIn((string Email, string Password) account)
        {
            var login = Login();
            login.User.Email = account.Email;
            login.User.Password = account.Password;
            AppSession.Tap(login.LoginCommand);
            AppSession.WaitFor<DashboardView>();
        }

        /// <summary>Restarts the app on the data folder of the app running now.</summary>
        public static void Restart() =>
            AppStart.Start(AppSession.Server, Path.GetDirectoryName(((FileSettings)CrossSettings.Current).Path));

        /// <summary>Taps the page's web link (a tap gesture on a view or a span), as the user would.</summary>
        public static void TapLink(Page page)
        {
            var tap = Taps(page).First(t => t.Command != null);
            AppSession.Tap(tap.Command, tap.CommandParameter);
        }

        /// <summary>Taps the page's web link and returns the address the device was asked to open.</summary>
        public static string Opened(Page page)
        {
            var before = PlatformServices.LastOpened;
            TapLink(page);
            Assert.NotSame(before, PlatformServices.LastOpened);
            return PlatformServices.LastOpened.OriginalString;
        }

        static IEnumerable<TapGestureRecognizer> Taps(Element element)
        {
            var own = element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>();
            if (element is Label label && label.FormattedText != null)
            {
                own = own.Concat(label.FormattedText.Spans.SelectMany(span => span.GestureRecognizers.OfType<TapGestureRecognizer>()));
            }
            return own.Concat(((IElementController)element).LogicalChildren.SelectMany(Taps));
        }

        /// <summary>Shows a screen no page of the app opens, as the app's navigation would.</summary>
        public static TPage Show<TViewModel, TPage>() where TViewModel : ViewModelBase where TPage : Page
        {
            AppContainer.Resolve<INavigationService>().NavigateToAsync<TViewModel>();
            return AppSession.WaitFor<TPage>();
        }

        public static object Get(object owner, string property) => owner.GetType().GetProperty(property).GetValue(owner);

        public static MenuViewModel Menu => ((MainViewModel)Application.Current.MainPage.BindingContext).MenuViewModel;
    }

    /// <summary>Jobs A: sign-in, sign-up, password request, main page, menu, companies, retry, update, notice, sync.</summary>
    public class AccessTests
    {
        [Fact]
        public void SignInShowsTheMainPage()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", AppSession.Token(account));
            var login = AccessSteps.Login();
            AppSession.Tap(login.DemoLoginCredentialCommand);
            Assert.Equal("demo.user@demo.example", login.User.Email);
            login.User.Email = account.Email;
            login.User.Password = account.Password;
            AppSession.Tap(login.LoginCommand);
            AppSession.WaitFor<DashboardView>();
            Assert.Equal(account.Email, AccessSteps.Settings.UserEmailSetting);
            Assert.False(string.IsNullOrEmpty(AccessSteps.Settings.JWTTokenSetting));
        }

        [Fact]
        public void AWrongPasswordKeepsTheUserOnTheLoginPage()
        {
            var account = AppSession.Account();
            var login = AccessSteps.Login();
            login.User.Email = account.Email;
            login.User.Password = "wrong";
            AccessSteps.Toasted("Invalid email or password.", () => AppSession.Tap(login.LoginCommand));
            Assert.IsType<LoginView>(AppSession.Shown);
            Assert.True(string.IsNullOrEmpty(AccessSteps.Settings.JWTTokenSetting));
        }

        [Fact]
        public void SignUpOpensTheCompanyForm()
        {
            var login = AccessSteps.Login();
            AppSession.Tap(login.NavigateToSignupCommand);
            var page = AppSession.WaitFor<SignupView>();
            void Type(string hint, string text) =>
                ((Entry)page.Descendants().OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Single(l => l.Hint == hint).InputView).Text = text;
            Type("Full Name", "New User");
            Type("Phone", "0300 1234567");
            Type("Password", "Secret#1");
            // An e-mail already registered: the page stays, showing the server's reason.
            var taken = AppSession.Account().Email;
            Type("Email", taken);
            AccessSteps.Toasted("E-mail " + taken + " is already registered", () => AppSession.Press(page, "Sign Up"));
            Assert.IsType<SignupView>(AppSession.Shown);
            var email = "new" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
            Type("Email", email);
            AppSession.Press(page, "Sign Up");
            AppSession.WaitFor<CompanyFormView>();
            Assert.Equal(email, AccessSteps.Settings.UserEmailSetting);
            Assert.NotEmpty(AppSession.Token((email, "Secret#1")));
        }

        [Fact]
        public void AnEmptyRequiredFieldKeepsTheFormOpenShowingItsErrorAndSendsNothing()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", AppSession.Token(account));
            var login = AccessSteps.Login();
            login.User.Email = account.Email;
            AppSession.Tap(login.LoginCommand);
            ShowsError<LoginView>("Password is required.");
            Assert.DoesNotContain(AppSession.Dialogs.Messages, m => m.StartsWith("Toast"));
            login.User.Password = account.Password;
            AppSession.Tap(login.LoginCommand);
            AppSession.WaitFor<DashboardView>();

            var vendors = (VendorListViewModel)AppSession.Open<VendorListView>("Vendors").BindingContext;
            AppSession.Tap(vendors.AddCommand);
            var vendor = (VendorFormViewModel)AppSession.WaitFor<VendorFormView>().BindingContext;
            AppSession.RunUntil(() => vendor.SeriesList != null);
            AppSession.Tap(vendor.SaveCommand);
            ShowsError<VendorFormView>("Name is required.");

            var warehouses = (WarehouseListViewModel)AppSession.Open<WarehouseListView>("Warehouses").BindingContext;
            AppSession.Tap(warehouses.AddCommand);
            var warehouse = (WarehouseFormViewModel)AppSession.WaitFor<WarehouseFormView>().BindingContext;
            AppSession.RunUntil(() => warehouse.CountryList != null);
            AppSession.Tap(warehouse.SaveCommand);
            ShowsError<WarehouseFormView>("Name is required.");

            var taxes = (TaxesListViewModel)AppSession.Open<TaxesListView>("Taxes").BindingContext;
            AppSession.Tap(taxes.AddCommand);
            var tax = (TaxesFormViewModel)AppSession.WaitFor<TaxesFormView>().BindingContext;
            AppSession.RunUntil(() => tax.AccountInList != null);
            tax.Tax.Name = "Sales Tax";
            tax.Tax.Abbreviation = "ST";
            AppSession.Tap(tax.SaveCommand);
            ShowsError<TaxesFormView>("Rate is required.");

            foreach (var resource in new[] { "vendors", "warehouses", "taxes" })
            {
                Assert.DoesNotContain("\"Id\"", AppSession.Send("GET", "api/" + AccessSteps.Settings.ActiveCompanySetting + "/" + resource, null));
            }
        }

        /// <summary>The page shown stays a TPage and shows this error under one of its fields.</summary>
        static void ShowsError<TPage>(string error) where TPage : Page
        {
            var page = Assert.IsType<TPage>(AppSession.Shown);
            AppSession.RunUntil(() => AccountingTests.Within(page).OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Any(l => l.HasError && l.ErrorText == error));
            Assert.Same(page, AppSession.Shown);
        }

        [Fact]
        public void ForgotPasswordSendsTheMailAndReturnsToLogin()
        {
            var account = AppSession.Account();
            var login = AccessSteps.Login();
            AppSession.Tap(login.NavigateToForgotPasswordCommand);
            var forgot = (ForgotPasswordViewModel)AppSession.WaitFor<ForgotPasswordView>().BindingContext;
            forgot.User.Email = "nobody@test.example";
            AccessSteps.Toasted("No account for that e-mail", () => AppSession.Tap(forgot.ForgotPasswordCommand));
            Assert.IsType<ForgotPasswordView>(AppSession.Shown);
            forgot.User.Email = account.Email;
            AccessSteps.Toasted("Email has been sent to reset your password.", () => AppSession.Tap(forgot.ForgotPasswordCommand));
            AppSession.WaitFor<LoginView>();
        }

        [Fact]
        public void AStoredSessionOpensTheDashboardAndAStaleOneTheLogin()
        {
            AppSession.SignIn();
            AccessSteps.Restart();
            AppSession.WaitFor<DashboardView>();
            Assert.Equal("Test Company", AccessSteps.Settings.CompanyNameSetting);
            AccessSteps.Settings.JWTTokenSetting = "stale";
            AccessSteps.Restart();
            AppSession.WaitFor<LoginView>();
        }

        [Fact]
        public void LogoutClearsTheSessionAndShowsTheLogin()
        {
            AppSession.SignIn();
            AppSession.Open<LoginView>("Logout");
            Assert.Equal("", AccessSteps.Settings.JWTTokenSetting);
            Assert.Equal("", AccessSteps.Settings.UserEmailSetting);
        }

        [Fact]
        public void SwitchingCompanyInTheMenuMakesItActive()
        {
            var account = AppSession.Account();
            var token = AppSession.Token(account);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Second Trading\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AccessSteps.SignIn(account);
            var menu = AccessSteps.Menu;
            AppSession.RunUntil(() => menu.companies?.Count == 1);
            var second = menu.companies.Single();
            Assert.Equal("Second Trading", second.Name);
            AppSession.Tap(menu.CompanyTappedCommand, second);
            AppSession.RunUntil(() => AccessSteps.Settings.CompanyNameSetting == "Second Trading" && !menu.IsBusy);
            AppSession.WaitFor<DashboardView>();
            Assert.Equal(second.Slug, AccessSteps.Settings.ActiveCompanySetting);
            Assert.Equal("Test Company", menu.companies.Single().Name);
        }

        [Fact]
        public void SwitchingBranchInTheMenuMakesItActive()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Branched\",\"CountryId\":1,\"CurrencyId\":1,\"EnableBranch\":true," +
                "\"Branches\":[{\"Name\":\"Head Office\",\"IsMain\":true},{\"Name\":\"North\"}]}", AppSession.Token(account));
            AccessSteps.SignIn(account);
            var menu = AccessSteps.Menu;
            AppSession.RunUntil(() => menu.BranchList?.Count == 2);
            Assert.Equal("Head Office", AccessSteps.Settings.BranchNameSetting);
            AppSession.Dialogs.ActionSheetAnswers.Enqueue("North");
            AppSession.Tap(menu.BranchesCommand);
            AppSession.RunUntil(() => AccessSteps.Settings.BranchNameSetting == "North" && !menu.IsBusy);
            AppSession.WaitFor<DashboardView>();
            Assert.Equal("North", AccessSteps.Settings.BranchNameSetting);
            Assert.Equal(menu.BranchList.Single(b => b.Name == "North").Id, AccessSteps.Settings.BranchIdSetting);
        }

        [Fact]
        public void ANewCompanyFromTheMenuBecomesActive()
        {
            AppSession.SignIn();
            AppSession.Tap(AccessSteps.Menu.AddCompanyCommand);
            var form = AppSession.WaitFor<CompanyFormView>().BindingContext;
            var company = (Company)AccessSteps.Get(form, "Company");
            AppSession.RunUntil(() => company.TimezoneId > 0);
            Assert.All((List<Timezone>)AccessSteps.Get(form, "TimeZoneList"), zone => Assert.Contains("UTC", zone.NameOffset));
            // Picking the United Kingdom picks its time zone.
            var picker = (CompanyFormViewModel)form;
            picker.SelectedCountry = picker.CountryList.Single(c => c.Name == "United Kingdom");
            AppSession.Tap(picker.CountryChangeCommand, new Syncfusion.XForms.ComboBox.SelectionChangedEventArgs(picker.SelectedCountry));
            AppSession.RunUntil(() => company.Timezone?.CountryId == company.CountryId);
            // The server refuses a company without a name; the form shows its reason and stays.
            AccessSteps.Toasted("Company name is required", () => AppSession.Tap((System.Windows.Input.ICommand)AccessSteps.Get(form, "SaveCommand")));
            Assert.IsType<CompanyFormView>(AppSession.Shown);
            company.Name = "Fresh Foods";
            AppSession.Tap((System.Windows.Input.ICommand)AccessSteps.Get(form, "SaveCommand"));
            AppSession.RunUntil(() => AccessSteps.Settings.CompanyNameSetting == "Fresh Foods");
            AppSession.WaitFor<DashboardView>();
            Assert.StartsWith("fresh-foods", AccessSteps.Settings.ActiveCompanySetting);
            Assert.Contains("Fresh Foods", AppSession.Send("GET", "api/companies", null));
        }

        [Fact]
        public void PickingACompanyInTheListOpensItsCustomers()
        {
            var account = AppSession.Account();
            var token = AppSession.Token(account);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Second Trading\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AccessSteps.SignIn(account);
            var list = (CompanyViewModel)AppSession.Open<CompanyListView>("Companies").BindingContext;
            AppSession.RunUntil(() => list.companies?.Count == 2);
            AppSession.Tap(list.CompanyTappedCommand, list.companies.Single(c => c.Name == "Second Trading"));
            AppSession.WaitFor<CustomerListView>();
            Assert.Equal("Second Trading", AccessSteps.Settings.CompanyNameSetting);
        }

        [Fact]
        public void RetryAfterConnectivityLossOpensTheApp()
        {
            AppSession.SignIn();
            var page = AccessSteps.Show<InternetConnectivityIssueViewModel, Views.InternetConnectivityIssue.InternetConnectivityIssue>();
            AppSession.Tap(((InternetConnectivityIssueViewModel)page.BindingContext).CheckInternetCommand);
            AppSession.WaitFor<DashboardView>();
        }

        [Fact]
        public void AppUpdateOpensTheStore()
        {
            AppSession.SignIn();
            Assert.Equal("market://details?id=com.example.invoicing", AccessSteps.Opened(AccessSteps.Show<AppUpdateViewModel, AppUpdateView>()));
        }

        [Fact]
        public void AddingAnEmployeeSendsTheUserToTheWebApp()
        {
            AppSession.SignIn();
            var list = (EmployeesListViewModel)AppSession.Open<EmployeesListView>("Employees").BindingContext;
            AppSession.Tap(list.AddCommand);
            var notice = AppSession.WaitFor<AccessMessageView>();
            AppSession.RunUntil(() => ((AccessMessageViewModel)notice.BindingContext).PageTitle == "Employees");
            Assert.Equal("https://app.ledger-web.example", AccessSteps.Opened(notice));
        }

        [Fact]
        public void SyncingVendorsFillsTheLocalCache()
        {
            AppSession.SignIn();
            var sync = (SyncViewModel)AppSession.Open<Views.Sync.SyncView>("Sync").BindingContext;
            AppSession.Send("POST", "api/" + AccessSteps.Settings.ActiveCompanySetting + "/" + AccessSteps.Settings.BranchIdSetting + "/vendors",
                "{\"Name\":\"Fresh Supplies\",\"IsActive\":true}");
            var vendors = sync.SyncModification.Single(row => row.PageValue == Enumerations.Pages.Vendors);
            AccessSteps.Toasted("Synchronization Completed", () => AppSession.Tap(sync.SyncCommand, vendors));
            var db = DependencyService.Get<ISQLConnection>().GetConnection();
            Assert.Contains(db.Table<SQLLIteDB.Entity.Vendor>().ToList(), v => v.Name == "Fresh Supplies");
            Assert.NotEqual("Last Sync Date: ", sync.SyncModification.Single(row => row.PageValue == Enumerations.Pages.Vendors).LastModifiedDate);
        }
    }
}
