/*
 * Code-behind for a page whose list view, once its XAML is loaded, shows its items sorted by Date,
 * newest first.
 */
namespace LorroTix.Views {
    using System.ComponentModel;
    using Autofac;
    using LorroTix.Behaviors;
    using LorroTix.Models;
    using LorroTix.Services;
    using LorroTix.ViewModels;
    using Syncfusion.DataSource;
    using Syncfusion.ListView.XForms;
    using System.Timers;
    using Syncfusion.SfPullToRefresh.XForms;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerRefundListView : ContentPage
    {
        public CustomerRefundListView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates listView; the descriptor sorts the
            // list's data source by its Date property.
            listView.DataSource.SortDescriptors.Add(new SortDescriptor() { PropertyName = "Date", Direction = Syncfusion.DataSource.ListSortDirection.Descending });
        }
    }
}
