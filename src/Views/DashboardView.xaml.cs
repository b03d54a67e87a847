/*
 * Code-behind for a XAML page that builds its controls, then gives its data grid a custom style.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using LorroTix.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Autofac;

namespace LorroTix.Views
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentPage
    {
       public DashboardView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the page's named XAML elements.
            dataGrid.GridStyle = new CustomGridStyle();
            
        }
    }
}
