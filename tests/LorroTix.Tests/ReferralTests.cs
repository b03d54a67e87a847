/*
 * Drives the app's pages against a test server to check the referral programme and sign-up. The
 * first test reads the signed-in user's referral code and zero balance from the referral page's
 * view model, copies and shares the code, and registers a friend with it over the API. It then
 * checks that the point history holds one Referral line of 100 and that a newly opened referral
 * page shows 100. The second test signs up ten new accounts, creates a company for each, and
 * checks the dashboard bonus in PKR.
 */
using System.Linq;
using LorroTix.Host;
using LorroTix.Models;
using ReferralProgram = LorroTix.Views.ReferralProgram.ReferralProgram;
using PointHistory = LorroTix.Views.ReferralProgram.PointHistory;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>The referral programme.</summary>
    public class ReferralTests
    {
        [Fact]
        public void AReferredSignUpEarnsPointsAndTheLinkCarriesTheCode()
        {
            AppSession.SignIn();
            var page = AppSession.Open<ReferralProgram>("Referral Program");
            var referral = page.BindingContext;
            // The points text is filled asynchronously, so the profile's code and the balance are
            // read only once it is set.
            AppSession.RunUntil(() => AccessSteps.Get(referral, "AvailablePointsText") != null);
            var code = ((UserProfile)AccessSteps.Get(referral, "UserProfile")).ReferralCode;
            Assert.EndsWith(" 0", (string)AccessSteps.Get(referral, "AvailablePointsText"));

            AppSession.Press(page, "copy");
            AppSession.RunUntil(() => Xamarin.Essentials.Clipboard.Text == code);

            AppSession.Press(page, "Share");
            Assert.Contains("rcode=" + code, ((FileSave)DependencyService.Get<ISave>()).LastShared);

            // The friend's email includes the code so that each run registers a new address, and
            // the ReferralCode field is what should credit the points.
            AppSession.Send("POST", "api/auth/Register", "{\"Email\":\"friend" + code + "@test.example\",\"Password\":\"Secret#1\",\"FullName\":\"A Friend\",\"ReferralCode\":\"" + code + "\"}", "");
            AppSession.Menu(page, "Point History");
            var pager = AppSession.WaitFor<PointHistory>().FindByName<SfDataPager>("dataPager");
            // PagedSource stays null or empty until the history loads, and Single then requires
            // exactly one line.
            AppSession.RunUntil(() => pager.PagedSource?.Cast<PointHistoryItem>().Any() == true);
            var line = pager.PagedSource.Cast<PointHistoryItem>().Single();
            Assert.Equal(100m, line.UserPoints);
            Assert.Equal("Referral", line.PointsLogType);

            // The page is opened again so that the balance is read after the referral, not from
            // the earlier view model.
            referral = AppSession.Open<ReferralProgram>("Referral Program").BindingContext;
            AppSession.RunUntil(() => AccessSteps.Get(referral, "AvailablePointsText") != null);
            Assert.EndsWith(" 100", (string)AccessSteps.Get(referral, "AvailablePointsText"));
        }

        [Fact]
        public void EverySignUpShowsItsCurrencyInTheBonus()
        {
            // Ten rounds check that the currency bonus appears on repeated sign-ups, not only on
            // the first.
            for (var i = 0; i < 10; i++)
            {
                AppSession.Press(AccessSteps.Login(), "Create New Account");
                var signup = AppSession.WaitFor<Views.SignupView>();
                AppSession.Type(signup, "Full Name", "New User");
                AppSession.Type(signup, "Phone", "0300 1234567");
                AppSession.Type(signup, "Password", "Secret#1");
                // Eight hex characters of a new GUID keep each round's email unique.
                AppSession.Type(signup, "Email", "new" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example");
                AppSession.Press(signup, "Sign Up");
                var form = AppSession.WaitFor<Views.CompanyFormView>();
                // The user waits out the form's loading (on a phone its dialog holds the page) until the
                // country's currency shows.
                AppSession.RunUntil(() => form.Descendants().OfType<Syncfusion.XForms.ComboBox.SfComboBox>().Any(b => b.Text == "Pakistani Rupee"));
                AppSession.Type(form, "Company Name", "Fresh Foods");
                AppSession.Press(form, "Create Company");
                AppSession.WaitFor<Views.DashboardView>();
                AccessSteps.ShowsBonusIn("PKR");
            }
        }
    }
}
