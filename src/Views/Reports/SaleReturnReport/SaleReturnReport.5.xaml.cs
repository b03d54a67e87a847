using OnlineSalesSqlite.Services;
using Syncfusion.DataSource.Extensions;
using Syncfusion.SfDataGrid.XForms;
using LorroTix.Helpers;
using LorroTix.Models;
using LorroTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.Reports.SaleReturnReport
{
    /// <summary>
    /// This page supports the MVVM pattern.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnReport : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaleReturnReport"/> class.
        /// </summary>
        public SaleReturnReport()
        {
            InitializeComponent();
            var model = new SaleReturnReportViewModel();
            // XAML bindings resolve against this view model, and assigning it after
            // InitializeComponent makes them re-evaluate.
            BindingContext = model;
            
        }

        /// <summary>
        /// Item template that shows the bound item's name.
        /// </summary>
        private DataTemplate NameItemTemplate => CreateNameItemTemplate();

        /// <summary>
        /// Second item template that shows the bound item's name.
        /// </summary>
        private DataTemplate SecondNameItemTemplate => CreateNameItemTemplate();
        
    }
}
