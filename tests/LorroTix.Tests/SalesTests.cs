using System.Linq;
using System.Windows.Input;
using LorroTix.Models;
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

        /// <summary>A property of a view model the app keeps internal, as the page's binding reads it.</summary>
        static T Bound<T>(object viewModel, string name) => (T)viewModel.GetType().GetProperty(name).GetValue(viewModel);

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
    
        [Fact]
        public void CustomerCategoryIsAddedEditedAndDeleted()
        {
            AppSession.SignIn();
            var list = (CustomerCategoryListViewModel)AppSession.Open<CustomerCategoryListView>("Customer Categories").BindingContext;
            AppSession.Tap(list.AddCommand);
            var form = AppSession.WaitFor<CustomerCategoryFormView>().BindingContext;
            AppSession.RunUntil(() => Bound<string>(form, "PageTitle") == "Add Customer Category");
            Bound<CustomerCategory>(form, "CustomerCategory").Name = "Retail";
            AppSession.Tap(Bound<ICommand>(form, "SaveCommand"));
            AppSession.WaitFor<CustomerCategoryListView>();
            AppSession.RunUntil(() => list.CustomerCategory.Any(c => c.Name == "Retail"));

            AppSession.Tap(list.CustomerCategoryTappedCommand, new ItemTappedEventArgs(list.CustomerCategory.Single(c => c.Name == "Retail"), ItemType.Record));
            form = AppSession.WaitFor<CustomerCategoryFormView>().BindingContext;
            AppSession.RunUntil(() => Bound<CustomerCategory>(form, "CustomerCategory")?.Name == "Retail");
            Bound<CustomerCategory>(form, "CustomerCategory").Name = "Wholesale";
            AppSession.Tap(Bound<ICommand>(form, "SaveCommand"));
            AppSession.WaitFor<CustomerCategoryListView>();
            AppSession.RunUntil(() => list.CustomerCategory.Any(c => c.Name == "Wholesale") && list.CustomerCategory.All(c => c.Name != "Retail"));

            AppSession.Tap(list.SwipeCommand, new SwipingEventArgs(list.CustomerCategory.Single(c => c.Name == "Wholesale"), 0, 100));
            AppSession.Tap(list.DeleteCommand, null);
            AppSession.RunUntil(() => Dialogs.Messages.Contains("Toast: Customer category has been deleted successfully."));
            Assert.DoesNotContain(list.CustomerCategory, c => c.Name == "Wholesale");
        }
    }
}
