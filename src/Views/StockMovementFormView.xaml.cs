/*
 * Code-behind for a XAML page compiled at build time; its constructor only builds the markup's
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix;
using LorroTix.Controls;
using LorroTix.ViewModels;
using Xamarin.Forms.Extended;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.SfDataGrid.XForms;

namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockMovementFormView : ContentPage
    {
        public StockMovementFormView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
