/*
 * Code-behind for a XAML page whose markup is compiled at build time. The constructor builds that
 * markup, and the two autocomplete selection handlers have empty bodies.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorroTix.ViewModels;
using Syncfusion.XForms.MaskedEdit;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ComboBox;
using Acr.UserDialogs;
using Xamarin.Forms.Extended;
using Syncfusion.SfAutoComplete.XForms;
using LorroTix.Models;
using Syncfusion.XForms.Buttons;
using SQLite;
namespace LorroTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderDetailFormView : ContentPage
    {
        public PurchaseOrderDetailFormView()
        {

            // InitializeComponent loads the compiled XAML and creates its named elements, so any
            // code that touches those elements must come after this call.
            InitializeComponent();
        }

        private void AutoCompleteLableFont_SelectionChanging(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangingEventArgs e)
        {

        }

        private void AutoCompleteLableFont_SelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {

        }
    }
}
