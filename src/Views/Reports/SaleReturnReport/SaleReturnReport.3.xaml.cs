/*
 * Builds the sale return report page, either plainly or for a given id, which is stored as an
 * integer before the XAML loads.
 */
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using LorroTix.Behaviors;
using LorroTix.Models.Report;
using LorroTix.ViewModels.Reports.SaleReturnReport;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views.Reports.SaleReturnReport
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReturnReport : ContentPage
    {
        #region Constructor

        public SaleReturnReport()
        {
            InitializeComponent();
        }
        public SaleReturnReport(object Id) : base()
        {
            // Turns off the flyout menu for the whole current shell, not only this page.
            Shell.SetFlyoutBehavior(Shell.Current, FlyoutBehavior.Disabled);
            // Convert.ToInt32 turns a null Id into 0 and throws when Id cannot be converted, such
            // as a non-numeric string.
            this.RetId = Convert.ToInt32(Id);
            InitializeComponent();
        }
        #endregion

        #region Templates

        #endregion
    }
}
