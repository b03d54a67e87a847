/*
 * Xamarin.Forms content page whose compiled XAML supplies its layout.
 */
namespace LorroTix.Views {

		[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
		public partial class TaxesFormView : global::Xamarin.Forms.ContentPage {
			
			public TaxesFormView() {
				// Loads the page's XAML-defined controls; they are unavailable before this call.
				InitializeComponent();
			}
		}
}
