/*
 * Code-behind for a XAML-compiled page whose constructor only builds the layout declared in
 * markup.
 */
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorroTix.Views.MultipleDiscounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleDiscountFormView : ContentPage
    {
        public MultipleDiscountFormView()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
