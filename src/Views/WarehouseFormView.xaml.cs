/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
namespace LorroTix.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class WarehouseFormView : ContentPage {
        
        public WarehouseFormView() {
            // Builds the controls declared in XAML; named elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
