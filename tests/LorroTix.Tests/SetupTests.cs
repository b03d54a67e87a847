/*
 * UI tests for the setup screens: each test signs in, seeds rows through the server API, drives
 * pages through the AppSession helpers, then checks view-model state and, for deletes, what the
 * server still holds. SearchAndDelete is shared by the four list tests; its string arguments are
 * the menu entry, the API resource, the binding-context property holding the rows and the expected
 * toast text. The remaining tests cover the employee form's designation picker, paging of the
 * employee list, menu entries named by company group captions, and pages that hand the user to the
 * web app.
 */
using System.Collections;
using System.Linq;
using LorroTix.Utilities;
using LorroTix.ViewModels;
using LorroTix.Views;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xunit;

namespace LorroTix.Tests
{
    /// <summary>Shared steps of the setup lists: rows made on the server, then searched and deleted in the list.</summary>
    static class SetupSteps
    {
        /// <summary>
        /// Makes two rows of the resource on the server, opens the list from the menu, searches for the
        /// second, swipes it and deletes it: the list then shows none and the server keeps the first only.
        /// </summary>
        public static void SearchAndDelete<TPage>(string menuText, string resource, string rows, string deleted) where TPage : Page
        {
            AppSession.SignIn();
            // Both rows are posted with company: true, matching the company-scoped path read back
            // at the end.
            AppSession.Post(resource, new { Name = "Alpha North" }, company: true);
            AppSession.Post(resource, new { Name = "Beta South" }, company: true);
            var page = AppSession.Open<TPage>(menuText);
            // The rows property is read by name and cast to IList, so Count and the indexer work
            // for any row type; the waits below poll this same collection.
            var shown = (IList)AccessSteps.Get(page.BindingContext, rows);
            // Waiting for both rows first keeps the later count of 1 from being met before the
            // list has loaded at all.
            AppSession.RunUntil(() => shown.Count == 2);
            // "Beta" matches only "Beta South", so the filter should leave exactly one row.
            page.Descendants().OfType<SearchBar>().Single().Text = "Beta";
            AppSession.RunUntil(() => shown.Count == 1);
            Assert.Equal("Beta South", AccessSteps.Get(shown[0], "Name"));
            // The toast text is checked around the delete of row 0, which is the single filtered
            // row.
            AccessSteps.Toasted(deleted, () => AppSession.RemoveLine(page, shown, 0));
            // Reads the resource back from the server for the active company to prove only the
            // unfiltered row survived.
            var left = AppSession.Send("GET", "api/" + AccessSteps.Settings.ActiveCompanySetting + "/" + resource, null);
            Assert.Contains("Alpha North", left);
            Assert.DoesNotContain("Beta South", left);
        }
    }

    /// <summary>Employees, departments, designations, custom fields, master/detail groups, regions.</summary>
    public class SetupTests
    {
        [Fact]
        public void EmployeesAreSearchedAndDeleted() =>
            SetupSteps.SearchAndDelete<EmployeesListView>("Employees", "Employees", "Employees", "Employee has been deleted successfully.");

        [Fact]
        public void DepartmentsAreSearchedAndDeleted() =>
            SetupSteps.SearchAndDelete<DepartmentsListView>("Departments", "Departments", "Departments", "Department has been deleted successfully.");

        [Fact]
        public void DesignationsAreSearchedAndDeleted() =>
            SetupSteps.SearchAndDelete<DesignationsListView>("Designations", "Designations", "Designations", "Desgination has been deleted successfully.");

        [Fact]
        public void CustomFieldsAreSearchedAndDeleted() =>
            SetupSteps.SearchAndDelete<CustomFieldsListView>("Custom Fields", "CustomFields", "CustomField", "CustomField has been deleted successfully.");

        [Fact]
        public void TheEmployeeFormOffersTheDesignations()
        {
            AppSession.SignIn();
            AppSession.Post("Designations", new { Name = "Store Keeper" }, company: true);
            var page = AccessSteps.Show<EmployeesFormViewModel, EmployeeFormView>();
            AppSession.Choose(page, "Store Keeper");
            Assert.Equal("Store Keeper", ((EmployeesFormViewModel)page.BindingContext).Employee.Designation.Name);
        }

        [Fact]
        public void TheEmployeeListLoadsTheNextPage()
        {
            AppSession.SignIn();
            // Sixteen rows is one more than the first page of 15. D2 gives names "Employee 01" to
            // "Employee 16".
            for (var i = 1; i <= 16; i++)
            {
                AppSession.Post("Employees", new { Name = "Employee " + i.ToString("D2") }, company: true);
            }
            var page = AppSession.Open<EmployeesListView>("Employees");
            var list = (EmployeesListViewModel)page.BindingContext;
            AppSession.RunUntil(() => list.Employees.Count == 15);
            page.FindByName<SfListView>("listView").LoadMore();
            AppSession.RunUntil(() => list.Employees.Count == 16);
            // Distinct ids show the second page added the new row rather than repeating a loaded
            // one.
            Assert.Equal(16, list.Employees.Select(e => e.Id).Distinct().Count());
        }

        [Fact]
        public void TheCompanysMasterGroupEntrySendsTheUserToTheWebApp()
        {
            var account = AppSession.Account();
            // Enabling master and detail A groups with captions makes those captions appear as
            // menu entries.
            AppSession.Send("POST", "api/companies", "{\"Name\":\"Grouped\",\"CountryId\":1,\"CurrencyId\":1,\"EnableMasterGroups\":true,\"MasterGroupCaption\":\"Projects\"," +
                "\"EnableDetailAGroups\":true,\"DetailAGroupCaption\":\"Cost Centres\"}", AppSession.Token(account));
            AccessSteps.SignIn(account);
            AppSession.TapRow(AppSession.MenuPage, "Setup");
            // The detail caption is listed under the expanded Setup group.
            Assert.Contains(AccessSteps.Menu.ExpendedMenuItems.Single(group => group.Parent.MenuText == "Setup"), entry => entry.MenuText == "Cost Centres");
            AppSession.TapRow(AppSession.MenuPage, "Projects");
            var page = AppSession.WaitFor<MasterGroupListView>();
            // The list page takes its title from the master group caption.
            Assert.Equal("Projects", ((MasterGroupListViewModel)page.BindingContext).PageTitle);
            Assert.Equal("https://app.ledger.example", AccessSteps.Opened(page));
        }

        [Fact]
        public void RegionsSendTheUserToTheWebApp()
        {
            AppSession.SignIn();
            Assert.Equal("https://app.ledger.example", AccessSteps.Opened(AppSession.Open<Views.Regions.RegionListView>("Regions")));
        }
    }
}
