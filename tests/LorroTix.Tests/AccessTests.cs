/*
 * The tests below drive the app through its pages as a user would, against the server that
 * AppSession talks to, and check what the pages show, what the app stores in its settings and what
 * the server or the local database holds afterwards. AccessSteps collects the shared steps:
 * starting at the login page, signing in, restarting the app, finding and tapping link gestures,
 * showing a screen through the navigation service, and reading properties by reflection. Most
 * tests first create an account, and sometimes companies, through AppSession's server calls, and
 * only then start the app and sign in. Work finishes asynchronously, so the tests wait with
 * WaitFor and RunUntil before asserting on a page that should be shown or a list that should be
 * loaded.
 */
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
        /// <summary>
        /// A new SettingsService is built on each access; the tests read and write the app's stored
        /// session values through it.
        /// </summary>
        public static SettingsService Settings => new SettingsService();

        public static LoginView Login()
        {
            // The session is started afresh, and the caller gets the login page only once it is
            // shown.
            AppSession.Start();
            return AppSession.WaitFor<LoginView>();
        }

        /// <summary>Does what the user does, then waits until it brings a (new) toast with this text.</summary>
        public static void Toasted(string text, System.Action act)
        {
            // The number of messages already recorded is taken before acting, so that WaitForToast
            // looks only at messages added after it; an earlier toast with the same text does not
            // count as the act's result.
            var from = AppSession.Dialogs.Messages.Count;
            act();
            AppSession.WaitForToast(from, text);
        }

        /// <summary>Signs in through the login page with an account made beforehand, up to the dashboard.</summary>
        public static void SignIn((string Email, string Password) account)
        {
            // The account must already exist on the server; the dashboard wait makes the step fail
            // if sign-in stops on the login page.
            AppSession.SignIn(Login(), account.Email, account.Password);
            AppSession.WaitFor<DashboardView>();
        }

        /// <summary>Restarts the app on the data folder of the app running now.</summary>
        public static void Restart() =>
            AppStart.Start(AppSession.Server, Path.GetDirectoryName(((FileSettings)CrossSettings.Current).Path));

        /// <summary>Taps the page's web link (a tap gesture on a view or a span), as the user would.</summary>
        public static void TapLink(Page page)
        {
            // The first tap gesture that has a command is used; LINQ's First throws if the page
            // has none, which fails the test.
            var tap = Taps(page).First(t => t.Command != null);
            AppSession.Tap(tap.Command, tap.CommandParameter);
        }

        /// <summary>Taps the page's web link and returns the address the device was asked to open.</summary>
        public static string Opened(Page page)
        {
            // The previous value is kept so the assertion can prove that the tap set a new
            // address; if nothing had ever been opened and the tap opens nothing, both values are
            // null and NotSame fails.
            var before = PlatformServices.LastOpened;
            TapLink(page);
            Assert.NotSame(before, PlatformServices.LastOpened);
            return PlatformServices.LastOpened.OriginalString;
        }

        /// <summary>
        /// Walks the element tree depth-first and yields an element's own taps before those of its
        /// logical children, so TapLink picks the first linked element in that order.
        /// </summary>
        static IEnumerable<TapGestureRecognizer> Taps(Element element)
        {
            // Only a View carries gesture recognizers here; a page is not a View, so it adds
            // nothing of its own, only what its children add.
            var own = element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>() : Enumerable.Empty<TapGestureRecognizer>();
            if (element is Label label && label.FormattedText != null)
            {
                // Spans of formatted label text can carry their own tap gestures, so a link
                // written inside a sentence is found as well.
                own = own.Concat(label.FormattedText.Spans.SelectMany(span => span.GestureRecognizers.OfType<TapGestureRecognizer>()));
            }
            return own.Concat(((IElementController)element).LogicalChildren.SelectMany(Taps));
        }

        /// <summary>Shows a screen no page of the app opens, as the app's navigation would.</summary>
        public static TPage Show<TViewModel, TPage>() where TViewModel : ViewModelBase where TPage : Page
        {
            // The navigation task is not awaited; WaitFor is what waits until the page appears.
            AppContainer.Resolve<INavigationService>().NavigateToAsync<TViewModel>();
            return AppSession.WaitFor<TPage>();
        }

        /// <summary>
        /// Reads a public property by name, for a view model whose type the test does not name; a
        /// missing property makes GetProperty return null and the call throw.
        /// </summary>
        public static object Get(object owner, string property) => owner.GetType().GetProperty(property).GetValue(owner);

        /// <summary>Opens the referral page and asserts that its bonus, once shown, is in this currency.</summary>
        public static void ShowsBonusIn(string code)
        {
            var page = AppSession.Open<Views.ReferralProgram.ReferralProgram>("Referral Program");
            // The bonus label is filled in after loading, so the wait is for any label with the
            // prefix; the next line then checks its exact text, for example the prefix, then
            // "USD", then a space and "0".
            AppSession.RunUntil(() => page.Descendants().OfType<Label>().Any(l => l.Text?.StartsWith("Your current referral bonus is") == true));
            Assert.Contains(page.Descendants().OfType<Label>(), l => l.Text == "Your current referral bonus is " + code + " 0");
        }

        /// <summary>
        /// The side menu's view model is reached through the main page's binding context; this
        /// holds only while the main page is bound to a MainViewModel, that is, after sign-in.
        /// </summary>
        public static MenuViewModel Menu => ((MainViewModel)Application.Current.MainPage.BindingContext).MenuViewModel;

    }

    /// <summary>Sign-in, sign-up, password request, main page, menu, companies, retry, update, notice, sync.</summary>
    public class AccessTests
    {
        [Fact]
        public void SignInShowsTheMainPage()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", AppSession.Token(account));
            var login = AccessSteps.Login();
            // The demo link only fills the form: the test checks the demo e-mail in the view
            // model, and the real credentials typed next replace it.
            AppSession.TapText(login, "Demo Login");
            Assert.Equal("demo.user@demo.example", ((LoginViewModel)login.BindingContext).User.Email);
            AppSession.SignIn(login, account.Email, account.Password);
            AppSession.WaitFor<DashboardView>();
            // A completed sign-in stores both the user's e-mail and a non-empty token.
            Assert.Equal(account.Email, AccessSteps.Settings.UserEmailSetting);
            Assert.False(string.IsNullOrEmpty(AccessSteps.Settings.JWTTokenSetting));
        }

        [Fact]
        public void AWrongPasswordKeepsTheUserOnTheLoginPage()
        {
            var account = AppSession.Account();
            var login = AccessSteps.Login();
            AccessSteps.Toasted("Invalid email or password.", () => AppSession.SignIn(login, account.Email, "wrong"));
            // A refused sign-in leaves the login page shown and stores no token.
            Assert.IsType<LoginView>(AppSession.Shown);
            Assert.True(string.IsNullOrEmpty(AccessSteps.Settings.JWTTokenSetting));
        }

        [Fact]
        public void SignUpOpensTheCompanyForm()
        {
            AppSession.Press(AccessSteps.Login(), "Create New Account");
            var page = AppSession.WaitFor<SignupView>();
            // A local helper that types into this sign-up page by a field's hint.
            void Type(string hint, string text) => AppSession.Type(page, hint, text);
            Type("Full Name", "New User");
            Type("Phone", "0300 1234567");
            Type("Password", "Secret#1");
            // An e-mail already registered: the page stays, showing the server's reason.
            var taken = AppSession.Account().Email;
            Type("Email", taken);
            AccessSteps.Toasted("E-mail " + taken + " is already registered", () => AppSession.Press(page, "Sign Up"));
            Assert.IsType<SignupView>(AppSession.Shown);
            // Eight hex characters of a new GUID ("N" format has no hyphens) give an address that
            // no earlier run has registered.
            var email = "new" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
            Type("Email", email);
            AppSession.Press(page, "Sign Up");
            // The form is the only way on: it offers no Cancel back to the sign-up page.
            Assert.DoesNotContain(AppSession.WaitFor<CompanyFormView>().ToolbarItems, item => item.Text == "Cancel");
            Assert.Equal(email, AccessSteps.Settings.UserEmailSetting);
            // Fetching a token with the new credentials proves the server created the account.
            Assert.NotEmpty(AppSession.Token((email, "Secret#1")));
        }

        [Fact]
        public void AnEmptyRequiredFieldKeepsTheFormOpenShowingItsErrorAndSendsNothing()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", AppSession.Token(account));
            var login = AccessSteps.Login();
            AppSession.Type(login, "Email", account.Email);
            AppSession.Press(login, "Sign In");
            // With the password empty, the login page shows the field error and sends nothing, so
            // no toast is recorded.
            ShowsError<LoginView>("Password is required.");
            Assert.DoesNotContain(AppSession.Dialogs.Messages, m => m.StartsWith("Toast"));
            AppSession.SignIn(login, account.Email, account.Password);
            AppSession.WaitFor<DashboardView>();

            AppSession.Menu(AppSession.Open<VendorListView>("Vendors"), "Add");
            var vendor = AppSession.WaitFor<VendorFormView>();
            // The save waits until the form's lookup list has loaded, so the missing name is the
            // only reason the save fails.
            AppSession.RunUntil(() => ((VendorFormViewModel)vendor.BindingContext).SeriesList != null);
            AppSession.Menu(vendor, "Save");
            ShowsError<VendorFormView>("Name is required.");

            AppSession.Menu(AppSession.Open<WarehouseListView>("Warehouses"), "Add");
            var warehouse = AppSession.WaitFor<WarehouseFormView>();
            AppSession.RunUntil(() => ((WarehouseFormViewModel)warehouse.BindingContext).CountryList != null);
            AppSession.Menu(warehouse, "Save");
            ShowsError<WarehouseFormView>("Name is required.");

            AppSession.Menu(AppSession.Open<TaxesListView>("Taxes"), "Add");
            var tax = AppSession.WaitFor<TaxesFormView>();
            AppSession.RunUntil(() => ((TaxesFormViewModel)tax.BindingContext).AccountInList != null);
            // Name and abbreviation are filled so that the rate is the one required field left
            // empty.
            AppSession.Type(tax, "Name", "Sales Tax");
            AppSession.Type(tax, "Abbreviation", "ST");
            AppSession.Menu(tax, "Save");
            ShowsError<TaxesFormView>("Rate is required.");

            foreach (var resource in new[] { "vendors", "warehouses", "taxes" })
            {
                // A response with no "Id" in it is taken to mean the active company has no stored
                // vendor, warehouse or tax: none of the three failed saves reached the server.
                Assert.DoesNotContain("\"Id\"", AppSession.Send("GET", "api/" + AccessSteps.Settings.ActiveCompanySetting + "/" + resource, null));
            }
        }

        /// <summary>The page shown stays a TPage and shows this error under one of its fields.</summary>
        static void ShowsError<TPage>(string error) where TPage : Page
        {
            var page = Assert.IsType<TPage>(AppSession.Shown);
            // The error must appear on a text input layout within this page, and the next
            // assertion checks that the page was not replaced while waiting.
            AppSession.RunUntil(() => AccountingTests.Within(page).OfType<Syncfusion.XForms.TextInputLayout.SfTextInputLayout>().Any(l => l.HasError && l.ErrorText == error));
            Assert.Same(page, AppSession.Shown);
        }

        [Fact]
        public void ForgotPasswordSendsTheMailAndReturnsToLogin()
        {
            var account = AppSession.Account();
            AppSession.TapText(AccessSteps.Login(), "Forgot Password?");
            var forgot = AppSession.WaitFor<ForgotPasswordView>();
            AppSession.Type(forgot, "Email", "nobody@test.example");
            // An unknown e-mail gives a toast and the page stays; only a registered e-mail sends
            // the reset mail and returns to login.
            AccessSteps.Toasted("No account for that e-mail", () => AppSession.Press(forgot, "Forgot Password"));
            Assert.IsType<ForgotPasswordView>(AppSession.Shown);
            AppSession.Type(forgot, "Email", account.Email);
            AccessSteps.Toasted("Email has been sent to reset your password.", () => AppSession.Press(forgot, "Forgot Password"));
            AppSession.WaitFor<LoginView>();
        }

        [Fact]
        public void AStoredSessionOpensTheDashboardAndAStaleOneTheLogin()
        {
            AppSession.SignIn();
            // The restart keeps the data folder of the app that just signed in, so the stored
            // session opens the dashboard without the login page.
            AccessSteps.Restart();
            AppSession.WaitFor<DashboardView>();
            Assert.Equal("Test Company", AccessSteps.Settings.CompanyNameSetting);
            // Overwriting the token with a value the server will not accept makes the next start
            // show the login page instead.
            AccessSteps.Settings.JWTTokenSetting = "stale";
            AccessSteps.Restart();
            AppSession.WaitFor<LoginView>();
        }

        [Fact]
        public void LogoutClearsTheSessionAndShowsTheLogin()
        {
            AppSession.SignIn();
            AppSession.Open<LoginView>("Logout");
            // Logout empties the stored token and e-mail to empty strings, not null.
            Assert.Equal("", AccessSteps.Settings.JWTTokenSetting);
            Assert.Equal("", AccessSteps.Settings.UserEmailSetting);
        }

        [Fact]
        public void SwitchingCompanyInTheMenuMakesItActive()
        {
            var account = AppSession.Account();
            var token = AppSession.Token(account);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Second Trading\",\"CountryId\":1,\"CurrencyId\":2}", token);
            AccessSteps.SignIn(account);
            var menu = AccessSteps.Menu;
            // The menu's company list holds only the companies that are not active, so one entry
            // means the second company has loaded.
            AppSession.RunUntil(() => menu.companies?.Count == 1);
            var second = menu.companies.Single();
            Assert.Equal("Second Trading", second.Name);
            // The company's name atop the menu opens the list of the others, in place of the menu's.
            AppSession.TapText(AppSession.MenuPage, "Test Company");
            // Tapping the active company's name hides the menu's own grouped list to make room for
            // the company list.
            Assert.False(AppSession.MenuPage.Descendants().OfType<ListView>().First(list => list.IsGroupingEnabled).IsVisible);
            // The user declines the sync the switch offers; the new company's currency shows all the same.
            AppSession.Dialogs.ConfirmAnswers.Enqueue(false);
            AppSession.TapRow(AppSession.MenuPage, "Second Trading");
            // Both the stored name and the menu's busy flag are awaited so that the switch has
            // finished before the checks below.
            AppSession.RunUntil(() => AccessSteps.Settings.CompanyNameSetting == "Second Trading" && !menu.IsBusy);
            AppSession.WaitFor<DashboardView>();
            Assert.Equal(second.Slug, AccessSteps.Settings.ActiveCompanySetting);
            // After the switch the list holds the company that was active before.
            Assert.Equal("Test Company", menu.companies.Single().Name);
            AccessSteps.ShowsBonusIn("USD");
            // The currencies synced under the first company are offered to the second one's forms too.
            AppSession.Menu(AppSession.Open<CustomerListView>("Customers"), "Add");
            AppSession.Choose(AppSession.WaitFor<CustomerFormView>(), "US Dollar");
        }

        [Fact]
        public void SwitchingBranchInTheMenuMakesItActive()
        {
            var account = AppSession.Account();
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Branched\",\"CountryId\":1,\"CurrencyId\":1,\"EnableBranch\":true," +
                "\"Branches\":[{\"Name\":\"Head Office\",\"IsMain\":true},{\"Name\":\"North\"}]}", AppSession.Token(account));
            AccessSteps.SignIn(account);
            var menu = AccessSteps.Menu;
            // Two entries mean both branches of the company posted above have loaded into the
            // menu.
            AppSession.RunUntil(() => menu.BranchList?.Count == 2);
            // At sign-in the branch marked as main is the one stored as active.
            Assert.Equal("Head Office", AccessSteps.Settings.BranchNameSetting);
            AppSession.Dialogs.ActionSheetAnswers.Enqueue("North");
            AppSession.Press(AppSession.MenuPage, "Change Branch");
            AppSession.RunUntil(() => AccessSteps.Settings.BranchNameSetting == "North" && !menu.IsBusy);
            AppSession.WaitFor<DashboardView>();
            Assert.Equal("North", AccessSteps.Settings.BranchNameSetting);
            // The stored branch id must match the chosen branch's id from the menu's list, not
            // only its name.
            Assert.Equal(menu.BranchList.Single(b => b.Name == "North").Id, AccessSteps.Settings.BranchIdSetting);
            // Cancelling the branch sheet keeps North: its deposits still show.
            AppSession.Post("BankDeposits", new { Date = "2026-02-01", TotalAmount = 1200m, FullBankInfo = "City Bank 0042", Status = "Approved" });
            AppSession.Dialogs.ActionSheetAnswers.Enqueue("Cancel");
            AppSession.Press(AppSession.MenuPage, "Change Branch");
            var deposits = (BankDepositListViewModel)AppSession.Open<BankDepositListView>("Bank Deposits").BindingContext;
            AppSession.RunUntil(() => deposits.BankDeposit.Count == 1);
            Assert.Equal("North", AccessSteps.Settings.BranchNameSetting);
        }

        [Fact]
        public void ANewCompanyFromTheMenuBecomesActive()
        {
            AppSession.SignIn();
            AppSession.Open<CustomerListView>("Customers");
            AppSession.TapText(AppSession.MenuPage, "Test Company");
            AppSession.TapText(AppSession.MenuPage, "Add New Company");
            // Cancel leaves the form for the page the user came from.
            AppSession.Menu(AppSession.WaitFor<CompanyFormView>(), "Cancel");
            AppSession.WaitFor<CustomerListView>();
            AppSession.TapText(AppSession.MenuPage, "Add New Company");
            var page = AppSession.WaitFor<CompanyFormView>();
            var form = page.BindingContext;
            var company = (Company)AccessSteps.Get(form, "Company");
            // The default time zone being set is the sign that the form has loaded.
            AppSession.RunUntil(() => company.TimezoneId > 0);
            // Every offered time zone must carry a UTC offset in its name.
            Assert.All((List<Timezone>)AccessSteps.Get(form, "TimeZoneList"), zone => Assert.Contains("UTC", zone.NameOffset));
            // Picking the United Kingdom picks its time zone, and drops the Pakistani city picked before.
            AppSession.Choose(page, "Lahore");
            AppSession.Choose(page, "United Kingdom");
            // Choosing a country must bring a time zone of that same country.
            AppSession.RunUntil(() => company.Timezone?.CountryId == company.CountryId);
            // The server refuses a company without a name; the form shows its reason and stays.
            AccessSteps.Toasted("Company name is required", () => AppSession.Press(page, "Create Company"));
            Assert.IsType<CompanyFormView>(AppSession.Shown);
            AppSession.Type(page, "Company Name", "Fresh Foods");
            AppSession.Press(page, "Create Company");
            AppSession.RunUntil(() => AccessSteps.Settings.CompanyNameSetting == "Fresh Foods");
            AppSession.WaitFor<DashboardView>();
            // The active company key starts with the lowercased, hyphenated name; the check allows
            // anything after it.
            Assert.StartsWith("fresh-foods", AccessSteps.Settings.ActiveCompanySetting);
            var stored = Newtonsoft.Json.Linq.JArray.Parse(AppSession.Send("GET", "api/companies", null)).Single(c => (string)c["Name"] == "Fresh Foods");
            // The stored company has no city, so the city chosen before the country change was not
            // saved.
            Assert.Null((string)stored["City"]);
            Assert.Null((int?)stored["CityId"]);
        }

        [Fact]
        public void PickingACompanyInTheListOpensItsCustomers()
        {
            var account = AppSession.Account();
            var token = AppSession.Token(account);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Test Company\",\"CountryId\":1,\"CurrencyId\":1}", token);
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Second Trading\",\"CountryId\":1,\"CurrencyId\":2,\"EnableBranch\":true," +
                "\"Branches\":[{\"Name\":\"Head Office\",\"IsMain\":true},{\"Name\":\"North\"}]}", token);
            AccessSteps.SignIn(account);
            AppSession.TapRow(AppSession.Open<CompanyListView>("Companies"), "Second Trading");
            AppSession.WaitFor<CustomerListView>();
            Assert.Equal("Second Trading", AccessSteps.Settings.CompanyNameSetting);
            // The side menu names the company picked and offers its two branches, as a switch in the menu does.
            var menu = AppSession.MenuPage;
            // The button is looked up once and kept, so the check at the end is on the same button
            // after the menu updates.
            var changeBranch = menu.Descendants().OfType<Syncfusion.XForms.Buttons.SfButton>().Single(b => b.Text == "Change Branch");
            Assert.Contains("Second Trading", menu.Descendants().OfType<Label>().Select(l => l.Text));
            Assert.True(changeBranch.IsVisible);
            AppSession.Dialogs.ActionSheetAnswers.Enqueue("Cancel");
            AppSession.Press(menu, "Change Branch");
            // The recorded action sheet lists both branches of the company picked.
            Assert.Contains("ActionSheet: Select a Branch: Head Office | North", AppSession.Dialogs.Messages);
            AccessSteps.ShowsBonusIn("USD");
            // Back on the one-branch company, the menu names it and offers no branches.
            AppSession.TapRow(AppSession.Open<CompanyListView>("Companies"), "Test Company");
            AppSession.WaitFor<CustomerListView>();
            Assert.Contains("Test Company", menu.Descendants().OfType<Label>().Select(l => l.Text));
            // For a company with no branches posted, the same button is hidden.
            Assert.False(changeBranch.IsVisible);
        }

        [Fact]
        public void RetryAfterConnectivityLossOpensTheApp()
        {
            AppSession.SignIn();
            // No page of the app navigates here, so the screen is shown through the navigation
            // service.
            var page = AccessSteps.Show<InternetConnectivityIssueViewModel, Views.InternetConnectivityIssue.InternetConnectivityIssue>();
            // Try Again, with the session still signed in, leads to the dashboard.
            AppSession.Press(page, "Try Again");
            AppSession.WaitFor<DashboardView>();
        }

        [Fact]
        public void AppUpdateOpensTheStore()
        {
            AppSession.SignIn();
            // Tapping the update page's link asks the device to open the app's store page.
            Assert.Equal("market://details?id=com.example.invoicing", AccessSteps.Opened(AccessSteps.Show<AppUpdateViewModel, AppUpdateView>()));
        }

        [Fact]
        public void AddingAnEmployeeSendsTheUserToTheWebApp()
        {
            AppSession.SignIn();
            AppSession.Menu(AppSession.Open<EmployeesListView>("Employees"), "Add");
            var notice = AppSession.WaitFor<AccessMessageView>();
            // The notice's title is set after it appears, so it is awaited before the link is
            // tapped.
            AppSession.RunUntil(() => ((AccessMessageViewModel)notice.BindingContext).PageTitle == "Employees");
            Assert.Equal("https://app.ledger-web.example", AccessSteps.Opened(notice));
        }

        [Fact]
        public void SyncingVendorsFillsTheLocalCache()
        {
            AppSession.SignIn();
            var page = AppSession.Open<Views.Sync.SyncView>("Sync");
            var sync = (SyncViewModel)page.BindingContext;
            // The vendor is posted under the active company and branch after the page has opened,
            // so only syncing can bring it into the local cache.
            AppSession.Send("POST", "api/" + AccessSteps.Settings.ActiveCompanySetting + "/" + AccessSteps.Settings.BranchIdSetting + "/vendors",
                "{\"Name\":\"Fresh Supplies\",\"IsActive\":true}");
            var vendors = sync.SyncModification.Single(row => row.PageValue == Enumerations.Pages.Vendors);
            // The row's own Sync button.
            AccessSteps.Toasted("Synchronization Completed", () => AppSession.Press(page.Descendants().First(row => row.BindingContext == vendors), "Sync"));
            var db = DependencyService.Get<ISQLConnection>().GetConnection();
            // The vendor is read from the app's SQLite table, which proves the sync wrote it
            // locally.
            Assert.Contains(db.Table<SQLLIteDB.Entity.Vendor>().ToList(), v => v.Name == "Fresh Supplies");
            // The row is looked up again; the label holding only its prefix would mean no date was
            // set by the sync.
            Assert.NotEqual("Last Sync Date: ", sync.SyncModification.Single(row => row.PageValue == Enumerations.Pages.Vendors).LastModifiedDate);
        }
    }
}
