/*
 * Defines a XAML-compiled page whose code-behind builds, in code, a data template for the
 * purchase-tax list: a red tappable panel with a centered delete icon, wrapped in a framed grid.
 * The tap's command and parameter are bound through the page's purchaseTaxesListView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.ListView.XForms;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Syncfusion.XForms.Buttons;
using LorroTix.Behaviors;

namespace LorroTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseOrderDetailFormView : ContentPage
	{
		public PurchaseOrderDetailFormView ()
		{
			// Must run first, so that purchaseTaxesListView exists before any template bindings
			// refer to it.
			InitializeComponent();

		}

		private DataTemplate CreatePurchaseTaxDeleteTemplate()
		{
			// The factory runs for each item the template creates, so each item gets its own view
			// tree and tap recognizer.
			return new DataTemplate(() =>
			{
				var root = new Grid
				{
					Margin = new Thickness(1),
					Padding = new Thickness(2)
				};

				var frame = new Frame
				{
					StyleId = "frame",
					Margin = new Thickness(1, 10, 1, 1),
					Padding = new Thickness(1),
					CornerRadius = 2f,
					HasShadow = Device.RuntimePlatform != Device.iOS && Device.RuntimePlatform != Device.macOS,
					BorderColor = Color.White
				};

				var deleteArea = new Grid
				{
					Padding = new Thickness(10, 10, 10, 10),
					BackgroundColor = Color.FromRgb(220, 89, 95),
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill
				};

				var deleteTap = new TapGestureRecognizer();
				// The path goes through the list view's BindingContext, so the command comes from
				// the page-level context rather than the item's.
				deleteTap.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.PurchaseTaxDeleteCommand", source: purchaseTaxesListView));
				// Binding "." with the list view as source passes the list view itself to the
				// command, not the tapped item.
				deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty,
					new Binding(".", source: purchaseTaxesListView));
				deleteArea.GestureRecognizers.Add(deleteTap);

				var iconGrid = new Grid
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};

				var deleteIcon = new Image
				{
					BackgroundColor = Color.Transparent,
					HeightRequest = 28,
					WidthRequest = 28,
					Source = ImageSource.FromFile("Delete.png")
				};
				Grid.SetRow(deleteIcon, 0);
				Grid.SetColumn(deleteIcon, 0);

				iconGrid.Children.Add(deleteIcon);
				deleteArea.Children.Add(iconGrid);
				frame.Content = deleteArea;
				root.Children.Add(frame);
				return root;
			});
		}
	}
}
