using LorroTix.ViewModels;
using LorroTix.Views;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs A: sign-in, sign-up, password request, the main page.</summary>
    public class AccessTests
    {
        [Fact]
        public void SignInShowsTheMainPage()
        {
            var account = AppSession.Account();
            AppSession.Start();
            var login = (LoginViewModel)AppSession.WaitFor<LoginView>().BindingContext;
            login.User.Email = account.Email;
            login.User.Password = account.Password;
            AppSession.Tap(login.LoginCommand);
            AppSession.RunUntil(() => App.Current.MainPage is MainView);
        }

        [Fact]
        public void SignedInUserSeesTheDashboard()
        {
            AppSession.SignIn();
            AppSession.Open<CustomerListView>("Customers");
        }
    }
}
