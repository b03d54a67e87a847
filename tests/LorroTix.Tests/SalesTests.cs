using System.Linq;
using Acr.UserDialogs;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Jobs C (13-18): customers, customer categories and the sale documents.</summary>
    public class SalesTests
    {
        static ConsoleUserDialogs Dialogs => (ConsoleUserDialogs)UserDialogs.Instance;

        [Fact]
        public void CustomerIsAddedEditedAndDeleted()
        {
            AppSession.SignIn();
            var list = (CustomerListViewModel)AppSession.Open<CustomerListView>("Customers").BindingContext;
            AppSession.Tap(list.AddCommand);
            var form = (CustomerFormViewModel)AppSession.WaitFor<CustomerFormView>().BindingContext;
            AppSession.RunUntil(() => form.PageTitle == "Add Customer");
            form.Customer.Name = "Acme Traders";
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<CustomerListView>();
            AppSession.RunUntil(() => list.Customers.Any(c => c.Name == "Acme Traders" && !string.IsNullOrEmpty(c.Code)));

            AppSession.Tap(list.CustomerTappedCommand, new ItemTappedEventArgs(list.Customers.Single(), ItemType.Record));
            form = (CustomerFormViewModel)AppSession.WaitFor<CustomerFormView>().BindingContext;
            AppSession.RunUntil(() => form.PageTitle == "Edit Customer" && form.Customer.Name == "Acme Traders");
            form.Customer.Name = "Acme Wholesale";
            AppSession.Tap(form.SaveCommand);
            AppSession.WaitFor<CustomerListView>();
            AppSession.RunUntil(() => list.Customers.Count == 1 && list.Customers[0].Name == "Acme Wholesale");

            AppSession.Tap(list.SwipeCommand, new SwipingEventArgs(list.Customers[0], 0, 100));
            AppSession.Tap(list.DeleteCommand, null);
            AppSession.RunUntil(() => Dialogs.Messages.Contains("Toast: Customer has been deleted successfully."));
            Assert.Empty(list.Customers);
        }
    }
}
